/*
 * Runs the ninja power-up. A smoke pellet appears at the spawn point, waits until the activator
 * shoots it, and then flies sideways toward the opponent's side. When it passes 20% or 80% of the
 * screen width, a pool of smoke puffs bursts from where it stopped. The puffs drift to random
 * targets and push themselves off the ball and the activator's paddle. An 8-second timer then ends
 * the special: the puffs fade out while in the waiting state, and isOver is raised. Online, only
 * the host starts it through begin and posts a message, while beginClient does the same local
 * setup without the host check.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using DreamLibrary2;

namespace KubeBallv2.Specials
{
    public class NinjaSpecial
    {
        /// <summary>
        /// The flow is waiting, ballWaiting (pellet shown), ballFlying (pellet moving), active
        /// (smoke alive), then back to waiting.
        /// </summary>
        public enum State { waiting, ballWaiting, ballFlying, active };
        public int activator;
        public State state;

        /// <summary>
        /// finish invokes this with no null check, so a handler must be attached before the smoke
        /// timer ends.
        /// </summary>
        public event EventHandler isOver;
        public Pellet pellet;
        public class Pellet : Sprite
        {
            /// <summary>
            /// The values match paddle sides so begin can cast activator directly: side 0 flies
            /// right, side 1 flies left.
            /// </summary>
            public enum State { flyLeft = 1, flyRight = 0 };
            public State state;
            public Texture2D texture;

            float speed;
            float leftBreak;
            float rightBreak;

            public void load(ContentManager content)
            {
                texture = content.Load<Texture2D>("PowerUps\\smokePellet");
                animator = new Animator();
                animator.addCell(texture.Width, texture.Height);
                // The step is fixed at load time. If width were 1280 and Time.seconds were 1/60,
                // the pellet would move about 21 pixels per update.
                speed = ScreenDimensions.width * Time.seconds;
                leftBreak = ScreenDimensions.width * 0.2f;
                rightBreak = ScreenDimensions.width * 0.8f;
            }
            public void unload()
            {
                texture.Dispose();
                texture = null;
            }

            public void spawn(Vector2 _position, State _state)
            {
                state = _state;
                initialize(_position, Color.White, 0.0f, 255, 0.5f, SpriteEffects.None);
            }

            /// <summary>
            /// Moves and spins the pellet by one step and returns true once it crosses its stop
            /// line: the left edge below 20% of width when flying left, or the right edge above 80%
            /// when flying right.
            /// </summary>
            public bool flyTowards()
            {
                // Adds 72 × Time.seconds degrees of rotation each update.
                rotation += MathHelper.ToRadians(360.0f * Time.seconds / 5.0f);
                switch (state)
                {
                    case State.flyLeft:
                        position = GlobalMethods.getV2(position.X - speed, position.Y);
                        if (DrawLeft() < leftBreak)
                        {
                            return true;
                        }
                        break;
                    case State.flyRight:
                        position = GlobalMethods.getV2(position.X + speed, position.Y);
                        if (DrawRight() > rightBreak)
                        {
                            return true;
                        }
                        break;
                }
                return false;
            }

            public void draw(SpriteBatch spriteBatch)
            {
                drawFromCenter(spriteBatch, texture);
            }
        }

        public SmokeManager smokeManager;
        /// <summary>
        /// Owns the shared smoke texture and a fixed pool of 70 puffs, all spawned together. An
        /// 8-second timer decides when the active smoke is over.
        /// </summary>
        public class SmokeManager
        {
            public bool isAlive;
            public Timer timer;
            public Texture2D texture;
            public List<Smoke> smoke;

            public SmokeManager()
            {
                isAlive = false;
                timer = new Timer(TimeSpan.FromSeconds(8.0));
                smoke = new List<Smoke>();

                for (int x = 0; x < 70; x++)
                {
                    smoke.Add(new Smoke());
                }
            }

            /// <summary>
            /// Hides every puff at once by setting its alpha to 0.
            /// </summary>
            public void reset()
            {
                isAlive = false;
                timer.reset();
                for (int x = 0; x < smoke.Count; x++)
                {
                    smoke[x].reset();
                }
            }
            /// <summary>
            /// Unlike reset, this lets the puffs fade out gradually, because their waiting branch
            /// lowers alpha on later updates.
            /// </summary>
            public void finish()
            {
                isAlive = false;
                timer.reset();
                for (int x = 0; x < smoke.Count; x++)
                {
                    smoke[x].finish();
                }
            }

            public void spawn(Vector2 spawnPoint, int activator)
            {
                isAlive = true;
                for (int x = 0; x < smoke.Count; x++)
                {
                    smoke[x].spawn(spawnPoint, activator);
                }
            }

            public void load(ContentManager content)
            {
                texture = content.Load<Texture2D>("PowerUps\\smoke2");
                for (int x = 0; x < smoke.Count; x++)
                {
                    smoke[x].load(texture.Width, texture.Height);
                }
            }
            public void unload()
            {
                texture.Dispose();
                texture = null;
            }

            /// <summary>
            /// Every puff is updated on each call, even when no smoke is alive, which is how fading
            /// puffs keep moving after finish. It returns the timer's result only after spawn has
            /// set isAlive. Otherwise it returns false.
            /// </summary>
            public bool update(Game1 game1, Match match, int activator)
            {
                for (int x = 0; x < smoke.Count; x++)
                {
                    smoke[x].update(match, activator);
                }

                if (isAlive)
                {
                    return timer.isOver();
                }                
                return false;
            }

            public void draw(SpriteBatch spriteBatch)
            {
                for (int x = 0; x < smoke.Count; x++)
                {
                    smoke[x].drawFromCenter(spriteBatch, texture);
                }
            }
        }
        public class Smoke : Sprite
        {
            /// <summary>
            /// A cached sphere that the sphere property refreshes from the current position and
            /// scaledWidth on every read.
            /// </summary>
            BoundingSphere varSphere;
            /// <summary>
            /// Because it is recomputed on each read, the push-out loops below see the puff's new
            /// position after every step.
            /// </summary>
            public BoundingSphere sphere
            {
                get
                {
                    varSphere.Center = GlobalMethods.v2tov3(position);
                    varSphere.Radius = scaledWidth / 2.0f;
                    return varSphere;
                }
            }

            public enum State { waiting, alive };
            State state;

            Vector2 targetPosition;
            float deltaSpeed;
            float deltaRotation;
            float targetScale;
            float targetAlpha;
            
            public void load(int width, int height)
            {
                animator = new Animator();
                animator.addCell(width, height);
            }

            public void reset()
            {
                alpha = 0;
                state = State.waiting;
            }

            /// <summary>
            /// The puff starts invisible and tiny at the pellet, then grows, fades in and drifts
            /// toward a random target.
            /// </summary>
            public void spawn(Vector2 spawnPoint, int activator)
            {
                initialize(spawnPoint, Color.White, 0.0f, 0.0f, 0.05f, SpriteEffects.None);
                // The blue channel is 240 to 254, since Random.Next excludes its upper bound. This
                // gives a faint warm tint.
                color = new Color(255, 255, Global.random.Next(240, 255), 255);
                rotation = MathHelper.ToRadians(Global.random.Next(0, 360));
                // Next(5, 11) gives 5 to 10, so the target scale is 0.5 to 1.0.
                targetScale = Global.random.Next(5, 11) / 10.0f;
                // Next(0, 50) - 100 gives -100 to -51 degrees, so every puff spins the same way at
                // a different rate.
                deltaRotation = MathHelper.ToRadians(Global.random.Next(0, 50) - 100);
                deltaSpeed = 1.0f;
                targetAlpha = Global.random.Next(150, 210);
                // Smoke from the left half targets x between 0 and 75% of width, and smoke from
                // the right half targets 25% to 100%, so it spreads away from its own edge.
                if (spawnPoint.X < ScreenDimensions.width / 2)
                {
                    targetPosition.X = Global.random.Next(0, (int)(ScreenDimensions.width * 0.75f));
                }
                else
                {
                    targetPosition.X = Global.random.Next((int)(ScreenDimensions.width * 0.25f), ScreenDimensions.width);
                }
                // The target height is kept between 15% and 85% of the screen height.
                targetPosition.Y = Global.random.Next((int)(ScreenDimensions.height * 0.15f), (int)(ScreenDimensions.height * 0.85f));

                state = State.alive;
            }
            
            public void finish()
            {
                state = State.waiting;
            }

            /// <summary>
            /// decreaseTo and increaseTo take ref arguments, so alpha and scale are copied into the
            /// local dummy and written back.
            /// </summary>
            public void update(Match match, int activator)
            {
                float dummy;
                switch (state)
                {
                    case State.waiting:
                        dummy = alpha;
                        // While waiting, the puff fades to 0 at 255 per second's worth of
                        // Time.seconds and keeps spinning and growing at its last deltaSpeed.
                        GlobalMethods.decreaseTo(ref dummy, 0.0f, 255.0f * Time.seconds);
                        alpha = dummy;
                        rotation += deltaRotation * Time.seconds * deltaSpeed;
                        dummy = scale;
                        GlobalMethods.increaseTo(ref dummy, targetScale, 2.0f * Time.seconds * deltaSpeed);
                        scale = dummy;
                        break;
                    case State.alive:
                        // deltaSpeed decays from 1.0 toward 0.45, so spin, growth, fade-in and
                        // drift all slow down over about 3 seconds of accumulated time.
                        GlobalMethods.decreaseTo(ref deltaSpeed, 0.45f, Time.seconds / 5.5f);
                        rotation += deltaRotation * Time.seconds * deltaSpeed;
                        dummy = scale;
                        GlobalMethods.increaseTo(ref dummy, targetScale, 2.0f * Time.seconds * deltaSpeed);
                        scale = dummy;                        
                        dummy = alpha;
                        GlobalMethods.increaseTo(ref dummy, targetAlpha, 255.0f * Time.seconds * deltaSpeed);
                        alpha = dummy;
                        // Each update covers a fraction Time.seconds × deltaSpeed of the remaining
                        // distance, an easing approach. For example, 600 pixels away with
                        // Time.seconds at 1/60 and deltaSpeed at 1 moves 10 pixels.
                        position = GlobalMethods.getV2(position.X + (targetPosition.X - position.X) * Time.seconds * deltaSpeed, position.Y + (targetPosition.Y - position.Y) * Time.seconds * deltaSpeed);
                        decideToMove(activator, match);
                        moveFromPaddle(match, activator);
                        break;
                }
            }

            /// <summary>
            /// The puff moves out of the ball's way only while the ball heads toward the
            /// activator's side: leftward (X &lt; 0) for side 0, and rightward or straight (X &gt;=
            /// 0) for side 1.
            /// </summary>
            private void decideToMove(int activator, Match match)
            {
                if (match.ball[0].direction.X < 0.0f)
                {
                    if (activator == 0)
                    {
                        moveFromBall(match);
                    }
                }
                else
                {
                    if (activator == 1)
                    {
                        moveFromBall(match);
                    }
                }
            }
            /// <summary>
            /// The puff steps one unit at a time away from the ball's centre, at most 20 steps, and
            /// stops as soon as they no longer overlap.
            /// </summary>
            private void moveFromBall(Match match)
            {
                if (sphere.Intersects(match.ball[0].sphere))
                {
                    Vector2 direction = position - match.ball[0].position;
                    if (direction != Vector2.Zero)
                    {
                        direction.Normalize();
                    }
                    else
                    {
                        // When both centres coincide there is no direction to push, so the puff is
                        // hidden instead. The loop adds zero, and the next alive update fades it
                        // back in.
                        alpha = 0.0f;
                    }
                    for (int x = 0; x < 20; x++)
                    {
                        if (!sphere.Intersects(match.ball[0].sphere))
                        {
                            break;
                        }
                        position += direction;
                    }
                }
            }
            /// <summary>
            /// Uses the same push-out as moveFromBall but against the activator's own paddle box,
            /// with at most 10 steps. The opponent's paddle is never checked.
            /// </summary>
            private void moveFromPaddle(Match match, int activator)
            {
                if (sphere.Intersects(match.paddle[activator].bBox))
                {
                    Vector2 direction = position - match.paddle[activator].position;
                    if (direction != Vector2.Zero)
                    {
                        direction.Normalize();
                    }
                    else
                    {
                        alpha = 0.0f;
                    }
                    for (int x = 0; x < 10; x++)
                    {
                        if (!sphere.Intersects(match.paddle[activator].bBox))
                        {
                            break;
                        }
                        position += direction;
                    }
                }
            }
        }

        public NinjaSpecial()
        {
            pellet = new Pellet();
            smokeManager = new SmokeManager();
        }

        public void begin(Paddle paddle, Match match, Vector2 spawnPoint)
        {
            // Online clients do nothing here, and the host sends the matching activation message
            // after the local setup.
            if (GameStateManager.state == GameStateManager.GameState.online && !OnlineMatch.isHost) return;
            activator = paddle.side;
            state = State.ballWaiting;
            // The cast maps side 0 to flyRight and side 1 to flyLeft.
            pellet.spawn(spawnPoint, (Pellet.State)activator);
            if (GameStateManager.state == GameStateManager.GameState.online && OnlineMatch.isHost)
            {
                if (paddle.side == 0) OnlineMatch.addNewMessage(OnlineMatch.MessageType.ninjaActivatedByLeft);
                else OnlineMatch.addNewMessage(OnlineMatch.MessageType.ninjaActivatedByRight);
            }
        }
        /// <summary>
        /// The same setup as begin, with no online check and no message sent.
        /// </summary>
        public void beginClient(Paddle paddle, Match match, Vector2 spawnPoint)
        {
            activator = paddle.side;
            state = State.ballWaiting;
            pellet.spawn(spawnPoint, (Pellet.State)activator);
        }

        public void shootPellet(Paddle paddle)
        {
            // Only the paddle that activated the special can launch the pellet, and only while it
            // is waiting.
            if (paddle.side != activator) return;
            if (state == State.ballWaiting)
            {
                state = State.ballFlying;
            }
        }

        public void finish()
        {
            // The state becomes waiting before isOver is raised, and the smoke is told to fade
            // rather than vanish.
            state = State.waiting;
            smokeManager.finish();
            isOver(this, null);
        }

        public void load(ContentManager content)
        {
            pellet.load(content);
            smokeManager.load(content);
        }
        public void unload()
        {
            pellet.unload();
            smokeManager.unload();
        }

        /// <summary>
        /// Unlike finish, this hides the smoke immediately and does not raise isOver.
        /// </summary>
        public void reset()
        {
            state = State.waiting;
            smokeManager.reset();
        }

        public void update(Game1 game1, Match match)
        {
            switch (state)
            {
                case State.waiting:
                    // Keeps updating smoke that was ended by finish so it can fade. While a new
                    // pellet waits or flies, the smoke is neither updated nor drawn.
                    smokeManager.update(game1, match, activator);
                    break;
                case State.ballWaiting:
                    break;
                case State.ballFlying:
                    if (pellet.flyTowards())
                    {
                        Music.whoosh.play();
                        state = State.active;
                        // The smoke bursts from wherever the pellet stopped, not from the original
                        // spawn point.
                        smokeManager.spawn(pellet.position, activator);
                    }
                    break;
                case State.active:
                    // True only once the 8-second timer reports it is over, which ends the
                    // special.
                    if (smokeManager.update(game1, match, activator))
                    {
                        finish();
                    }
                    break;
            }
        }        
        
        public void draw(SpriteBatch spriteBatch)
        {
            switch (state)
            {
                case State.waiting:
                    smokeManager.draw(spriteBatch);
                    break;
                case State.ballWaiting:
                    pellet.draw(spriteBatch);
                    break;
                case State.ballFlying:
                    pellet.draw(spriteBatch);
                    break;
                case State.active:
                    smokeManager.draw(spriteBatch);
                    break;
            }
        }
    }
}
