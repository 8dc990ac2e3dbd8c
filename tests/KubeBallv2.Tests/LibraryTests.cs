/*
 * Builds a sprite, a content manager and an atlas against a running game's graphics device and
 * services, then checks the pixels drawn, what disposal releases and the fields parsed. The first
 * two tests each start a GameDriver for its device; the third needs no game and only writes, reads
 * and deletes a temporary atlas file beside the test binaries.
 */
using System;
using System.IO;
using System.Linq;
using DreamLibrary2;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace KubeBallv2.Tests
{
    /// <summary>
    /// The helper library's sprites, content and strings, and the atlas reader, on the game's own
    /// graphics device.
    /// </summary>
    public class LibraryTests
    {
        [Fact]
        public void aScaledSpriteIsDrawnAroundItsPosition()
        {
            using (GameDriver driver = new GameDriver())
            {
                GraphicsDevice device = driver.game.GraphicsDevice;
                Texture2D white = new Texture2D(device, 4, 4);
                // Sixteen pixels fill the 4 by 4 texture, so every texel is white.
                white.SetData(Enumerable.Repeat(Color.White, 16).ToArray());
                Sprite sprite = new Sprite();
                sprite.animator = new Animator();
                sprite.animator.addCell(4, 4);
                sprite.animator.enterAnimation(0);
                // 16,16 is the point the drawn square is centred on, as the pixel checks below
                // bear out.
                sprite.initialize(new Vector2(16, 16), Color.White, 0, 255, 2, SpriteEffects.None);

                // A 32 by 32 target makes pixel (x, y) sit at index y * 32 + x of the array read
                // back.
                RenderTarget2D target = new RenderTarget2D(device, 32, 32);
                device.SetRenderTarget(target);
                device.Clear(Color.Black);
                SpriteBatch spriteBatch = new SpriteBatch(device);
                spriteBatch.Begin();
                sprite.draw(spriteBatch, white);
                spriteBatch.End();
                device.SetRenderTarget(null);
                Color[] pixels = new Color[32 * 32];
                target.GetData(pixels);

                // 4 pixels at scale 2 cover 12 to 19 on each axis.
                Assert.Equal(Color.White, pixels[18 * 32 + 18]);
                Assert.Equal(Color.White, pixels[12 * 32 + 12]);
                // 10,10 is two pixels outside the square, so the black clear must still show
                // there.
                Assert.Equal(Color.Black, pixels[10 * 32 + 10]);
            }
        }

        [Fact]
        public void disposingContentReleasesWhatItLoaded()
        {
            using (GameDriver driver = new GameDriver())
            {
                // Built on the game's own services, so it loads through the same graphics device.
                DreamLibrary2.Content content = new DreamLibrary2.Content(driver.game.Services);
                Texture2D texture = content.Load<Texture2D>("whiteBox");
                content.Dispose();
                // Disposing the manager must dispose each asset it handed out, not just drop its
                // references.
                Assert.True(texture.IsDisposed);
            }
        }

        [Fact]
        public void twelveCharactersJoinIntoOneStringAndAtlasNamesArePlain()
        {
            Assert.Equal("KUBEBALLGAME", GlobalMethods.joinStrings('K', 'U', 'B', 'E', 'B', 'A', 'L', 'L', 'G', 'A', 'M', 'E'));

            // A fresh name each run keeps a file left by an earlier run from being read instead.
            string name = "atlas-" + Guid.NewGuid().ToString("N") + ".xml";
            string path = Path.Combine(AppContext.BaseDirectory, "Content", name);
            File.WriteAllText(path, "<TextureAtlas><SubTexture name=\"ice0\" x=\"0\" y=\"0\" width=\"2\" height=\"3\"/></TextureAtlas>");
            try
            {
                XmlFlashReader.getFrames("Content/" + name);
            }
            finally
            {
                // Removed in finally, even when reading throws.
                File.Delete(path);
            }
            // Checked after the file is gone, so getFrames must have kept what it read in the
            // static textureAtlas.
            Assert.Equal("ice0", XmlFlashReader.textureAtlas.subText[0].name);
            Assert.Equal(3, XmlFlashReader.textureAtlas.subText[0].height);
        }
    }
}
