/*
 * One start-up call that records the screen size and creates the shared random generator; it must
 * run before randomChoice, randomFloat or ScreenDimensions are used.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace DreamLibrary2
{
    public static class Setups
    {
        public static void init(int _width, int _height)
        {
            ScreenDimensions.INIT(_width, _height);
            Global.INIT();
        }
    }
}
