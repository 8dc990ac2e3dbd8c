/*
 * Static helpers for a 2D game: case-insensitive string comparison, stepping a float toward a
 * target, converting between angles and direction vectors, joining strings, moving flat bounding
 * boxes and drawing a black outline behind text. Several helpers write into Global's scratch
 * fields and return them; vectors are structs, so the caller gets a copy, but the scratch value is
 * overwritten by the next such call. The random helpers need Global.INIT first. Angles share one
 * convention: 0 points up the screen, (0,-1), and grows clockwise toward +X.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace DreamLibrary2
{
    public static class GlobalMethods
    {
        /// <summary>
        /// Lowercases each character before comparing, so "Abc" and "aBC" match; unequal lengths
        /// return false at once, and a null argument throws on the Length access.
        /// </summary>
        public static bool stringsMatch(String sOne, String sTwo)
        {
            if (sOne.Length != sTwo.Length) return false;
            for (int a = 0; a < sOne.Length; a++)
            {
                if (Char.ToLower(sOne[a]) != Char.ToLower(sTwo[a])) return false;
            }
            return true;
        }

        /// <summary>
        /// Ray.Intersects gives the distance to the sphere or null on a miss; a hit only counts
        /// when that distance is no larger than the length of ray.Direction. On a hit distanceFrom
        /// becomes the difference of the sphere centre's and ray origin's distances from the world
        /// origin, e.g. centre (3,4,0) and origin (0,0,0) give 5; on a miss it is left unchanged.
        /// </summary>
        public static bool isIntersecting(ref float distanceFrom, Ray ray, BoundingSphere sphere)
        {
            Global.floatq = ray.Intersects(sphere);

            if (Global.floatq != null)
            {
                if (Global.floatq <= ray.Direction.Length())
                {
                    distanceFrom = (sphere.Center.Length()) - (ray.Position.Length());
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Steps and clamps, returning true once target is reached: current 9, target 10, increment
        /// 2 gives 11, clamped to 10, true; the overshoot is dropped.
        /// </summary>
        public static bool increaseTo(ref float current, float target, float increment)
        {
            current += increment;
            if (current >= target)
            {
                current = target;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Mirror of increaseTo: current 1, target 0, increment 0.3 returns false three times, then
        /// clamps to 0 and returns true on the fourth call.
        /// </summary>
        public static bool decreaseTo(ref float current, float target, float increment)
        {
            current -= increment;
            if (current <= target)
            {
                current = target;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Copies X and Y into the shared Global.vector3 with Z set to 0 and returns it.
        /// </summary>
        public static Vector3 v2tov3(this Vector2 v2)
        {
            Global.vector3.X = v2.X;
            Global.vector3.Y = v2.Y;
            Global.vector3.Z = 0;
            return Global.vector3;
        }

        public static Vector3 v2tov3(float x, float y, float z)
        {
            Global.vector3.X = x;
            Global.vector3.Y = y;
            Global.vector3.Z = z;
            return Global.vector3;
        }

        /// <summary>
        /// Only the sign of ymodifier counts, and zero throws. A negative modifier matches
        /// findAngle, so (0,-1) gives 0 and (1,0) gives pi/2; a positive one leaves Y unflipped, so
        /// (0,1) gives 0.
        /// </summary>
        public static float v2tofloat(Vector2 v2, int ymodifier)
        {
            if (ymodifier > 0) { ymodifier = 1; }
            else if (ymodifier < 0) { ymodifier = -1; }
            else { throw new InvalidOperationException("ymodifier error in v2tofloat"); }

            return (float)Math.Atan2(v2.X, ymodifier * v2.Y);
        }

        /// <summary>
        /// A positive angle turns the vector clockwise on a Y-down screen: (0,-1) rotated by pi/2
        /// becomes (1,0).
        /// </summary>
        public static Vector2 rotateVector(Vector2 v2, float radians)
        {
            return Vector2.Transform(v2, Matrix.CreateRotationZ(radians));
        }

        /// <summary>
        /// Rotates the up vector (0,-1): pi/2 yields (1,0), and findAngle on that direction returns
        /// pi/2 again; Global.vector2 is left holding (0,-1).
        /// </summary>
        public static Vector2 setVectorRotation(float radians)
        {
            Global.vector2.X = 0;
            Global.vector2.Y = -1;
            return Vector2.Transform(Global.vector2, Matrix.CreateRotationZ(radians));
        }

        /// <summary>
        /// Concatenates from element 0 onward; an empty array throws on the first index, and null
        /// elements add nothing because string concatenation treats null as empty.
        /// </summary>
        public static string joinStrings(String[] _strings)
        {
            String temp = _strings[0];
            for (int a = 1; a < _strings.Length; a++)
            {
                temp += _strings[a];
            }
            return temp;
        }

        public static string joinStrings(String a, String b, String c, String d, String e, String f,
                                            String g, String h, String i, String j, String k, String l)
        {
            String[] strings = new String[12];
            strings[0] = a;
            strings[1] = b;
            strings[2] = c;
            strings[3] = d;
            strings[4] = e;
            strings[5] = f;
            strings[6] = g;
            strings[7] = h;
            strings[8] = i;
            strings[9] = j;
            strings[10] = k;
            strings[11] = l;
            return (strings[0] + strings[1] + strings[2] + strings[3] + strings[4] + strings[5] +
                    strings[6] + strings[7] + strings[8] + strings[9] + strings[10] + strings[11]);
        }

        /// <summary>
        /// Each character becomes a one-character string, so the result is always exactly twelve
        /// characters long.
        /// </summary>
        public static String joinStrings(char a, char b, char c, char d, char e, char f,
                                            char g, char h, char i, char j, char k, char l)
        {
            String[] strings = new String[12];
            strings[0] = a.ToString();
            strings[1] = b.ToString();
            strings[2] = c.ToString();
            strings[3] = d.ToString();
            strings[4] = e.ToString();
            strings[5] = f.ToString();
            strings[6] = g.ToString();
            strings[7] = h.ToString();
            strings[8] = i.ToString();
            strings[9] = j.ToString();
            strings[10] = k.ToString();
            strings[11] = l.ToString();
            return (strings[0] + strings[1] + strings[2] + strings[3] + strings[4] + strings[5] +
                    strings[6] + strings[7] + strings[8] + strings[9] + strings[10] + strings[11]);
        }

        public static BoundingBox createBox(float left, float top, float right, float bottom)
        {
            return new BoundingBox(new Vector3(left, top, 0), new Vector3(right, bottom, 0));
        }

        /// <summary>
        /// Unlike createBox, the order here is left, right, top, bottom; every corner is
        /// overwritten and Z is forced to 0.
        /// </summary>
        public static void moveBox(float left, float right, float top, float bottom, ref BoundingBox box)
        {
            box.Min.X = left;
            box.Min.Y = top;
            box.Min.Z = 0;
            box.Max.X = right;
            box.Max.Y = bottom; 
            box.Max.Z = 0;    
        }

        /// <summary>
        /// Shifts both corners equally, so width and height are kept and Z is untouched.
        /// </summary>
        public static void moveBox(Vector2 displacement, ref BoundingBox box)
        {
            box.Min.X += displacement.X;
            box.Min.Y += displacement.Y;
            box.Max.X += displacement.X;
            box.Max.Y += displacement.Y;
        }

        /// <summary>
        /// Recentres while keeping the size: box (0,0)-(10,4) moved to middle (20,20) becomes
        /// (15,18)-(25,22).
        /// </summary>
        public static void moveBox(float midX, float midY, ref BoundingBox box)
        {
            float halfWidth = (box.Max.X - box.Min.X) / 2;
            float halfHeight = (box.Max.Y - box.Min.Y) / 2;
            box.Min.X = midX - halfWidth;
            box.Min.Y = midY - halfHeight;
            box.Max.X = midX + halfWidth;
            box.Max.Y = midY + halfHeight;
        }

        /// <summary>
        /// Rebuilds X and Y from the given size around newPosition, discarding the old extent; Z is
        /// untouched.
        /// </summary>
        public static void moveBox(Vector2 newPosition, float width, float height, ref BoundingBox box)
        {
            box.Min.X = newPosition.X - width / 2;
            box.Min.Y = newPosition.Y - height / 2;
            box.Max.X = newPosition.X + width / 2;
            box.Max.Y = newPosition.Y + height / 2;
        }

        /// <summary>
        /// Draws the text eight times in black on a diamond ring up to two pixels from position, so
        /// text drawn on top afterwards appears outlined; the pixel offsets are applied to position
        /// and do not grow with scale.
        /// </summary>
        public static void drawTextBackgrounds(SpriteBatch spriteBatch, SpriteFont font, Vector2 position, String text, float rotation, float scale, Vector2 origin, SpriteEffects effects)
        {
            spriteBatch.DrawString(font, text, moveV2(-2, 0, position), Color.Black, rotation, origin, scale, effects, 0.0f);
            spriteBatch.DrawString(font, text, moveV2(-1, -1, position), Color.Black, rotation, origin, scale, effects, 0.0f);
            spriteBatch.DrawString(font, text, moveV2(0, -2, position), Color.Black, rotation, origin, scale, effects, 0.0f);
            spriteBatch.DrawString(font, text, moveV2(1, -1, position), Color.Black, rotation, origin, scale, effects, 0.0f);
            spriteBatch.DrawString(font, text, moveV2(2, 0, position), Color.Black, rotation, origin, scale, effects, 0.0f);
            spriteBatch.DrawString(font, text, moveV2(1, 1, position), Color.Black, rotation, origin, scale, effects, 0.0f);
            spriteBatch.DrawString(font, text, moveV2(0, 2, position), Color.Black, rotation, origin, scale, effects, 0.0f);
            spriteBatch.DrawString(font, text, moveV2(-1, 1, position), Color.Black, rotation, origin, scale, effects, 0.0f);
        }

        /// <summary>
        /// Same ring, with alpha on a 0 to 255 scale turned into a multiplier for Color.Black:
        /// alpha 50 gives about 0.2.
        /// </summary>
        public static void drawTextBackgrounds(SpriteBatch spriteBatch, SpriteFont font, Vector2 position, float alpha, String text, float rotation, float scale, Vector2 origin, SpriteEffects effects)
        {
            spriteBatch.DrawString(font, text, moveV2(-2, 0, position), Color.Black * (alpha / 255), rotation, origin, scale, effects, 0.0f);
            spriteBatch.DrawString(font, text, moveV2(-1, -1, position), Color.Black * (alpha / 255), rotation, origin, scale, effects, 0.0f);
            spriteBatch.DrawString(font, text, moveV2(0, -2, position), Color.Black * (alpha / 255), rotation, origin, scale, effects, 0.0f);
            spriteBatch.DrawString(font, text, moveV2(1, -1, position), Color.Black * (alpha / 255), rotation, origin, scale, effects, 0.0f);
            spriteBatch.DrawString(font, text, moveV2(2, 0, position), Color.Black * (alpha / 255), rotation, origin, scale, effects, 0.0f);
            spriteBatch.DrawString(font, text, moveV2(1, 1, position), Color.Black * (alpha / 255), rotation, origin, scale, effects, 0.0f);
            spriteBatch.DrawString(font, text, moveV2(0, 2, position), Color.Black * (alpha / 255), rotation, origin, scale, effects, 0.0f);
            spriteBatch.DrawString(font, text, moveV2(-1, 1, position), Color.Black * (alpha / 255), rotation, origin, scale, effects, 0.0f);
        }

        private static Vector2 moveV2(float xOffset, float yOffset, Vector2 position)
        {
            position.X += xOffset;
            position.Y += yOffset;
            return position;
        }

        /// <summary>
        /// The caller gets a copy, but Global.vector2 keeps the new value.
        /// </summary>
        public static Vector2 getV2(float x, float y)
        {
            Global.vector2.X = x;
            Global.vector2.Y = y;
            return Global.vector2;
        }

        /// <summary>
        /// Random.Next(0, 100) yields 0 to 99, so chance is the percentage for a: chance 30 picks a
        /// for 30 of the 100 values, 0 or less always gives b, 100 or more always gives a.
        /// </summary>
        public static int randomChoice(int a, int b, int chance)
        {
            if (Global.random.Next(0, 100) < chance)
            {
                return a;
            }
            else
            {
                return b;
            }
        }

        /// <summary>
        /// Angle from position to target with 0 pointing up the screen: a target directly right
        /// gives pi/2, directly below gives pi.
        /// </summary>
        public static float findAngle(Vector2 position, Vector2 target)
        {
            return (float)Math.Atan2((target-position).X, -(target-position).Y);
        }

        public static Vector2 rotationVector(Vector2 vector, float radians)
        {
            return Vector2.Transform(vector, Matrix.CreateRotationZ(radians));
        }

        /// <summary>
        /// Picks one of (max - min) / increment evenly spaced steps from min; Random.Next excludes
        /// its upper bound, so min 0, max 1, increment 0.25 gives 0, 0.25, 0.5 or 0.75, never max.
        /// A zero increment returns min, and a negative step count, as when max is below min with a
        /// positive increment, makes Random.Next throw.
        /// </summary>
        public static float randomFloat(float min, float max, float increment, int x)
        {
            if (increment == 0)
            {
                x = 0;
                return min + increment;
            }
            else
            {
                x = (int)((max - min) / increment);
                return min + (increment * Global.random.Next(0, x));
            }
        }
    }
}
