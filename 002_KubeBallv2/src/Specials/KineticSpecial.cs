/*
 * Runs a special that places three breakable paddles in a column on one side of the field and ends
 * the special once all three have broken and faded out. begin or beginClient lays out the paddles
 * and starts each one spawning. update then moves every paddle through the spawning, alive and
 * notAlive states, and finish raises isOver once the last paddle reports it is done. doesBallHit
 * tests for a collision, while breakPaddle or breakPaddleClient switch a paddle to notAlive and
 * fire its particle burst. In an online match breakPaddle acts only on the host, which also queues
 * the network messages.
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
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using DreamLibrary2;

namespace KubeBallv2.Specials
{
    public class KineticSpecial
    {
        /// <summary>
        /// A single breakable paddle. It fades in while no ball overlaps it, collides only while
        /// alive, and after it breaks it fades out with a particle burst, setting isOver when its
        /// alpha reaches zero.
        /// </summary>
        public class SpecialPaddle : Sprite
        {
            /// <summary>
            /// This is the collision box that doesBallHit and isBallBehind2 use. Outside the alive
            /// state it returns Game1.nullBoundingBox, so a spawning or broken paddle never reports
            /// a box hit.
            /// </summary>
            private BoundingBox bBox
            {
                get
                {
                    if (state == State.alive) return varBox;
                    else return Game1.nullBoundingBox;
                }
            }
            /// <summary>
            /// Fixed by beginSpawn from the sprite's draw edges, so the paddle must be positioned
            /// by initialize before beginSpawn runs.
            /// </summary>
            private BoundingBox varBox;
            /// <summary>
            /// Index 0 to 2, assigned by KineticSpecial.begin. breakPaddle maps it to one of three
            /// network messages, and any other value sends none.
            /// </summary>
            private int paddleNum;
            public BurstParticles particles;
            public bool isOver;
            public enum State { spawning, alive, notAlive};
            public State state;
            /// <summary>
            /// Index of the current animator entry. The broken state steps it from 0 up to 2 and
            /// then holds it there.
            /// </summary>
            private int animationEnum;
            /// <summary>
            /// 0 means the left column and 1 the right; a value of 1 flips the sprite horizontally.
            /// </summary>
            public int side;

            /// <summary>
            /// Gives the burst a first configuration. Both initialize overloads replace it with the
            /// 70-particle settings.
            /// </summary>
            public SpecialPaddle()
            {
                paddleNum = 0;
                isOver = false;
                particles = new BurstParticles();
                particles.initialize(100, MathHelper.ToRadians(45), ScreenDimensions.width / 5f,
                    ScreenDimensions.width / 4f, 0.0f, ParticleInfo.minScale, ParticleInfo.maxScale,
                    Colors.kineticPink(), Colors.darkKineticPink(), 0.2f, 0.3f, 500.0f, 600.0f);
            }

            /// <summary>
            /// Reads whatever value side already holds, whereas the three-argument overload sets
            /// side first.
            /// </summary>
            public void initialize(Vector2 _position)
            {
                initialize(_position, Color.White, 0.0f, 0.0f, Paddle.paddleScale, 0);
                particles.initialize(70, MathHelper.ToRadians(70), ScreenDimensions.width / 8f,
                    ScreenDimensions.width / 45f, 0.0f, ParticleInfo.minScale, ParticleInfo.maxScale,
                    Colors.kineticPink(), Colors.darkKineticPink(), 1.5f, 2.0f, 100.0f, 200.0f);
                if (side == 1)
                {
                    effects = SpriteEffects.FlipHorizontally;
                }
            }

            public void initialize(int _paddleNum, Vector2 _position, int _side)
            {
                // paddleNum and side are set before the base initialize, so the flip check below
                // sees the new side.
                paddleNum = _paddleNum;
                side = _side;
                initialize(_position, Color.White, 0.0f, 0.0f, Paddle.paddleScale, 0);
                particles.initialize(70, MathHelper.ToRadians(70), ScreenDimensions.width / 8f, 
                    ScreenDimensions.width / 45f, 0.0f, ParticleInfo.minScale, ParticleInfo.maxScale,
                    Colors.kineticPink(), Colors.darkKineticPink(), 1.5f, 2.0f, 100.0f, 200.0f);
                if(side == 1)
                {
                    effects = SpriteEffects.FlipHorizontally;
                }
            }

            /// <summary>
            /// Restarts the paddle at animation 0 in the spawning state and captures its collision
            /// box. isOver is cleared so that KineticSpecial.update waits for this paddle again.
            /// </summary>
            public void beginSpawn()
            {
                state = State.spawning;
                animationEnum = 0;
                animator.enterAnimation(0);
                isOver = false;
                varBox = GlobalMethods.createBox(DrawLeft(), DrawTop(), DrawRight(), DrawBottom());
            }

            /// <summary>
            /// Only ball 0 drives this fade. Alpha moves by 637.5 times Time.seconds per call: down
            /// while that ball is behind or overlapping, up otherwise. It is clamped to 80..255 so
            /// the paddle never vanishes. With Time.seconds at 0.1, an opaque paddle drops to
            /// 191.25 in one call.
            /// </summary>
            private void updateAliveFade(Game1 game1, Match match, int ballNumber)
            {
                if (isBallBehind2(game1, match, ballNumber))
                {
                    alpha -= Time.seconds * 255.0f * 2.5f;
                }
                else alpha += Time.seconds * 255.0f * 2.5f;
                if (alpha < 80) alpha = 80;
                else if (alpha > 255) alpha = 255;
            }

            /// <summary>
            /// Dispatches on state, then always updates and fades the particles, so a burst keeps
            /// moving after the paddle breaks.
            /// </summary>
            public void update(Game1 game1, Match match)
            {
                switch (state)
                {
                    case State.spawning:
                        updateSpawning(game1, match);
                        break;
                    case State.alive:
                        updateAliveFade(game1, match, 0);
                        
                        break;
                    case State.notAlive:
                        // When the current animation entry completes, the paddle advances to the
                        // next entry and stops at entry 2.
                        if (animator.update())
                        {
                            if (animationEnum < 2)
                            {
                                animationEnum++;
                                animator.enterAnimation(animationEnum);
                            }
                        }
                        // Alpha fades toward zero by 510 times Time.seconds per call. From 255 it
                        // reaches zero once the summed Time.seconds hits 0.5, and isOver then lets
                        // KineticSpecial finish.
                        float tempAlpha = alpha;
                        if (GlobalMethods.decreaseTo(ref tempAlpha, 0.0f, 255.0f * Time.seconds * 2.0f))
                        {
                            alpha = tempAlpha;
                            isOver = true;
                        }
                        alpha = tempAlpha;
                        break;
                }
                particles.update(match);
                particles.fade();
            }

            /// <summary>
            /// Each ball is checked in turn and can move the alpha within the same call, so with
            /// several balls the alpha may change more than once per frame. A clear ball raises
            /// alpha by 637.5 times Time.seconds, and the paddle turns alive on reaching 255. A
            /// ball that is behind or touching pushes alpha down, but no lower than 80, and the
            /// paddle stays in spawning.
            /// </summary>
            private void updateSpawning(Game1 game1, Match match)
            {
                for(int i = 0; i < match.ball.Count; i++)
                {
                    if (!isBallBehind2(game1, match, i))
                    {
                        float tempAlpha = alpha;
                        if (GlobalMethods.increaseTo(ref tempAlpha, 255, 255 * Time.seconds * 2.5f))
                        {
                            alpha = tempAlpha;
                            state = State.alive;
                        }
                        alpha = tempAlpha;
                    }
                    else
                    {
                        if (alpha > 80)
                        {
                            alpha -= Time.seconds * 255.0f * 2.5f;
                            if (alpha < 80) alpha = 80;
                        }
                    }
                }
            }

            /// <summary>
            /// On an online client this returns at once. Offline and on the host, the paddle
            /// switches to notAlive and sprays particles against the ball's direction.
            /// breakPaddleClient does the same state change and burst with no host check.
            /// </summary>
            public void breakPaddle(Ball ball, Match match)
            {
                if (GameStateManager.state == GameStateManager.GameState.online && !OnlineMatch.isHost) return;
                state = State.notAlive;
                particles.spawn(DrawLeft(), scaledWidth,
                    DrawTop(), scaledHeight, 7.0f, -ball.direction, match);
                // The host queues one message per break, chosen by paddleNum.
                if (GameStateManager.state == GameStateManager.GameState.online && OnlineMatch.isHost)
                {
                    if (paddleNum == 0)
                    {
                        OnlineMatch.addNewMessage(OnlineMatch.MessageType.kineticPaddleBroke_One);
                    }
                    else if(paddleNum == 1)
                    {
                        OnlineMatch.addNewMessage(OnlineMatch.MessageType.kineticPaddleBroke_Two);
                    }
                    else if (paddleNum == 2)
                    {
                        OnlineMatch.addNewMessage(OnlineMatch.MessageType.kineticPaddleBroke_Three);
                    }
                }
            }

            public void breakPaddleClient(Ball ball, Match match)
            {
                state = State.notAlive;
                particles.spawn(DrawLeft(), scaledWidth,
                    DrawTop(), scaledHeight, 7.0f, -ball.direction, match);
            }

            /// <summary>
            /// For a paddle in the left half, the ball counts as behind once its left edge is at or
            /// past the paddle's right edge, which faces the centre. For example, with DrawRight at
            /// 460 and the ball's DrawLeft at 450 the result is true. Right-half paddles mirror
            /// this test. The sphere test below can only succeed while the paddle is alive.
            /// </summary>
            private bool isBallBehind2(Game1 game1, Match match, int ballNumber)
            {
                if(position.X < ScreenDimensions.width/2)
                {
                    if(match.ball[ballNumber].DrawLeft() <= DrawRight())
                    {
                        return true;
                    }
                }
                else
                {
                    if (match.ball[ballNumber].DrawRight() >= DrawLeft())
                    {
                        return true;
                    }
                }
                if (match.ball[ballNumber].sphere.Intersects(bBox))
                    return true;
                else
                    return false;
            }

            /// <summary>
            /// Only an alive paddle can be hit, and only by a ball moving toward the outer wall on
            /// its side. A left-half paddle ignores balls with positive X velocity, and a
            /// right-half paddle ignores negative ones. Zero X velocity passes on either side,
            /// after which the ball's sphere must intersect the box.
            /// </summary>
            public bool doesBallHit(Game1 game1, Ball ball, Match match)
            {
                if (state == State.notAlive || state == State.spawning) return false;
                else
                {
                    if (position.X < ScreenDimensions.width / 2)
                    {
                        if (ball.velocity.X > 0.0f)
                            return false;
                    }
                    else
                    {
                        if (ball.velocity.X < 0.0f)
                            return false;
                    }
                    if (ball.sphere.Intersects(bBox))
                    {
                        return true;
                    }
                    else return false;
                }
            }

            public override void draw(SpriteBatch spriteBatch, Texture2D texture)
            {
                drawFromCenter(spriteBatch, texture);
            }
        }

        /// <summary>
        /// Holds three paddles, created by the constructor. begin, update and draw all loop over
        /// this list.
        /// </summary>
        public List<SpecialPaddle> paddle;
        /// <summary>
        /// Set by begin or beginClient and cleared by finish or resetMatch. It decides whether the
        /// paddles are drawn and whether finish raises isOver.
        /// </summary>
        bool isActive;
        public Texture2D paddleTexture;
        /// <summary>
        /// Raised by finish once per activation, after every paddle has set isOver.
        /// </summary>
        public event EventHandler isOver;

        public KineticSpecial()
        {
            paddle = new List<SpecialPaddle>();
            // Each paddle gets three animator entries of 0.12 s each, indices 0 to 2, which the
            // broken state plays in order.
            for (int i = 0; i < 3; i++)
            {
                paddle.Add(new SpecialPaddle());
                paddle[i].animator = new Animator();
                paddle[i].animator.addCell(TimeSpan.FromSeconds(0.12), 44, 46, 32, 283, 16.0f, 141.0f);
                paddle[i].animator.addCell(TimeSpan.FromSeconds(0.12), 108, 9, 44, 344, 22.0f, 172.0f);
                paddle[i].animator.addCell(TimeSpan.FromSeconds(0.12), 165, 0, 76, 377, 38.0f, 188.0f);
            }
        }

        public void load(ContentManager content)
        {
            paddleTexture = content.Load<Texture2D>("Paddles\\kineticPaddle2");
            isActive = false;
        }

        /// <summary>
        /// Releases and clears the texture that load set.
        /// </summary>
        public void unload()
        {
            paddleTexture.Dispose();
            paddleTexture = null;
        }
        /// <summary>
        /// Stops the special without raising isOver. The paddles are marked broken and done and
        /// isActive is cleared, so a later finish call does nothing.
        /// </summary>
        public void resetMatch()
        {
            for (int i = 0; i < paddle.Count; i++)
            {
                paddle[i].state = SpecialPaddle.State.notAlive;
                paddle[i].isOver = true;
            }
            isActive = false;
        }

        /// <summary>
        /// Places the paddles at 35% of the width for side 0 or 65% for side 1, and at 25%, 50% and
        /// 75% of the height. With a height of 720 that gives y values of 180, 360 and 540.
        /// Positions must be set before beginSpawn, which captures each collision box.
        /// </summary>
        public void begin(int _side)
        {
            if (_side == 0)
            {
                for (int i = 0; i < paddle.Count; i++)
                {
                    paddle[i].initialize(i, GlobalMethods.getV2(ScreenDimensions.width * 0.35f, ScreenDimensions.height * 0.25f * (i + 1)), _side);
                }
                // Only the online host queues the spawn message.
                if (GameStateManager.state == GameStateManager.GameState.online && OnlineMatch.isHost)
                {
                    OnlineMatch.addNewMessage(OnlineMatch.MessageType.kineticPaddlesSpawnedLeft);
                }
            }
            else
            {
                for (int i = 0; i < paddle.Count; i++)
                {
                    paddle[i].initialize(i, GlobalMethods.getV2(ScreenDimensions.width * 0.65f, ScreenDimensions.height * 0.25f * (i + 1)), _side);
                }
                if (GameStateManager.state == GameStateManager.GameState.online && OnlineMatch.isHost)
                {
                    OnlineMatch.addNewMessage(OnlineMatch.MessageType.kineticPaddlesSpawnedRight);
                }
            }
            for (int i = 0; i < paddle.Count; i++)
            {
                paddle[i].beginSpawn();
            }
            isActive = true;
        }
        /// <summary>
        /// Uses the same layout and spawning as begin but queues no network message.
        /// </summary>
        public void beginClient(int _side)
        {
            if (_side == 0)
            {
                for (int i = 0; i < paddle.Count; i++)
                {
                    paddle[i].initialize(i, GlobalMethods.getV2(ScreenDimensions.width * 0.35f, ScreenDimensions.height * 0.25f * (i + 1)), _side);
                }
            }
            else
            {
                for (int i = 0; i < paddle.Count; i++)
                {
                    paddle[i].initialize(i, GlobalMethods.getV2(ScreenDimensions.width * 0.65f, ScreenDimensions.height * 0.25f * (i + 1)), _side);
                }
            }
            for (int i = 0; i < paddle.Count; i++)
            {
                paddle[i].beginSpawn();
            }
            isActive = true;
        }

        /// <summary>
        /// The isActive guard limits isOver to one raise per activation, even though update keeps
        /// calling finish while every paddle stays over.
        /// </summary>
        public void finish()
        {
            if (isActive)
            {
                isOver(this, null);
                isActive = false;
            }
        }

        public void update(Game1 game1, Match match)
        {
            for (int i = 0; i < paddle.Count; i++)
            {
                paddle[i].update(game1, match);
            }
            // Walks the paddles in order and stops at the first one that is not over. finish is
            // called only when the walk reaches the last index with every paddle over.
            for(int i = 0; i < paddle.Count; i++)
            {
                if(paddle[i].isOver)
                {
                    if(i == paddle.Count -1)
                    {
                        finish();
                    }
                }
                else
                    break;
            }
        }

        /// <summary>
        /// Particles are drawn even after the special ends, so bursts can play out. The paddles are
        /// drawn only while the special is active.
        /// </summary>
        public void draw(SpriteBatch spriteBatch)
        {
            for (int i = 0; i < paddle.Count; i++)
                paddle[i].particles.draw(spriteBatch);
            if(isActive)
            {
                for (int i = 0; i < paddle.Count; i++)
                {
                    paddle[i].draw(spriteBatch, paddleTexture);
                }
            }
        }
    }
}
