/*
 * Creates a white text object with empty content at the origin in initialize; Game1 calls update
 * and draw every frame, and both have empty bodies.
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
    static class MemoryDraw
    {
        static SString text;
        public static void initialize()
        {
            text = new SString();
            text.INIT("", Color.White, Vector2.Zero, 0.5f);
        }

        static long x;
        public static void update()
        {
        }

        public static void draw(SpriteBatch spriteBatch)
        {
        }
    }
}
