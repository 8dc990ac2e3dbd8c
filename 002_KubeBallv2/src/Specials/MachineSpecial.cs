/*
 * Runs the machine kube's special: a laser sprite slides in from above or below the screen at the
 * opponent's column, holds at a fixed line near that edge while pulling the opponent's paddle
 * toward it and streaming gravity particles, then slides back out and signals the end.
 * MachineSpecial owns the laser and the particle system and forwards begin, update, draw, load and
 * reset calls to them, while the laser calls back into match.machineSpecial to spawn particles and
 * to finish. The laser moves through spawning, active, exiting and waiting states. In online play
 * only the host picks the random edge and moves the paddle, sending a message naming side and edge
 * so clients start the same laser through the client begin methods.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using KubeBallv2;
using DreamLibrary2;

namespace KubeBallv2.Specials
{
    public class MachineSpecial
    {
        /// <summary>
        /// Created in load rather than the constructor, so update, draw and spawnParticles throw a
        /// null reference until load has run.
        /// </summary>
        public GravityParticles particles;
        public ImaginationEraserLaser imaginationEraserLaser;

        public MachineSpecial()
        {
            imaginationEraserLaser = new ImaginationEraserLaser();
        }

        /// <summary>
        /// An online client returns here and waits for the host's message, which leads to
        /// beginClientUp or beginClientDown, so the random edge is rolled on the host alone.
        /// </summary>
        public void begin(Paddle activator, Match match)
        {
            if (GameStateManager.state == GameStateManager.GameState.online && !OnlineMatch.isHost)
                return;

            imaginationEraserLaser.beginSpawn(activator.side, match);
        }

        /// <summary>
        /// Client-side start with the edge fixed to the top, as announced by the host; it skips the
        /// random choice and sends no message.
        /// </summary>
        public void beginClientUp(Paddle activator, Match match)
        {
            imaginationEraserLaser.beginSpawnClientTop(activator.side, match);
        }

        public void beginClientDown(Paddle activator, Match match)
        {
            imaginationEraserLaser.beginSpawnClientBottom(activator.side, match);
        }

        public void resetMatch()
        {
            imaginationEraserLaser.reset();
        }

        /// <summary>
        /// Raised by finish and invoked directly, so a handler must be attached before a laser
        /// finishes exiting.
        /// </summary>
        public event EventHandler isOver;
        /// <summary>
        /// Stops the vacuum sound started when the laser reached its active position, then notifies
        /// listeners.
        /// </summary>
        public void finish(){
            Music.vacuum.stop();
            isOver(this, null);
        }

        public void load(ContentManager content)
        {
            imaginationEraserLaser.load(content);
            // A new particle system is built on each load, so particles from an earlier load are
            // dropped.
            particles = new GravityParticles();
            particles.initialize(50, TimeSpan.FromSeconds(0.025f), 0, ScreenDimensions.height, ScreenDimensions.height * 2, 0, ParticleInfo.minScale, ParticleInfo.maxScale, Color.White, Color.Gray, 1f, 2f, 0, 1f);
        }

        public void unload()
        {
            imaginationEraserLaser.unload();
        }

        public void spawnParticles(float left, float right, float top, float bottom, Vector2 direction, Match match)
        {
            particles.spawn(left, right, top, bottom, direction, match);
        }

        /// <summary>
        /// Particles are updated every frame whatever the laser's state, so those already spawned
        /// keep being updated after the laser leaves.
        /// </summary>
        public void update(Game1 game1, Match match)
        {
            particles.updateUninhibited(match);
            imaginationEraserLaser.update(game1, match);
        }

        public void draw(SpriteBatch spriteBatch)
        {
            particles.draw(spriteBatch);
            // Passes the laser's own texture; the override skips drawing while the laser waits.
            imaginationEraserLaser.drawFromCenter(spriteBatch, imaginationEraserLaser.texture);
        }

        public class ImaginationEraserLaser : Sprite
        {
            /// <summary>
            /// Index of the paddle and kube acted on: the activator's opposite, so side 0 targets 1
            /// and any other side targets 0.
            /// </summary>
            public int targetKube;
            public Texture2D texture;
            public State state;
            public PositionState positionState;
            

            /// <summary>
            /// Created in load with a 4.5 second span and checked in updateActive to end the active
            /// phase.
            /// </summary>
            Timer timer;

            float speed;
            float trueScale;
            float pullPower;
            /// <summary>
            /// Waiting is both the idle state before a spawn and the state after finish; update
            /// does nothing and nothing is drawn in it.
            /// </summary>
            public enum State
            {
                spawning, active, exiting, waiting
            }

            public enum PositionState
            {
                below, above
            }

            /// <summary>
            /// Points away from the field's middle, (0,-1) for the top edge and (0,1) for the
            /// bottom, and is passed to the particles as their direction.
            /// </summary>
            Vector2 direction;

            public void load(ContentManager content)
            {
                direction = Vector2.Zero;
                texture = content.Load<Texture2D>(@"PowerUps\imaginationEraserLaser");
                animator = new Animator();
                animator.addCell(texture.Width, texture.Height);
                state = State.waiting;
                positionState = PositionState.above;
                // On a 480-pixel-high screen speed is 96 and pullPower 336, each multiplied by
                // Time.seconds when applied.
                speed = ScreenDimensions.height / 5;
                timer = new Timer(TimeSpan.FromSeconds(4.5));
                pullPower = ScreenDimensions.height * 0.7f;
                trueScale = 0.8f;
            }

            public void unload()
            {
                texture.Dispose();
                texture = null;
            }

            /// <summary>
            /// Returns to waiting without calling finish, so no isOver event is raised and the
            /// vacuum sound is not stopped here.
            /// </summary>
            public void reset()
            {
                state = State.waiting;
                timer.reset();
            }

            public void beginSpawn(int activator, Match match)
            {
                if (activator == 0)
                {
                    targetKube = 1;
                }
                else
                {
                    targetKube = 0;
                }

                // Starts the sprite at the target kube's X with scale trueScale; Y is replaced on
                // the next line.
                base.initialize(GlobalMethods.getV2(match.kube[targetKube].position.X, 0f), Color.White, 0f, 255f, trueScale, SpriteEffects.None);

                // Random Y just beyond the top or bottom edge; whether it is negative decides the
                // entry edge below.
                position = GlobalMethods.getV2(position.X, GlobalMethods.randomChoice(-(int)scaledHeight, (int)(ScreenDimensions.height + scaledHeight), 50));

                // Nudges X 20 pixels toward the horizontal center: a kube at X 40 gives 60, and
                // one at X 760 on an 800-wide screen gives 740.
                if (position.X < ScreenDimensions.width / 2)
                    position = GlobalMethods.getV2(position.X + 20, position.Y);
                else
                    position = GlobalMethods.getV2(position.X - 20, position.Y);

                state = State.spawning;
                // Top edge keeps the texture unflipped; bottom edge flips it vertically.
                if (position.Y < 0)
                {
                    direction = GlobalMethods.getV2(0, -1);
                    positionState = PositionState.above;
                    effects = SpriteEffects.None;
                }
                else
                {
                    direction = GlobalMethods.getV2(0, 1);
                    positionState = PositionState.below;
                    effects = SpriteEffects.FlipVertically;
                }

                // The host encodes the activator side and entry edge into one of four message
                // types so each client can rebuild the same laser.
                if (GameStateManager.state == GameStateManager.GameState.online && OnlineMatch.isHost)
                {
                    if (activator == 0)
                    {
                        if (positionState == PositionState.above)
                            OnlineMatch.addNewMessage(OnlineMatch.MessageType.machineActivatedByTopLeft);
                        else if (positionState == PositionState.below)
                            OnlineMatch.addNewMessage(OnlineMatch.MessageType.machineActivatedByBottomLeft);
                    }
                    else
                    {
                        if (positionState == PositionState.above)
                            OnlineMatch.addNewMessage(OnlineMatch.MessageType.machineActivatedByTopRight);
                        else if (positionState == PositionState.below)
                            OnlineMatch.addNewMessage(OnlineMatch.MessageType.machineActivatedByBottomRight);
                    }
                }
            }

            public void beginSpawnClientTop(int activator, Match match)
            {
                if (activator == 0)
                {
                    targetKube = 1;
                }
                else
                {
                    targetKube = 0;
                }

                base.initialize(GlobalMethods.getV2(match.kube[targetKube].position.X, 0f), Color.White, 0f, 255f, trueScale, SpriteEffects.None);

                // Start just above the top edge, negative for any sprite at least a pixel tall, so
                // the check below picks above.
                position = GlobalMethods.getV2(position.X, 0 - (int)scaledHeight);

                if (position.X < ScreenDimensions.width / 2)
                    position = GlobalMethods.getV2(position.X + 20, position.Y);
                else
                    position = GlobalMethods.getV2(position.X - 20, position.Y);

                state = State.spawning;
                if (position.Y < 0)
                {
                    direction = GlobalMethods.getV2(0, -1);
                    positionState = PositionState.above;
                    effects = SpriteEffects.None;
                }
                else
                {
                    direction = GlobalMethods.getV2(0, 1);
                    positionState = PositionState.below;
                    effects = SpriteEffects.FlipVertically;
                }
            }

            public void beginSpawnClientBottom(int activator, Match match)
            {
                if (activator == 0)
                {
                    targetKube = 1;
                }
                else
                {
                    targetKube = 0;
                }

                base.initialize(GlobalMethods.getV2(match.kube[targetKube].position.X, 0f), Color.White, 0f, 255f, trueScale, SpriteEffects.None);

                // Start just below the bottom edge, so the check below picks below.
                position = GlobalMethods.getV2(position.X, (int)(ScreenDimensions.height + scaledHeight));

                if (position.X < ScreenDimensions.width / 2)
                    position = GlobalMethods.getV2(position.X + 20, position.Y);
                else
                    position = GlobalMethods.getV2(position.X - 20, position.Y);

                state = State.spawning;
                if (position.Y < 0)
                {
                    direction = GlobalMethods.getV2(0, -1);
                    positionState = PositionState.above;
                    effects = SpriteEffects.None;
                }
                else
                {
                    direction = GlobalMethods.getV2(0, 1);
                    positionState = PositionState.below;
                    effects = SpriteEffects.FlipVertically;
                }
            }

            /// <summary>
            /// Calls MachineSpecial.finish before marking waiting, so listeners run while the state
            /// is still exiting.
            /// </summary>
            private void finish(Match match)
            {
                match.machineSpecial.finish();

		state = State.waiting;
            }

            public void update(Game1 game1, Match match)
            {
                switch (state)
                {
                    case State.spawning:
                        updateSpawning(match);
                        break;
                    case State.active:
                        // Each active frame spawns particles across the laser's width, inset 8
                        // pixels per side, spanning the match's top to bottom bounds and flowing
                        // along direction.
                        match.machineSpecial.spawnParticles(DrawLeft() + 8, DrawRight() - 8, match.topBounds(), match.bottomBounds(), direction, match);
                        updateActive(match);
                        break;
                    case State.exiting:
                        updateExiting(match);
                        break;
                    case State.waiting:
                        break;
                }
            }

            private void updateSpawning(Match match)
            {
                switch (positionState)
                {
                    case PositionState.below:
                        // Rises while its top edge is below 89% of the screen height; on the frame
                        // it crosses, it snaps to that line, turns active and starts the vacuum
                        // sound. At height 480 the line is at 427.2.
                        if (DrawTop() > ScreenDimensions.height * 0.89f)
                        {
                            position -= GlobalMethods.getV2(0f, speed * Time.seconds);

                            if (DrawTop() <= ScreenDimensions.height * 0.89f)
                            {
                                position = GlobalMethods.getV2(position.X, ScreenDimensions.height * 0.89f + scaledDrawCenter.Y);
                                state = State.active;
                                Music.vacuum.play();
                            }
                        }
                        break;
                    case PositionState.above:
                        // Mirror case: descends until its bottom edge reaches 11% of the height,
                        // 52.8 at height 480, then snaps and turns active.
                        if (DrawBottom() < ScreenDimensions.height * .11f)
                        {
                            position += GlobalMethods.getV2(0f, speed * Time.seconds);

                            if (DrawBottom() >= ScreenDimensions.height * .11f)
                            {
                                position = GlobalMethods.getV2(position.X, (ScreenDimensions.height * 0.11f) - (2f * scaledCenter.Y) + scaledDrawCenter.Y);
                                state = State.active;
                                Music.vacuum.play();
                            }
                        }
                        break;
                }
            }

            private void updateActive(Match match)
            {
                // Once the timer reports over, the laser starts leaving; until then the paddle is
                // pulled every frame.
                if (timer.isOver())
                {
                    state = State.exiting;
                }
                else
                {
                   pullPaddle(match);
                }
            }

            private void updateExiting(Match match)
            {
                // Retreats the way it came at the same speed and finishes on the frame it is fully
                // off screen: bottom at or above 0 for the top edge, top at or past the screen
                // height for the bottom.
                switch (positionState)
                {
                    case PositionState.above:
                        if (DrawBottom() > 0)
                        {
                            position -= GlobalMethods.getV2(0f, speed * Time.seconds);

                            if (DrawBottom() <= 0)
                            {
                                finish(match);
                            }
                        }
                        break;
                    case PositionState.below:
                        if (DrawTop() < ScreenDimensions.height)
                        {
                            position += GlobalMethods.getV2(0f, speed * Time.seconds);

                            if (DrawTop() >= ScreenDimensions.height)
                            {
                                finish(match);
                            }
                        }
                        break;
                }
            }

            private void pullPaddle(Match match)
            {
                // Online, only the host moves the paddle; local games always pull.
                if (GameStateManager.state == GameStateManager.GameState.online && !OnlineMatch.isHost) return;

                switch (positionState)
                {
                    case PositionState.above:
                        // Pulls only while the paddle's top is below the laser's bottom, so the
                        // paddle stops once it reaches the laser.
                        if (match.paddle[targetKube].DrawTop() > DrawBottom())
                        {
                            match.paddle[targetKube].position += GlobalMethods.getV2(0, -pullPower * Time.seconds);
                            // A step that would overlap ball[0] is undone, so the pull never drags
                            // the paddle into that ball.
                            if (match.paddle[targetKube].bBox.Intersects(match.ball[0].sphere))
                            {
                                match.paddle[targetKube].position -= GlobalMethods.getV2(0, -pullPower * Time.seconds);
                            }
                        }
                        break;
                    case PositionState.below:
                        // Mirror case for the bottom edge: pulls downward while the paddle's
                        // bottom is above the laser's top.
                        if (match.paddle[targetKube].DrawBottom() < DrawTop())
                        {
                            match.paddle[targetKube].position += GlobalMethods.getV2(0, pullPower * Time.seconds);
                            if (match.paddle[targetKube].bBox.Intersects(match.ball[0].sphere))
                            {
                                match.paddle[targetKube].position -= GlobalMethods.getV2(0, pullPower * Time.seconds);
                            }
                        }
                        break;
                }
            }

			public override void drawFromCenter(SpriteBatch spriteBatch, Texture2D texture)
			{
				// Nothing is drawn while waiting, which hides the sprite before a spawn and after
				// finish.
				if (state == State.waiting) return;

				base.drawFromCenter(spriteBatch, texture);
			}
        }
    }
}
