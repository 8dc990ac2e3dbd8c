/*
 * Loads the single SpriteFont from the content pipeline into a static field; load must run before
 * anything reads font, which is null until then.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace KubeBallv2
{
    public static class Fonts
    {
        public static SpriteFont font;

        public static void load(ContentManager content)
        {
            font = content.Load<SpriteFont>(@"Fonts//SpriteFont1");
        }
    }
}
