/*
 * Turns one character into a region of a font texture and draws it. changeChar looks the character
 * up in a chain of comparisons that sets the region's X, Y and Width, marks spaces as not drawn,
 * and marks some symbols to be drawn in white whatever color is asked for. The draw methods then
 * hand that region, the stored position and the caller's scale and color to SpriteBatch. Callers
 * keep one instance per character and call changeChar whenever the character changes, then
 * updatePos as the text moves.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DreamLibrary2
{
    public class SChar
    {
        /// <summary>
        /// Used by changeChar only for characters that match none of its explicit comparisons, and
        /// changeChar itself never sets this field, so a caller must assign it before changeChar
        /// for it to take effect.
        /// </summary>
        public enum CharType
        {
            normal, leftStick, rightStick, leftTrigger, rightTrigger, leftBumper, rightBumper, select, start,
            bButton, xButton, yButtton, aButton, dPad, atSign
        };

        public int seed;
        public char _char;
        /// <summary>
        /// Region of the font texture passed to draw; Height is fixed by changeChar and the other
        /// three fields come from the character lookup.
        /// </summary>
        public Rectangle sourceRect;
        public Vector2 position;
        public Color color;
        public CharType charType;

        /// <summary>
        /// Both flags are cleared at the start of every changeChar call, so each character's
        /// drawing mode depends on its own branch and on no earlier character.
        /// </summary>
        private bool blankSpace = false;
        private bool forceColor = false;

        public void changeChar(char newChar, int _seed, Vector2 _position)
        {
            // Position, seed, color and the two flags are reset before the lookup, so a reused
            // instance carries none of these over from its previous character.
            position = _position;
            seed = _seed;
            _char = newChar;
            // The stored color starts as white, but the draw methods take their color from their
            // argument, not from this field.
            color = Color.White;
            forceColor = false;
            blankSpace = false;

            //ALPHABET
            if (_char == 'A')
            {
                // Capital letters A to M share one Y and N to Z another; each branch moves X and
                // Width only, and matching is case-sensitive, so lowercase letters reach the final
                // else.
                sourceRect.X = 12; sourceRect.Y = 346; sourceRect.Width = 119;
            }
            else if (_char == 'B')
            {
                sourceRect.X = 136; sourceRect.Y = 346; sourceRect.Width = 100;
            }
            else if (_char == 'C')
            {
                sourceRect.X = 236; sourceRect.Y = 346; sourceRect.Width = 74;
            }
            else if (_char == 'D')
            {
                sourceRect.X = 310; sourceRect.Y = 346; sourceRect.Width = 82;
            }
            else if (_char == 'E')
            {
                sourceRect.X = 392; sourceRect.Y = 346; sourceRect.Width = 82;
            }
            else if (_char == 'F')
            {
                sourceRect.X = 474; sourceRect.Y = 346; sourceRect.Width = 81;
            }
            else if (_char == 'G')
            {
                sourceRect.X = 555; sourceRect.Y = 346; sourceRect.Width = 88;
            }
            else if (_char == 'H')
            {
                sourceRect.X = 644; sourceRect.Y = 346; sourceRect.Width = 87;
            }
            else if (_char == 'I')
            {
                sourceRect.X = 731; sourceRect.Y = 346; sourceRect.Width = 44;
            }
            else if (_char == 'J')
            {
                sourceRect.X = 776; sourceRect.Y = 346; sourceRect.Width = 78;
            }
            else if (_char == 'K')
            {
                sourceRect.X = 854; sourceRect.Y = 346; sourceRect.Width = 116;
            }
            else if (_char == 'L')
            {
                sourceRect.X = 970; sourceRect.Y = 346; sourceRect.Width = 104;
            }
            else if (_char == 'M')
            {
                sourceRect.X = 1074; sourceRect.Y = 346; sourceRect.Width = 112;
            }
            else if (_char == 'N')
            {
                sourceRect.X = 4; sourceRect.Y = 535; sourceRect.Width = 121;
            }
            else if (_char == 'O')
            {
                sourceRect.X = 140; sourceRect.Y = 535; sourceRect.Width = 74;
            }
            else if (_char == 'P')
            {
                sourceRect.X = 229; sourceRect.Y = 535; sourceRect.Width = 76;
            }
            else if (_char == 'Q')
            {
                sourceRect.X = 308; sourceRect.Y = 535; sourceRect.Width = 86;
            }
            else if (_char == 'R')
            {
                sourceRect.X = 394; sourceRect.Y = 535; sourceRect.Width = 95;
            }
            else if (_char == 'S')
            {
                sourceRect.X = 489; sourceRect.Y = 535; sourceRect.Width = 101;
            }
            else if (_char == 'T')
            {
                sourceRect.X = 590; sourceRect.Y = 535; sourceRect.Width = 92;
            }
            else if (_char == 'U')
            {
                sourceRect.X = 687; sourceRect.Y = 535; sourceRect.Width = 86;
            }
            else if (_char == 'V')
            {
                sourceRect.X = 774; sourceRect.Y = 535; sourceRect.Width = 104;
            }
            else if (_char == 'W')
            {
                sourceRect.X = 883; sourceRect.Y = 535; sourceRect.Width = 133;
            }
            else if (_char == 'X')
            {
                sourceRect.X = 1017; sourceRect.Y = 535; sourceRect.Width = 105;
            }
            else if (_char == 'Y')
            {
                sourceRect.X = 1144; sourceRect.Y = 535; sourceRect.Width = 94;
            }
            else if (_char == 'Z')
            {
                sourceRect.X = 1243; sourceRect.Y = 535; sourceRect.Width = 100;
            }
            //NUMBERS
            else if (_char == '1')
            {
                // The ten digits, and the period, exclamation mark, comma and question mark after
                // them, share one Y, each with its own X and Width.
                sourceRect.X = 11; sourceRect.Y = 706; sourceRect.Width = 97;
            }
            else if (_char == '2')
            {
                sourceRect.X = 120; sourceRect.Y = 706; sourceRect.Width = 87;
            }
            else if (_char == '3')
            {
                sourceRect.X = 225; sourceRect.Y = 706; sourceRect.Width = 78;
            }
            else if (_char == '4')
            {
                sourceRect.X = 316; sourceRect.Y = 706; sourceRect.Width = 81;
            }
            else if (_char == '5')
            {
                sourceRect.X = 425; sourceRect.Y = 706; sourceRect.Width = 80;
            }
            else if (_char == '6')
            {
                sourceRect.X = 526; sourceRect.Y = 706; sourceRect.Width = 78;
            }
            else if (_char == '7')
            {
                sourceRect.X = 622; sourceRect.Y = 706; sourceRect.Width = 75;
            }
            else if (_char == '8')
            {
                sourceRect.X = 714; sourceRect.Y = 706; sourceRect.Width = 91;
            }
            else if (_char == '9')
            {
                sourceRect.X = 823; sourceRect.Y = 706; sourceRect.Width = 69;
            }
            else if (_char == '0')
            {
                sourceRect.X = 909; sourceRect.Y = 706; sourceRect.Width = 67;
            }
            //PUNCTUATION
            else if (_char == '.')
            {
                sourceRect.X = 1010; sourceRect.Y = 706; sourceRect.Width = 35;
            }
            else if (_char == '!')
            {
                sourceRect.X = 1055; sourceRect.Y = 706; sourceRect.Width = 33;
            }
            else if (_char == ',')
            {
                sourceRect.X = 1111; sourceRect.Y = 706; sourceRect.Width = 28;
            }
            else if (_char == '?')
            {
                sourceRect.X = 1140; sourceRect.Y = 706; sourceRect.Width = 86;
            }
            else if (_char == ' ')
            {
                // A space moves only Width, keeping the previous character's X and Y, and the flag
                // makes both draw methods skip it, so nothing of the texture appears.
                blankSpace = true;
                sourceRect.Width = 80;
            }
            else if (_char == '+')
            {
                // These symbols set forceColor, so they are drawn in white whatever color the
                // caller passes; the character branches without it take the caller's color.
                sourceRect.X = 280; sourceRect.Y = 124; sourceRect.Width = 81;
                forceColor = true;
            }
            else if (_char == '_')
            {
                sourceRect.X = 408; sourceRect.Y = 124; sourceRect.Width = 69;
                forceColor = true;
            }
            else if (_char == '=')
            {
                sourceRect.X = 19; sourceRect.Y = 124; sourceRect.Width = 113;
                forceColor = true;
            }
            else if (_char == '-')
            {
                sourceRect.X = 160; sourceRect.Y = 124; sourceRect.Width = 109;
                forceColor = true;
            }
            else if (_char == ')')
            {
                sourceRect.X = 702; sourceRect.Y = 124; sourceRect.Width = 149;
                forceColor = true;
            }
            else if (_char == '(')
            {
                sourceRect.X = 513; sourceRect.Y = 124; sourceRect.Width = 144;
                forceColor = true;
            }
            else if (_char == '*')
            {
                sourceRect.X = 866; sourceRect.Y = 124; sourceRect.Width = 120;
                forceColor = true;
            }
            else if (_char == '&')
            {
                sourceRect.X = 1004; sourceRect.Y = 124; sourceRect.Width = 132;
                forceColor = true;
            }
            else if (_char == '^')
            {
                // Like the other forced-white symbols, but it reads its X and Y from the same row
                // as the first capital letters.
                sourceRect.X = 1200; sourceRect.Y = 346; sourceRect.Width = 126;
                forceColor = true;
            }
            else if (_char == '%')
            {
                sourceRect.X = 1279; sourceRect.Y = 124; sourceRect.Width = 128;
                forceColor = true;
            }
            else if (_char == '$')
            {
                sourceRect.X = 1407; sourceRect.Y = 124; sourceRect.Width = 130;
                forceColor = true;
            }
            else if (_char == '#')
            {
                sourceRect.X = 1147; sourceRect.Y = 124; sourceRect.Width = 131;
                forceColor = true;
            }
            else if (_char == '`')
            {
                sourceRect.X = 1541; sourceRect.Y = 124; sourceRect.Width = 128;
                forceColor = true;
            }
            else if (_char == '/')
            {
                // The slash uses its own Y, apart from the digit row, and is drawn in the caller's
                // color because it does not set forceColor.
                sourceRect.X = 1237; sourceRect.Y = 714; sourceRect.Width = 142;
            }
            else
            {
                // Reached by any character not matched above; if charType is normal or names no
                // case here, X, Y and Width keep the values left by the previous character.
                switch (charType)
                {
                    case CharType.aButton:
                        // Every controller case here sets the same region, so which button type is
                        // chosen changes nothing about what gets drawn.
                        sourceRect.X = 0;
                        sourceRect.Y = 20;
                        sourceRect.Width = 30;
                        sourceRect.Height = 30;
                        break;
                    case CharType.bButton:
                        sourceRect.X = 0;
                        sourceRect.Y = 20;
                        sourceRect.Width = 30;
                        sourceRect.Height = 30;
                        break;
                    case CharType.xButton:
                        sourceRect.X = 0;
                        sourceRect.Y = 20;
                        sourceRect.Width = 30;
                        sourceRect.Height = 30;
                        break;
                    case CharType.yButtton:
                        sourceRect.X = 0;
                        sourceRect.Y = 20;
                        sourceRect.Width = 30;
                        sourceRect.Height = 30;
                        break;
                    case CharType.leftTrigger:
                        sourceRect.X = 0;
                        sourceRect.Y = 20;
                        sourceRect.Width = 30;
                        sourceRect.Height = 30;
                        break;
                    case CharType.rightTrigger:
                        sourceRect.X = 0;
                        sourceRect.Y = 20;
                        sourceRect.Width = 30;
                        sourceRect.Height = 30;
                        break;
                    case CharType.leftBumper:
                        sourceRect.X = 0;
                        sourceRect.Y = 20;
                        sourceRect.Width = 30;
                        sourceRect.Height = 30;
                        break;
                    case CharType.rightBumper:
                        sourceRect.X = 0;
                        sourceRect.Y = 20;
                        sourceRect.Width = 30;
                        sourceRect.Height = 30;
                        break;
                    case CharType.select:
                        sourceRect.X = 0;
                        sourceRect.Y = 20;
                        sourceRect.Width = 30;
                        sourceRect.Height = 30;
                        break;
                    // These four cases set no Height, but that makes no difference, since Height
                    // is set after the lookup.
                    case CharType.start:
                        sourceRect.X = 0;
                        sourceRect.Y = 20;
                        sourceRect.Width = 30;
                        break;
                    case CharType.dPad:
                        sourceRect.X = 0;
                        sourceRect.Y = 20;
                        sourceRect.Width = 30;
                        break;
                    case CharType.leftStick:
                        sourceRect.X = 0;
                        sourceRect.Y = 20;
                        sourceRect.Width = 30;
                        break;
                    case CharType.rightStick:
                        sourceRect.X = 0;
                        sourceRect.Y = 20;
                        sourceRect.Width = 30;
                        break;
                }
            }

            // Applied after every branch, including the controller cases and the space, so every
            // character's region is 144 high; with 'A' the region ends up 119 wide and 144 high.
            sourceRect.Height = 144;
        }

        /// <summary>
        /// Moves the character without another lookup, so region, flags and seed stay as changeChar
        /// left them.
        /// </summary>
        public void updatePos(Vector2 _position)
        {
            position = _position;
        }

        /// <summary>
        /// The position is the region's top-left corner (origin zero), and scale applies to the
        /// whole region, so 'A' at scale 0.5 covers 59.5 by 72 pixels.
        /// </summary>
        public void draw(SpriteBatch spriteBatch, Texture2D fontTex, float scale, Color _color)
        {
            if (!blankSpace)
            {
                if (forceColor)
                    spriteBatch.Draw(fontTex, position, sourceRect, Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 0f);
                else
                    spriteBatch.Draw(fontTex, position, sourceRect, _color, 0, Vector2.Zero, scale, SpriteEffects.None, 0f);
            }
        }

        /// <summary>
        /// Alpha is on a 0 to 255 scale and multiplies every channel of the color: 255 draws fully
        /// opaque, 127.5 draws at half strength and 0 draws nothing visible.
        /// </summary>
        public void draw(SpriteBatch spriteBatch, Texture2D fontTex, float scale, Color _color, float _alpha)
        {
            if (!blankSpace)
            {
                if (forceColor)
                    spriteBatch.Draw(fontTex, position, sourceRect,
                        Color.White * (_alpha / 255), 0, Vector2.Zero, scale, SpriteEffects.None, 0f);
                else
                    spriteBatch.Draw(fontTex, position, sourceRect,
                         _color * (_alpha / 255), 0, Vector2.Zero, scale, SpriteEffects.None, 0f);
            }
        }
    }
}
