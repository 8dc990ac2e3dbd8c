/*
 * Supplies a small palette of named, fully opaque RGB colors by writing the channels of one shared
 * static Color and returning it. Color is a struct, so each caller gets its own copy, and later
 * calls do not change colors already handed out. The static field itself holds whichever palette
 * entry was requested last. Other code, such as the ice particle setup, calls these methods for
 * tints and particle colors.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using DreamLibrary2;
using System.Xml.Serialization;

namespace KubeBallv2
{
    public static class Colors
    {
        /// <summary>
        /// Scratch value overwritten by every palette method, so reading it directly gives the most
        /// recently requested color rather than any fixed one.
        /// </summary>
        public static Color color;

        public static Color kineticPink()
        {
            // R, G and B are each written and A is forced to 255 in every method, so no channel
            // from an earlier call carries over.
            color.R = 255;
            color.G = 74;
            color.B = 197;
            color.A = 255;
            return color;
        }
        public static Color darkKineticPink()
        {
            color.R = 244;
            color.G = 0;
            color.B = 165;
            color.A = 255;
            return color;
        }

        public static Color coolBlue()
        {
            color.R = 143;
            color.G = 199;
            color.B = 255;
            color.A = 255;
            return color;
        }
        public static Color lightBlue()
        {
            color.R = 201;
            color.G = 227;
            color.B = 255;
            color.A = 255;
            return color;
        }

        public static Color darkPurple()
        {
            color.R = 130;
            color.G = 43;
            color.B = 172;
            color.A = 255;
            return color;
        }
        public static Color purple()
        {
            color.R = 153;
            color.G = 51;
            color.B = 204;
            color.A = 255;
            return color;
        }

        public static Color pink()
        {
            color.R = 255;
            color.G = 153;
            color.B = 204;
            color.A = 255;
            return color;
        }
        public static Color darkPink()
        {
            color.R = 255;
            color.G = 113;
            color.B = 184;
            color.A = 255;
            return color;
        }

        public static Color ninjaBlue()
        {
            color.R = 0;
            color.G = 153;
            color.B = 255;
            color.A = 255;
            return color;
        }
        public static Color ninjaOrange()
        {
            color.R = 255;
            color.G = 102;
            color.B = 0;
            color.A = 255;
            return color;
        }
        public static Color sand()// RGB:	255, 167, 79
        {
            color.R = 255;
            color.G = 167;
            color.B = 79;
            color.A = 255;
            return color;
        }
        public static Color brown()//RGB:	204, 102, 0
        {
            color.R = 204;
            color.G = 102;
            color.B = 0;
            color.A = 255;
            return color;
        }
    }
}
