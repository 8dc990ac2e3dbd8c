/*
 * Runs the gum power-up as a state machine. begin arms it (ready), stick catches the ball on the
 * activator's paddle (stuck), fire launches it (shooting), and finish returns it to waiting. While
 * stuck, update pins the ball and paddle in place each frame and builds an aim direction from a
 * vertical sweep, so the shot angle depends on the frame the player fires. The shot runs for a
 * single update: it sets the ball's direction, raises its speed to at least Ball.fireSpeed, spawns
 * a particle burst and raises isOver. Particles are updated and drawn in every state, so a burst
 * keeps fading after the special has ended.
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

namespace KubeBallv2.Specials
{
    public class GumSpecial
    {
        /// <summary>
        /// The normal order is waiting, ready, stuck, shooting, then back to waiting through
        /// finish. reset jumps straight to waiting.
        /// </summary>
        public enum State { waiting, ready, stuck, shooting };

        public BurstParticles particles;
        public int activator;
        public Vector2 ballPos;
        public Vector2 paddleLocked;
        /// <summary>
        /// finish invokes this with no null check, so a handler must be attached before a shot
        /// completes.
        /// </summary>
        public event EventHandler isOver;

        public State state;
        /// <summary>
        /// Sweeps a vertical value back and forth and supplies the Y part of the aim while the ball
        /// is stuck.
        /// </summary>
        DirectionFinder directionFinder;
        /// <summary>
        /// Starts as (1, 0) and is rewritten each frame while stuck, then copied into the ball when
        /// the shot fires.
        /// </summary>
        public Vector2 direction;
        public GumPaddle gumPaddle;

        public GumSpecial()
        {
            directionFinder = new DirectionFinder();
            direction = new Vector2(1, 0);
            gumPaddle = new GumPaddle();
        }

        public void begin(Match match, int _activator)
        {
            activator = _activator;
            // From here, only the paddle on side activator can catch the ball through stick.
            state = State.ready;
        }
        public void finish()
        {
            // Handlers run before state is reset, so they still see State.shooting.
            isOver(this, null);
            state = State.waiting;
        }

        public void load(ContentManager content)
        {
            state = State.waiting;
            gumPaddle.load(content);

            particles = default(BurstParticles);
            // The burst settings are fixed once here, and every shot reuses the same particle set.
            particles.initialize(40, MathHelper.ToRadians(45.0f), ScreenDimensions.width * 0.2f, ScreenDimensions.width * 0.45f, 0, ParticleInfo.minScale, ParticleInfo.maxScale, Colors.pink(), Colors.darkPink(), 1.2f, 2, 200, 250);
        }
        public void unload()
        {
            gumPaddle.unload();
        }

        /// <summary>
        /// Unlike finish, this does not raise isOver.
        /// </summary>
        public void reset()
        {
            state = State.waiting;
        }

        public void update(Game1 game1, Match match)
        {
            // The sweep advances every frame in every state, so the aim reached when the ball
            // sticks depends on timing and not on when it stuck.
            directionFinder.update();
            switch (state)
            {
                case State.waiting:
                    break;
                case State.ready:
                    gumPaddle.update(match.paddle[activator]);
                    break;
                case State.stuck:
                    // The positions saved by stick are rewritten every frame, which overrides any
                    // other movement of the ball or paddle while stuck.
                    match.ball[0].position = ballPos;
                    match.paddle[activator].position = paddleLocked;
                    BlinkingAButton.activate(match.kube[activator].position - GlobalMethods.getV2(0, -200));
                    BlinkingAButton.blink(game1, activator);

                    // X always points at the opponent: side 0 aims toward +width and side 1 toward
                    // -width. For example, with width 1280 and a sweep Y of 720, (1280, 720)
                    // normalizes to about (0.87, 0.49). Any other activator keeps the previous
                    // direction.
                    switch (activator)
                    {
                        case 0:
                            direction.X = ScreenDimensions.width;
                            direction.Y = directionFinder.x.Y;
                            break;
                        case 1:
                            direction.X = -ScreenDimensions.width;
                            direction.Y = directionFinder.x.Y;
                            break;
                    }
                    direction.Normalize();
                    gumPaddle.update(match.paddle[activator]);
                    break;
                case State.shooting:
                    Music.rubberSnap.play();
                    match.ball[0].direction = direction;
                    // A ball already faster than fireSpeed keeps its speed, so the shot never
                    // slows it down.
                    if (match.ball[0].speed < Ball.fireSpeed)
                    {
                        match.ball[0].speed = Ball.fireSpeed;
                    }
                    // The burst is emitted along -direction, behind the launched ball.
                    particles.spawn(match.ball[0].DrawLeft(), 40, match.ball[0].DrawTop(),
                        40, 5, -match.ball[0].direction, match);
                    // finish returns to waiting, so the shooting branch runs exactly once per
                    // shot.
                    finish();
                    break;
            }

            particles.update(match);
            particles.fade();
        }
        public void stick(Paddle paddle, Ball ball)
        {
            // This is ignored unless the special is armed and the ball hit the activator's own
            // paddle, so the opponent's paddle never catches it.
            if (state == State.ready && activator == paddle.side)
            {
                paddleLocked = paddle.position;
                ballPos = ball.position;
                state = State.stuck;
            }
        }

        /// <summary>
        /// Only moves stuck to shooting and warns the opposing paddle's AI. The launch itself
        /// happens in the next update.
        /// </summary>
        public void fire(Paddle paddle, Match match)
        {
            if (state == State.stuck && activator == paddle.side)
            {
                state = State.shooting;
                if (paddle.side == 0) match.paddle[1].ai.tryToTrick();
                else match.paddle[0].ai.tryToTrick();
            }
        }

        public void draw(SpriteBatch spriteBatch)
        {
            particles.draw(spriteBatch);
            // The gum overlay shows only while the paddle is armed or holding the ball.
            if (state == State.stuck || state == State.ready)
            {
                gumPaddle.draw(spriteBatch);
            }
        }

        /// <summary>
        /// Moves x.Y one unit at a time, up to 30 per update, and reverses at -height and +height,
        /// so the aim bounces over twice the screen height. It starts at the screen centre going
        /// up, because up is the enum's default. With a height of 720, going from 360 to -720 takes
        /// 36 updates. The speed is per update, not per second.
        /// </summary>
        private class DirectionFinder
        {
            enum State { up, down };
            public Vector2 x;
            State state;
            public DirectionFinder()
            {
                x = ScreenDimensions.center;
            }
            public void update()
            {
                switch (state)
                {
                    case State.up:
                        for (int y = 0; y < 30; y++)
                        {
                            x.Y--;
                            if (x.Y <= -ScreenDimensions.height)
                            {
                                state = State.down;
                                break;
                            }
                        }
                        break;
                    case State.down:
                        for (int y = 0; y < 30; y++)
                        {
                            x.Y++;
                            if (x.Y >= ScreenDimensions.height)
                            {
                                state = State.up;
                                break;
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// A gum overlay that copies the paddle's position, scale and flip on each update so it is
        /// drawn over it. After unload, load must run again before draw, because the texture is
        /// disposed and set to null.
        /// </summary>
        public class GumPaddle : Sprite
        {
            Texture2D texture;

            public void load(ContentManager content)
            {
                texture = content.Load<Texture2D>("PowerUps\\gumPaddle");
                animator = new Animator();
                animator.addCell(texture.Width, texture.Height);
            }
            public void unload()
            {
                texture.Dispose();
                texture = null;
            }

            public void update(Paddle paddle)
            {
                initialize(paddle.position, Color.White, 0.0f, 255, paddle.scale, paddle.effects);
            }

            public void draw(SpriteBatch spriteBatch)
            {
                drawFromCenter(spriteBatch, texture);
            }
        }
    }
}
