/*
 * Reverses one paddle's controls for eight seconds after a spark power ball is caught, with sparks
 * shown around that paddle. begin decides whether this copy may start the special and, online,
 * tells the other side; beginClient then applies it locally. While the special is active,
 * yModifier flips that paddle's movement and update spawns sparks until the timer runs out, then
 * raises isOver and returns to waiting. update must run each frame even when nothing is active, so
 * leftover sparks keep moving and fading.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using DreamLibrary2;

namespace KubeBallv2.Specials
{
    /// <summary>
    /// Spark power-up: reverses the opponent's paddle controls for a fixed time, then raises
    /// isOver once.
    /// </summary>
    public class LightningSpecial
    {
        public enum State { waiting, active };

        public State state;
        public int reversedSide;
        public DreamLibrary2.Timer timer;
        TimedParticles sparkParticles;

        public event EventHandler isOver;

        public LightningSpecial()
        {
            // One timer is created here and reused; beginClient resets it on every start.
            timer = new DreamLibrary2.Timer(TimeSpan.FromSeconds(8));
        }

        public void load(ContentManager content)
        {
            state = State.waiting;
            sparkParticles = new TimedParticles();
            sparkParticles.initialize(20, TimeSpan.FromSeconds(.05f), MathHelper.ToRadians(180), ScreenDimensions.height * .1f, ScreenDimensions.height * .2f, 0, ParticleInfo.minScale, ParticleInfo.maxScale, Color.Silver, Color.Yellow, .3f, .6f, 200, 255);
        }

        public void unload()
        {
        }

        /// <summary>
        /// Host or offline path: the side that caught the power ball reverses the other side.
        /// </summary>
        public void begin(Match match, int side)
        {
            // An online client never starts the special from its own catch. The host, or an
            // offline match, starts it, and the host first sends a message naming the catching
            // side.
            if (GameStateManager.state == GameStateManager.GameState.online && !OnlineMatch.isHost) return;
            if (GameStateManager.state == GameStateManager.GameState.online && OnlineMatch.isHost)
            {
                if (side == 0)
                {
                    OnlineMatch.addNewMessage(OnlineMatch.MessageType.lightningActivatedByLeft);
                }
                else
                {
                    OnlineMatch.addNewMessage(OnlineMatch.MessageType.lightningActivatedByRight);
                }
            }
            beginClient(match, side);
        }

        public void beginClient(Match match, int side)
        {
            // The catcher's opponent is reversed: side 0 catching gives reversedSide 1, and any
            // other side gives 0.
            reversedSide = side == 0 ? 1 : 0;
            state = State.active;
            timer.reset();
            Music.electronicSurge.play();
        }

        public void reset()
        {
            // Returns to waiting without raising isOver.
            state = State.waiting;
        }

        /// <summary>
        /// Multiplies every human paddle move: -1 for the reversed side while the special lasts.
        /// </summary>
        public int yModifier(int side)
        {
            // With reversedSide 1 and the special active, yModifier(1) is -1 and yModifier(0) is
            // 1. While waiting, both give 1, even though reversedSide keeps its old value.
            if (state == State.active && side == reversedSide) return -1;
            return 1;
        }

        public void update(Game1 game1, Match match)
        {
            if (state == State.active)
            {
                Paddle paddle = match.paddle[reversedSide];
                // New sparks appear inside the reversed paddle's drawn bounds and head up, (0,
                // -1), on every update while the special is active.
                sparkParticles.spawn(paddle.DrawLeft(), paddle.DrawRight(), paddle.DrawTop(), paddle.DrawBottom(), GlobalMethods.getV2(0, -1), match);
                if (timer.isOver())
                {
                    state = State.waiting;
                    // State leaves active before the event is raised, so each activation raises
                    // isOver once.
                    isOver(this, null);
                }
            }
            // Runs whatever the state, so sparks already spawned still move and fade after the
            // special ends.
            sparkParticles.updateWithoutGravity(match);
            sparkParticles.fade();
        }

        public void draw(SpriteBatch spriteBatch)
        {
            sparkParticles.draw(spriteBatch);
        }
    }
}
