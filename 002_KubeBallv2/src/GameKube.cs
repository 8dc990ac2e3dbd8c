/*
 * Places a kube beside a paddle and keeps it there. Side 0 sits against the paddle's left edge and
 * any other side against its right edge, recomputed on every update. Each frame also runs the
 * animator, which falls back to the normal animation when animator.update returns true, and moves
 * a FakeKube copy a fixed fraction toward the real kube. An ancient kube sets a flag that
 * AncientIsActive hands out once; load and enterRound set it again.
 */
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
    public class GameKube : Kube
    {
       
        /// <summary>
        /// One shared scale applied through initialize to every GameKube created after it is set.
        /// </summary>
        public static float inGameScale=.84f;
        private bool ancientActive = false;

        public int side;
        public KubeType kubeType;
        public FakeKube fakeKube;
        #region animation

        private KubeAnim animEnum;
        #endregion

        public GameKube(int _side, Paddle paddle)
        {
            fakeKube = new FakeKube();
            ancientActive = false;
            side = _side;
            // The position starts at zero here; load then places the kube against the paddle.
            if (side == 0) initialize(Vector2.Zero, Color.White, 0, 255f, inGameScale, SpriteEffects.None);
            else initialize(Vector2.Zero, Color.White, 0, 255f, inGameScale, SpriteEffects.None);
            animEnum = KubeAnim.normal;
        }

        public void load(ContentManager content, int type, Paddle paddle)
        {
            kubeType = (KubeType)type;
            load(content, (KubeType)type);
            {
                // Left side example: with DrawLeft 100, scaledWidth 40 and scaledDrawCenter.X 20,
                // x = 100 - 40 + 20 - 2 = 78. The kube's right edge then sits 2 pixels left of the
                // paddle, and adding the center turns the left-edge value into the draw origin.
                if (side == 0) position = GlobalMethods.getV2(paddle.DrawLeft() - scaledWidth + scaledDrawCenter.X - 2, paddle.position.Y);
                else position = GlobalMethods.getV2(paddle.DrawRight() + scaledDrawCenter.X + 2, paddle.position.Y);
            }

            if (kubeType == KubeType.ancient) ancientActive = true;
            else ancientActive = false;
            // Moves the trailing copy straight to the starting position so it does not slide in
            // from zero.
            fakeKube.set(position);
        }

        public void unload()
        {
            base.unload();
        }

        public void enterRound()
        {
            animEnum = KubeAnim.normal;
            animator.enterAnimation((int)animEnum);
            if (kubeType == KubeType.ancient) ancientActive = true;
            else ancientActive = false;
        }

        public void update(Game1 game1, Paddle paddle)
        {
            // The same placement as in load, repeated every frame so the kube follows the paddle's
            // Y and edges.
            if (side == 0) position = GlobalMethods.getV2(paddle.DrawLeft() - scaledWidth + scaledDrawCenter.X - 2, paddle.position.Y);
            else position = GlobalMethods.getV2(paddle.DrawRight() + scaledDrawCenter.X + 2, paddle.position.Y);

            updateAnimations();
            fakeKube.update(this); 
        }

        #region methods

        public void enterAnimation(KubeAnim _animEnum)
        {
            animEnum = _animEnum;
            animator.enterAnimation((int)animEnum);
        }

        private void updateAnimations()
        {
           
            // When this returns true, the kube goes back to the normal animation, so animations
            // started through enterAnimation end there.
            if (animator.update())
            {
                    
                animEnum = KubeAnim.normal;
                animator.enterAnimation((int)animEnum);
                
            }
        }

        /// <summary>
        /// Returns the flag and clears it, so an ancient kube reports true at most once per load or
        /// enterRound.
        /// </summary>
        public bool AncientIsActive()
        {
            if (ancientActive)
            {
                ancientActive = false;
                return true;
            }
            return false;
        }
        #endregion

        public class FakeKube
        {
            public Vector2 position;
            #region methods

            public void set(Vector2 _position)
            {
                position = _position;
            }

            public void update(Kube kube)
            {
                // Covers 65% of the remaining gap on each update; a gap of 100 shrinks to 35 and
                // then 12.25, so the copy trails slightly behind the kube.
                position = Vector2.Lerp(position, kube.position, 0.65f);
            }

            public void draw(SpriteBatch spriteBatch, Texture2D texture, Rectangle source, Vector2 center, float scale, SpriteEffects effects)
            {
                spriteBatch.Draw(texture, position, source, Color.White, 0, center, scale, effects, 0);
            }
            #endregion
        }
    }
}
