/*
 * Stores the screen size set by INIT, with a full-screen rectangle and a centre from integer
 * division, so a width of 1281 gives centre X 640.
 */
using Microsoft.Xna.Framework;

namespace DreamLibrary2
{
    public static class ScreenDimensions
    {
        public static Vector2 center;
        public static Rectangle fullRect;
        public static int width, height;
        public static void INIT(int _width, int _height)
        {
            width = _width;
            height = _height;
            fullRect = new Rectangle(0, 0, width, height);
            center = new Vector2(_width / 2, _height / 2);
        }
    }
}
