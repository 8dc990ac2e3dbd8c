/*
 * Flips the ball's X direction when side 0 triggers it with negative X velocity, or side 1 with
 * positive X velocity. It then sets the fire speed and raises isOver straight away. begin is the
 * offline or host path and also queues a message naming the side. An online non-host returns
 * before doing anything, and beginClient repeats the same steps without messaging.
 */
#region Using Statements
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using DreamLibrary2;

#endregion

namespace KubeBallv2.Specials
{
    public class FireSpecial
    {
        /// <summary>
        /// Raised by every beginClient and by every begin that passes the online check. It needs a
        /// handler, since invoking a null event throws.
        /// </summary>
        public event EventHandler isOver;
        public void begin(Ball ball, Paddle sender)
        {
            if(GameStateManager.state == GameStateManager.GameState.online && 
                !OnlineMatch.isHost)
            {
                return;
            }
                // For example, with a velocity.X of -3 and sender.side 0, a direction of (-0.8,
                // 0.6) is rebuilt by getV2 from (0.8, 0.6). A velocity.X of exactly 0 flips
                // nothing but still gets the fire speed below.
                if (ball.velocity.X > 0)
                {
                    if (sender.side == 0)
                    {

                    }
                    else
                    {
                        Music.fireBall.play();
                        ball.direction = GlobalMethods.getV2(
                            -ball.direction.X, ball.direction.Y);
                    }
                }
                else if (ball.velocity.X < 0)
                {
                    if (sender.side == 0)
                    {
                        Music.fireBall.play();
                        ball.direction = GlobalMethods.getV2(
                            -ball.direction.X, ball.direction.Y);
                    }
                    else
                    {

                    }
                }
                // Side 0 queues the left message and side 1 the right one; any other side value
                // sends nothing.
                if(GameStateManager.state == GameStateManager.GameState.online &&
                    OnlineMatch.isHost)
                {
                    if(sender.side == 0)
                    {
                        OnlineMatch.addNewMessage(OnlineMatch.MessageType.fireActivatedByLeft);
                    }
                    else if(sender.side == 1)
                    {
                        OnlineMatch.addNewMessage(OnlineMatch.MessageType.fireActivatedByRight);
                    }
                }
            ball.setOnFireSpeed();
            finish();
        }
        /// <summary>
        /// Mirrors begin without the online checks or the message, for the receiving peer.
        /// </summary>
        public void beginClient(Ball ball, Paddle sender)
        {
            if (ball.velocity.X > 0)
            {
                if (sender.side == 0)
                {

                }
                else
                {
                    Music.fireBall.play();
                    ball.direction = GlobalMethods.getV2(
                        -ball.direction.X, ball.direction.Y);
                }
            }
            else if (ball.velocity.X < 0)
            {
                if (sender.side == 0)
                {
                    Music.fireBall.play();
                    ball.direction = GlobalMethods.getV2(
                        -ball.direction.X, ball.direction.Y);
                }
                else
                {

                }
            }
            ball.setOnFireSpeed();
            finish();
        }
        private void finish()
        {
            isOver(this, null);
        }
    }
}
