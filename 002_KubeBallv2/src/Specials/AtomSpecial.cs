/*
 * Resizes both paddles for a timed special. begin puts one paddle's Unit on a 1.6× target and the
 * other on a 0.5× target. update, called with the match, then eases each paddle's scale toward its
 * Unit's target, ball by ball. Each Unit keeps its own eight-second timer and, once active and
 * over, calls finish, which plays the grow sound and raises isOver. Online, only the host runs
 * begin and queues a message naming the starting side; the other peer uses beginClient, which sets
 * state and sound but sends nothing.
 */
#region Using Statements
using System;
using System.Collections.Generic;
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
    public class AtomSpecial
    {
        /// <summary>
        /// Index 0 pairs with match.paddle[0] and index 1 with match.paddle[1]. The constructor
        /// adds exactly two units, which the fixed count of 2 in reset relies on.
        /// </summary>
        public List<Unit> unit;

        /// <summary>
        /// Invoked without a null check, so a handler must be attached before any unit's timer
        /// ends, or the call throws NullReferenceException.
        /// </summary>
        public event EventHandler isOver;

        public AtomSpecial()
        {
            unit = new List<Unit>();

            unit.Add(new Unit());
            unit.Add(new Unit());
        }
        public void reset()
        {
            for (int a = 0; a < 2; a++)
            {
                unit[a].resetMatch();
            }
        }
        /// <summary>
        /// Because begin activates both units, each unit calls this when its own timer ends, so one
        /// activation raises isOver and plays the sound once per unit.
        /// </summary>
        public void finish()
        {
            Music.grow.play();
            isOver(this, null);
        }
        /// <summary>
        /// A starter of 0 gives unit 0 the larger target and unit 1 the smaller one; any other
        /// value does the reverse. The host message likewise reports left for 0 and right
        /// otherwise.
        /// </summary>
        public void begin(int starter)
        {

            // A non-host online peer returns here without changing anything; on that peer the
            // units change only through beginClient.
            if (GameStateManager.state == GameStateManager.GameState.online &&
                !OnlineMatch.isHost)
            {
                return;
            }
            if (starter == 0)
            {
                unit[0].startGrow();
                unit[1].startShrink();
            }
            else
            {
                unit[0].startShrink();
                unit[1].startGrow();
            }
            Music.grow.play();
            if (GameStateManager.state == GameStateManager.GameState.online &&
                OnlineMatch.isHost)
            {
                if (starter == 0)
                {
                    OnlineMatch.addNewMessage(OnlineMatch.MessageType.atomActivatedByLeft);
                }
                else
                {
                    OnlineMatch.addNewMessage(OnlineMatch.MessageType.atomActivatedByRight);
                }
            }
        }
        public void beginClient(int starter)
        {
            if (starter == 0)
            {
                unit[0].startGrow();
                unit[1].startShrink();
            }
            else
            {
                unit[0].startShrink();
                unit[1].startGrow();
            }
            Music.grow.play();
        }
        /// <summary>
        /// match.paddle must hold at least as many entries as unit, which is two.
        /// </summary>
        public void update(Match match)
        {
            for (int a = 0; a < unit.Count; a++)
            {
                unit[a].update(match.paddle[a], match, this);
            }
        }
        public class Unit
        {
            private float target;

            private Timer timer;

            private bool isActive;
            public enum SizeEnum { growing, shrinking, normal}
            public SizeEnum sizeEnum;

            public Unit()
            {
                timer = new Timer(TimeSpan.FromSeconds(8));
                sizeEnum = SizeEnum.normal;
            }
            /// <summary>
            /// With a paddleScale of 1, target becomes 1.6. sizeEnum is set to shrinking, whose
            /// rule moves scale toward target and undoes a step that makes the paddle touch a ball.
            /// </summary>
            public void startGrow()
            {
                target = Paddle.paddleScale * 1.6f;
                sizeEnum = SizeEnum.shrinking;
                isActive = true;
            }
            /// <summary>
            /// With a paddleScale of 1, target becomes 0.5. The growing rule eases toward target
            /// like the shrinking rule, but it keeps the new scale even if the paddle then touches
            /// a ball.
            /// </summary>
            public void startShrink()
            {
                target = Paddle.paddleScale * .5f;
                sizeEnum = SizeEnum.growing;
                isActive = true;
            }
            /// <summary>
            /// Clearing isActive stops later frames from finishing again. Setting sizeEnum to
            /// normal makes the paddle ease back toward Paddle.paddleScale.
            /// </summary>
            private void finish(AtomSpecial atomSpecial)
            {
                isActive = false;
                atomSpecial.finish();
                sizeEnum = SizeEnum.normal;
            }
            public void resetMatch()
            {
                timer.reset();
                isActive = false;
                sizeEnum = SizeEnum.normal;
            }
            /// <summary>
            /// The switch runs in the same frame as a finish, so a unit that has just finished
            /// already eases back under the normal rule.
            /// </summary>
            public void update(Paddle paddle, Match match, AtomSpecial atomSpecial)
            {
                if (isActive)
                {
                    if (timer.isOver())
                    {
                        finish(atomSpecial);
                    }
                }
                switch (sizeEnum)
                {
                    case SizeEnum.shrinking:
                        updateShrinking(paddle, match);
                        break;
                    case SizeEnum.growing:
                        updateGrowing(paddle, match);
                        break;
                    case SizeEnum.normal:
                        updateNormal(paddle, match);
                        break;
                }
            }
            /// <summary>
            /// Runs once per ball, so n balls give n easing steps per frame, and with no balls the
            /// scale never changes. A paddle already touching the ball is left alone. Otherwise the
            /// scale moves toward target and, if the paddle then touches that ball, reverts to the
            /// scale read at the start of that ball's pass.
            /// </summary>
            private void updateShrinking(Paddle paddle, Match match)
            {
                for (int a = 0; a < match.ball.Count; a++)
                {
                    float startScale = paddle.scale;
                    if (paddle.bBox.Intersects(match.ball[a].sphere))
                    {

                    }
                    else
                    {
                        float temp = paddle.scale;
                        if (paddle.scale < target)
                        {
                            GlobalMethods.increaseTo(ref temp, target, Time.seconds);
                        }
                        else if (paddle.scale > target)
                        {
                            GlobalMethods.decreaseTo(ref temp, target, Time.seconds);
                        }
                        paddle.scale = temp;
                    }
                    if (paddle.bBox.Intersects(match.ball[a].sphere))
                    {
                        paddle.scale = startScale;
                    }
                }

            }
            /// <summary>
            /// Uses the same easing as updateShrinking but has no check after the step, so a step
            /// that brings the paddle onto a ball is kept.
            /// </summary>
            private void updateGrowing(Paddle paddle, Match match)
            {
                for (int a = 0; a < match.ball.Count; a++)
                {
                    float startScale = paddle.scale;
                    if (paddle.bBox.Intersects(match.ball[a].sphere))
                    {

                    }
                    else
                    {
                        float temp = paddle.scale;
                        if (paddle.scale < target)
                        {
                            GlobalMethods.increaseTo(ref temp, target, Time.seconds);
                        }
                        else if (paddle.scale > target)
                        {
                            GlobalMethods.decreaseTo(ref temp, target, Time.seconds);
                        }
                        paddle.scale = temp;
                    }
                }
            }
            /// <summary>
            /// Eases back toward Paddle.paddleScale with the same touch checks as updateShrinking.
            /// Once scale equals paddleScale, neither branch runs and the scale stays put.
            /// </summary>
            private void updateNormal(Paddle paddle, Match match)
            {
                for (int a = 0; a < match.ball.Count; a++)
                {
                    float startScale = paddle.scale;
                    if (paddle.bBox.Intersects(match.ball[a].sphere))
                    {

                    }
                    else
                    {
                        float temp = paddle.scale;
                        if (paddle.scale < Paddle.paddleScale)
                        {
                            GlobalMethods.increaseTo(ref temp, Paddle.paddleScale, Time.seconds);
                        }
                        else if (paddle.scale > Paddle.paddleScale)
                        {
                            GlobalMethods.decreaseTo(ref temp, Paddle.paddleScale, Time.seconds);
                        }
                        paddle.scale = temp;
                    }
                    if (paddle.bBox.Intersects(match.ball[a].sphere))
                    {
                        paddle.scale = startScale;
                    }
                }
            }
        }
    }
}
