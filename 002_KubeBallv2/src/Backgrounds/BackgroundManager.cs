/*
 * Picks and draws the full-screen background for a match. load maps the level's kube type to a
 * content texture and centres it on the screen, and draw renders it each frame. load must run
 * before draw, because draw uses the texture, position and origin that load sets.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using DreamLibrary2;

namespace KubeBallv2.Backgrounds
{
    public class BackgroundManager
    {
        public Texture2D texture;
        public Vector2 position;
        /// <summary>
        /// Drawing origin in texture pixels. It uses integer halves, so a texture 1281 pixels wide
        /// gives 640.
        /// </summary>
        public Vector2 center;
        public float scale;

        public void load(ContentManager content, Kube.KubeType level)
        {
            // A kube type with no case here leaves texture as it was. The size read below then
            // comes from the previous background, or throws if no texture was ever loaded.
            switch (level)
            {
                case Kube.KubeType.kinetic:
                    texture = content.Load<Texture2D>("Backgrounds\\kineticBackgroundGradient");
                    break;
                case Kube.KubeType.fire:
                    texture = content.Load<Texture2D>("Backgrounds\\fireBackgroundGradient");
                    break;
                case Kube.KubeType.ice:
                    texture = content.Load<Texture2D>("Backgrounds\\iceBlockBackground");
                    break;
                case Kube.KubeType.gum:
                    texture = content.Load<Texture2D>("Backgrounds\\gumBackgroundGradient");
                    break;
                case Kube.KubeType.lightning:
                    texture = content.Load<Texture2D>("Backgrounds\\lightningBackgroundGradientYellow");
                    break;
                case Kube.KubeType.magic:
                    texture = content.Load<Texture2D>("Backgrounds\\magicBackgroundGradient");
                    break;
                case Kube.KubeType.ninja:
                    texture = content.Load<Texture2D>("Backgrounds\\ninjaBackgroundGradient");
                    break;
                case Kube.KubeType.cowboy:
                    texture = content.Load<Texture2D>("Backgrounds\\cowboyBackgroundGradient");
                    break;
                case Kube.KubeType.atom:
                    texture = content.Load<Texture2D>("Backgrounds\\atomBackgroundGradient");
                    break;
                case Kube.KubeType.shadow:
                    texture = content.Load<Texture2D>("Backgrounds\\shadowBackgroundGradient");
                    break;
                case Kube.KubeType.machine:
                    texture = content.Load<Texture2D>("Backgrounds\\machineBackground");
                    break;
                case Kube.KubeType.ancient:
                    texture = content.Load<Texture2D>("Backgrounds\\ancientBackground");
                    break;
            }


            position = ScreenDimensions.center;
            center = new Vector2(texture.Width / 2, texture.Height / 2);
            // A scale of 1 draws the image at its own pixel size, so an image larger than the
            // screen spills past the edges.
            scale = 1;
        }

        public void draw(SpriteBatch spriteBatch)
        {
            // Placing the texture's centre at the screen centre puts the middle of the image in
            // the middle of the screen, whatever the image's size.
            spriteBatch.Draw(texture, position, null, Color.White, 0, center, scale, SpriteEffects.None, 0);
        }
    }
}
