/*
 * Runs a homing missile special. begin places the missile and arms it for one side. update fires
 * it once ball 0 enters that side's zone moving toward the center line, then steers it into the
 * ball each frame. On a hit, the ball is sent back vertically toward the screen middle, its speed
 * is raised to at least Ball.fireSpeed, gray particles burst out, isOver is raised and the special
 * returns to waiting.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using DreamLibrary2;

namespace KubeBallv2.Specials
{
    public class CowboySpecial
    {
        #region Variable Declarations

        public BurstParticles particles;
        /// <summary>
        /// The side that armed the missile. Only the values 0 and 1 ever let it fire.
        /// </summary>
        public int activator;
        public Missile missile;

        public class Missile : Sprite
        {
            #region Variable Declarations

            BoundingSphere varSphere;
            /// <summary>
            /// Rebuilt from the current position and half the scaled width on every read, so a
            /// value assigned through set is replaced at the next get.
            /// </summary>
            public BoundingSphere sphere
            {
                get
                {
                    varSphere.Center = GlobalMethods.v2tov3(position);
                    varSphere.Radius = scaledWidth / 2;
                    return varSphere;
                }
                set
                {
                    varSphere = value;
                }
            }
            public Vector2 direction;
            public Texture2D texture;
            float speed;

            #endregion

            #region Custom methods

            //multiline
            public void load(ContentManager content)
            {
                texture = content.Load<Texture2D>("PowerUps\\missile");
                animator = new Animator();
                animator.addCell(texture.Width, texture.Height);
                // Initial value only; moveTowardsBall replaces speed every frame.
                speed = ScreenDimensions.width * 1.2f;
            }

            public void unload()
            {
                texture.Dispose();
                texture = null;
            }

            public void spawn(Vector2 spawnPoint)
            {
                initialize(spawnPoint, Color.White, 0, 255, 0.5f, SpriteEffects.None);
            }

            //multiline: final return is in place of bounds
            public bool moveTowardsBall(Match match)
            {
                #region Update direction

                // Set to 1.52 times the ball's speed, so the missile closes in even while the ball
                // moves.
                speed = match.ball[0].speed * 1.52f;
                float finalRadians = GlobalMethods.findAngle(position, match.ball[0].position);


                // Eases 45 percent of the way to the target angle each update instead of snapping,
                // the short way round.
                rotation += MathHelper.WrapAngle(finalRadians - rotation) * 0.45f;
                // Travel heads straight at the ball while rotation only eases toward it, so the
                // drawn heading can lag the real path.
                direction = match.ball[0].position - position;
                direction.Normalize();

                #endregion

                #region Move towards ball target

                // Splits the frame's movement into 20 substeps and tests for contact after each
                // one, so a fast missile cannot jump past the ball. For example, speed 1000 with
                // Time.seconds 0.016 covers 16 units in 0.8-unit steps.
                for (int a = 0; a < 20; a++)
                {
                    position += direction * Time.seconds * speed / 20;
                    if (sphere.Intersects(match.ball[0].sphere))
                    {
                        #region Bounce ball

                        match.ball[0].direction = GlobalMethods.getV2(match.ball[0].direction.X, -match.ball[0].direction.Y);
                        // Whatever the flip gave, the Y component ends as 1 in the upper half and
                        // -1 in the lower half. This sends the ball back toward the vertical
                        // center.
                        if (match.ball[0].position.Y < ScreenDimensions.height / 2)
                        {
                            match.ball[0].direction = GlobalMethods.getV2(match.ball[0].direction.X, 1);
                        }
                        else
                        {
                            match.ball[0].direction = GlobalMethods.getV2(match.ball[0].direction.X, -1);
                        }
                        Music.bombLanding.play();

                        #endregion

                        // Returns at the first contact, leaving the missile at that substep's
                        // position.
                        return true;
                    }
                }

                #endregion
                return false;
            }

            public void draw(SpriteBatch spriteBatch)
            {
                draw(spriteBatch, texture);
            }

            #endregion
        }

        public enum State
        {
            waiting,
            ready,
            firing,
        }
        /// <summary>
        /// Defaults to waiting, the enum's first member, so a new special neither fires nor draws
        /// its missile.
        /// </summary>
        public State state;
        #endregion

        #region Custom methods

        public CowboySpecial()
        {
            missile = new Missile();
            particles = new BurstParticles();
        }

        public void begin(int side, Match match, Vector2 position)
        {
            activator = side;
            missile.spawn(position);
            state = State.ready;
        }

        //multiline
        public void finish(Match match)
        {
            particles.spawn(missile.position.X - 25, 50, missile.position.Y - 25, 50, 5, missile.direction, match);
            // isOver is raised directly, so a handler must be attached before the missile can hit.
            isOver(this, null);
            state = State.waiting;
        }

        public void reset()
        {
            state = State.waiting;
        }

        //multiline
        public void load(ContentManager content)
        {
            missile.load(content);
            particles.initialize(50, MathHelper.ToRadians(45), ScreenDimensions.width * 0.3f, ScreenDimensions.width * 0.4f, 0,
                ParticleInfo.minScale, ParticleInfo.maxScale, Color.Gray, Color.DarkGray, 1, 1.3f, 200, 250);
        }

        public void unload()
        {
            missile.unload();
        }

        //multiline
        public void update(Game1 game1, Match match)
        {
            #region Activate missile if within range

            switch (state)
            {
                case State.waiting: break;
                case State.ready:
                    // Side 0 fires while the ball is between 30 and 50 percent of the width and
                    // moving right. Side 1 mirrors this between 50 and 70 percent while moving
                    // left.
                    if (activator == 0)
                    {
                        if (match.ball[0].position.X > ScreenDimensions.width * 0.3 &&
                            match.ball[0].position.X < ScreenDimensions.width * 0.5)
                        {
                            if (match.ball[0].velocity.X > 0)
                            {
                                Music.cannonFire.play();
                                state = State.firing;
                            }
                        }
                    }
                    else if (activator == 1)
                    {
                        if (match.ball[0].position.X < ScreenDimensions.width * 0.7 &&
                            match.ball[0].position.X > ScreenDimensions.width * 0.5)
                        {
                            if (match.ball[0].velocity.X < 0)
                            {
                                Music.cannonFire.play();
                                state = State.firing;
                            }
                        }
                    }
                    break;
                case State.firing:
                    if (missile.moveTowardsBall(match))
                    {
                        // Only raises the speed; a ball that is already faster keeps its speed.
                        if (match.ball[0].speed < Ball.fireSpeed) match.ball[0].speed = Ball.fireSpeed;
                        finish(match);
                    }
                    break;
            }

            #endregion

            #region Update particles and fade

            // Runs in every state, so a burst spawned by finish keeps animating after the special
            // goes back to waiting.
            particles.update(match);
            particles.fade();

            #endregion
        }

        public void draw(SpriteBatch spriteBatch)
        {
            particles.draw(spriteBatch);
            // In the ready state the missile is drawn sitting at its spawn point; only waiting
            // hides it.
            if (state == State.waiting) return;
            missile.draw(spriteBatch);
        }

        #endregion

        #region Misc
        public event EventHandler isOver;

        #endregion
    }
}
