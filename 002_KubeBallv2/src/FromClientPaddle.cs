/*
 * Static storage for one thumbstick vector and one button-pressed flag, shared program-wide.
 */
using Microsoft.Xna.Framework;

namespace KubeBallv2
{
    public static class FromClientPaddle
    {
        public static Vector2 leftThumbStick;
        public static bool pressedA;
    }
}
