using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DreamLibrary2;

namespace KubeBallv2.Specials
{
    /// <summary>
    /// Magic power-up: armed when caught, then the arming paddle's next hit sends out an illusion
    /// of the ball on a mirrored path. It never scores; isOver is raised once it leaves the field.
    /// </summary>
    public class MagicSpecial
    {
        public enum State { waiting, armed, illusion };

        public State state;
        public int activator;
        public Illusion illusion;

        public event EventHandler isOver;

        public MagicSpecial()
        {
            illusion = new Illusion();
            state = State.waiting;
        }

        public void begin(int side)
        {
            if (GameStateManager.state == GameStateManager.GameState.online && !OnlineMatch.isHost) return;
            if (GameStateManager.state == GameStateManager.GameState.online && OnlineMatch.isHost)
            {
                if (side == 0)
                {
                    OnlineMatch.addNewMessage(OnlineMatch.MessageType.magicActivatedByLeft);
                }
                else
                {
                    OnlineMatch.addNewMessage(OnlineMatch.MessageType.magicActivatedByRight);
                }
            }
            beginClient(side);
        }

        public void beginClient(int side)
        {
            activator = side;
            state = State.armed;
        }

        /// <summary>
        /// Called on every paddle hit; only the arming side's hit makes the illusion.
        /// </summary>
        public void spawn(Ball ball, int side, GameKube kube)
        {
            if (state == State.armed && side == activator)
            {
                illusion.spawn(ball);
                kube.enterAnimation(Kube.KubeAnim.special);
                state = State.illusion;
            }
        }

        public void resetMatch()
        {
            state = State.waiting;
        }

        public void update(Game1 game1, Match match)
        {
            if (state == State.illusion && illusion.update(match))
            {
                state = State.waiting;
                isOver(this, null);
            }
        }

        public void draw(SpriteBatch spriteBatch, Texture2D ballTexture)
        {
            if (state == State.illusion)
                illusion.drawFromCenter(spriteBatch, ballTexture);
        }

        /// <summary>
        /// Looks like the ball and moves like it, but nothing collides with it.
        /// </summary>
        public class Illusion : Sprite
        {
            public Vector2 direction;
            public float speed;

            public Illusion()
            {
                animator = new Animator();
                animator.addCell(TimeSpan.FromSeconds(1f), 0, 0, 178, 180, 178f / 2f, 180f / 2f);
            }

            /// <summary>
            /// Leaves with the real ball's speed and its vertical direction mirrored; a flat shot
            /// is sent off at an angle toward the middle of the field.
            /// </summary>
            public void spawn(Ball ball)
            {
                initialize(ball.position, ball.color, 0, 255, ball.scale, SpriteEffects.None);
                direction = GlobalMethods.getV2(ball.direction.X, -ball.direction.Y);
                if (Math.Abs(direction.Y) < .25f)
                    direction.Y = ball.position.Y < ScreenDimensions.center.Y ? .5f : -.5f;
                direction.Normalize();
                speed = ball.speed;
            }

            /// <summary>
            /// Returns true once the illusion has left the field on the left or right.
            /// </summary>
            public bool update(Match match)
            {
                position += direction * (speed * Time.seconds);
                if (DrawTop() < match.topBounds())
                {
                    position = GlobalMethods.getV2(position.X, match.topBounds() + scaledDrawCenter.Y);
                    direction.Y = -direction.Y;
                }
                else if (DrawBottom() > match.bottomBounds())
                {
                    position = GlobalMethods.getV2(position.X, match.bottomBounds() - scaledHeight + scaledDrawCenter.Y);
                    direction.Y = -direction.Y;
                }
                return DrawRight() < 0 || DrawLeft() > ScreenDimensions.width;
            }
        }
    }
}
