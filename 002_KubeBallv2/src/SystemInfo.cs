/*
 * Static program-wide settings: a global scale factor and the current platform.
 */
namespace KubeBallv2
{
    public static class SystemInfo
    {
        public static float globalScale;

        public static State state;

        public enum State { xbox, pc, wp7 }
    }
}
