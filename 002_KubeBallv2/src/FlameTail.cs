/*
 * Plays a looping flame animation whose frames come from an XML atlas, and keeps it on the ball
 * each frame while turning it gradually toward the ball's heading. Ball updates the particle
 * system and calls update, and draw places the particles under the flame.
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

namespace KubeBallv2
{
    public class FlameTail : Sprite
    {
        /// <summary>
        /// Static switches that tint the flame black or ninja blue; black is checked first.
        /// </summary>
        public static bool cheatCode = false;
        public static bool cheatCodeGreen = false;

        int animationEnum;
        int maxAnimationEnum;

        public Texture2D texture;
        public TimedParticles particles;

        public void load(ContentManager content)
        {
            animationEnum = 0;

            texture = content.Load<Texture2D>(@"PowerUps\fireEffect4");

            animator = new Animator();

            // getFrames fills the static XmlFlashReader.textureAtlas, which is read straight away.
            // Each frame lasts 1/24 s, with its origin at the horizontal centre and 70% of the way
            // down.
            XmlFlashReader.getFrames("Content\\PowerUps\\files\\fireEffect4.xml");

            for (int i = 0; i < XmlFlashReader.textureAtlas.subText.Count; i++)
            {
                animator.addCell(TimeSpan.FromSeconds(0.0416666666666666666),
                                 XmlFlashReader.textureAtlas.subText[i].x,
                                 XmlFlashReader.textureAtlas.subText[i].y,
                                 XmlFlashReader.textureAtlas.subText[i].width,
                                 XmlFlashReader.textureAtlas.subText[i].height,
                                 XmlFlashReader.textureAtlas.subText[i].width / 2,
                                 XmlFlashReader.textureAtlas.subText[i].height * 0.7f);
            }

            // Index of the last frame, used to wrap the loop back to frame 0.
            maxAnimationEnum = XmlFlashReader.textureAtlas.subText.Count - 1;

            // Starts at scale 0.5; update replaces this with the ball's scale.
            base.initialize(Vector2.Zero, Color.White, 0, 255, 0.5f, SpriteEffects.None);

            particles = new TimedParticles();
            particles.initialize(40, TimeSpan.FromSeconds(0.03f), MathHelper.ToRadians(25f), ScreenDimensions.width / 5f, ScreenDimensions.width / 35f, 0f, ParticleInfo.minScale, ParticleInfo.maxScale,
                                       Color.Yellow, Color.Orange, 0.7f, 1f, 400f, 450f);
        }
        public void unload()
        {
            texture.Dispose();
            texture = null;
        }

        public void update(Ball ball)
        {
            // Moves to the next frame each time the current cell expires, wrapping after the last
            // one.
            if (animator.update() == true)
            {
                if (animationEnum < maxAnimationEnum)
                {
                    animationEnum++;
                }
                else
                    animationEnum = 0;

                animator.enterAnimation(animationEnum);
            }

            float rotate = 0;
            // Eases a quarter of the way toward the angle from the tail's previous position to the
            // ball each frame, the short way round, so the flame bends smoothly on bounces.
            rotate = rotation + MathHelper.WrapAngle(GlobalMethods.findAngle(ball.position, position) - rotation) * 0.25f;
            // Copies the ball's position, alpha and scale on every call by reinitializing the
            // sprite.
            base.initialize(ball.position, Color.White, rotate, ball.alpha, ball.scale, SpriteEffects.None);
        }
        /// <summary>
        /// Follows the online copy's position but keeps the current rotation and frame.
        /// </summary>
        public void update(Ball ball, Ball.FakeBall fakeBall)
        {
            base.initialize(fakeBall.position, Color.White, rotation, ball.alpha, ball.scale, SpriteEffects.None);
        }

        public void draw(SpriteBatch spriteBatch)
        {
            // Particles are drawn before the flame so the flame sits on top.
            drawParticles(spriteBatch);

            if (cheatCode == true)
                drawFromCenter(spriteBatch, texture, Color.Black);
            else
                if (cheatCodeGreen == true)
                    drawFromCenter(spriteBatch, texture, Colors.ninjaBlue());
                else
                    drawFromCenter(spriteBatch, texture);
        }
        private void drawParticles(SpriteBatch spriteBatch)
        {
            particles.draw(spriteBatch);
        }
    }
}
