/*
 * Holds two global vibration levels that load sets to 1.0 and 0.5. Until load runs, both read 0,
 * because static float fields default to zero.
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
    public static class Vibration
    {        
        public static float strength;
        public static float mediumPower;

        public static void load()
        {            
            strength = 1.0f;
            mediumPower = 0.5f;
        }        
    }
}
