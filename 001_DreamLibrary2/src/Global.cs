/*
 * Holds shared mutable statics: scratch vectors and a nullable float overwritten by helper
 * methods, and a random generator that stays null until INIT runs.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;

namespace DreamLibrary2
{
    public static class Global
    {
        public static float floatx;
        public static float? floatq;
        public static int integer;
        public static Vector2 vector2;
        public static Vector3 vector3;
        public static Random random;

        public static void INIT()
        {
            random = new Random();
        }
    }
}
