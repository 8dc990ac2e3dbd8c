/*
 * Draws a second ball layer that, once spawned, follows the ball's position and scale and fades in
 * or out with time. Ball pulses it on bounces through hitSurface. isAlive gates updating, pulsing
 * and drawing, and only spawn sets it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using DreamLibrary2;

namespace KubeBallv2
{
    public class ShadowBallOverlay : Sprite
    {
        public bool isAlive;
        public State state;
        public enum State
        {
            fadeIn,
            fadeOut
        }

        public ShadowBallOverlay()
        {
            animator = new Animator();
            // A single centred 179x179 cell with a long duration, so the frame never changes.
            animator.addCell(TimeSpan.FromSeconds(10), 549, 0, 179, 179, 179f / 2f, 179f / 2f);
            state = State.fadeOut;
            isAlive = false;
        }
        public void reset()
        {
            isAlive = false;
            state = State.fadeOut;
        }

        /// <summary>
        /// Only a nearly invisible, live overlay (alpha below 50) gets a flash of +120, e.g. 30
        /// becomes 150, which fadeOut then lowers again.
        /// </summary>
        public void hitSurface()
        {
            if (isAlive == false)
                return;

            if (alpha < 50)
            {
                alpha += 120;
            }
        }
        public void spawn(Ball ball)
        {
            isAlive = true;
            base.position = ball.position;
            state = State.fadeIn;
        }
        /// <summary>
        /// Only hides the overlay; its state and alpha stay as they were until the next spawn.
        /// </summary>
        public void finish()
        {
            isAlive = false;
        }
        
        public void update(Ball ball)
        {
            if (isAlive == false)
                return;

            base.scale = ball.scale;
            base.position = ball.position;

            // fadeIn climbs 510 * Time.seconds per update toward 255, and fadeOut falls 892.5 *
            // Time.seconds per update toward 0.
            float a = alpha;

            switch (state)
            {
                case State.fadeIn:
                    GlobalMethods.increaseTo(ref a, 255, (255 * Time.seconds) * 2);
                    break;

                case State.fadeOut:
                    GlobalMethods.decreaseTo(ref a, 0, (255 * Time.seconds) * 3.5f);
                    break;
            }

            alpha = a;
        }

        public override void drawFromCenter(SpriteBatch spriteBatch, Texture2D texture)
        {
            if (isAlive == false)
                return;

            base.drawFromCenter(spriteBatch, texture);
        }
    }
}
