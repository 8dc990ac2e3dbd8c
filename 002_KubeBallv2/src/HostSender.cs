/*
 * Decides when the host sends: shouldISend returns true on every second call, and forceSend makes
 * the next call return true. set must run first to clear the counter, and aSendWasForced stays
 * true until set runs again.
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
    public static class HostSender
    {
        public static int maxCounter, counter;
        public static bool aSendWasForced;

        public static void set()
        {
            maxCounter = 1;
            aSendWasForced = false;
            counter = 0;
        }
        public static bool shouldISend()
        {
            // Starting from 0, the calls return false, true, false, true and so on.
            if (counter < 1)
            {
                counter++;
            }
            else
            {
                counter = 0;
                return true;
            }
            return false;
        }
        public static void forceSend()
        {
            aSendWasForced = true;
            // Any value of 1 or more takes the else branch, so the next call sends and restarts
            // the cycle at 0.
            counter = 10;
        }
    }
}
