/*
 * Runs a one-shot fade-to-black transition through shared static state. update raises alpha from 0
 * to 255, holds full black for exactly one update call, then fades back to 0 and reports done.
 * Callers poll allowLoading to load during that single black call. They poll allowGameDrawing to
 * keep drawing the scene under the fade while it is only partly opaque.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using DreamLibrary2;

namespace KubeBallv2
{
    public static class BlackScreen
    {
        #region Variable declaration

        static float alpha;
        enum Phase
        {
            fadeIn,
            black,
            fadeOut,
            clear
        }
        /// <summary>
        /// Advanced with phase++, so the enum members must stay in fadeIn, black, fadeOut, clear
        /// order.
        /// </summary>
        static Phase phase;

        #endregion

        #region Custom methods

        public static void initialize()
        {
            alpha = 0;
            phase = Phase.fadeIn;
        }

        public static void begin()
        {
            // Only the phase is reset. After a finished cycle, fadeOut has already brought alpha
            // back to 0.
            phase = Phase.fadeIn;
        }

        //multiline: returns whether or not done
        public static bool update()
        {
            switch(phase)
            {
                case Phase.fadeIn:
                    // The step is Time.seconds * 255, so a full fade spans one unit of accumulated
                    // Time.seconds.
                    if (GlobalMethods.increaseTo(ref alpha, 255, Time.seconds * 255)) phase++;
                    break;
                case Phase.black: phase++;
                    break;
                case Phase.fadeOut:
                    if (GlobalMethods.decreaseTo(ref alpha, 0, Time.seconds * 255)) phase++;
                    break;
                case Phase.clear :
                    // Keeps returning true on every call until begin resets the phase.
                    return true;
            }
            return false;
        }

        public static void draw(SpriteBatch spriteBatch)
        {
            // alpha / 255 maps 0..255 onto 0..1; for example, alpha 127.5 draws black at half
            // opacity.
            spriteBatch.Draw(Game1.whitebox, ScreenDimensions.fullRect, Color.Black * (alpha / 255));
        }

        public static bool allowGameDrawing()
        {
            if (phase == Phase.clear || phase == Phase.fadeOut || phase == Phase.fadeIn) return true;
            return false;
        }

        public static bool allowLoading()
        {
            if (phase == Phase.black) return true;
            return false;
        }

        #endregion

    
    }
}
