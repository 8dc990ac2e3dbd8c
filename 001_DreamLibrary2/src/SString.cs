/*
 * Lays out a string as a row of SChar glyphs: INIT and updatePosition place each glyph at a
 * running X that advances by its source width times scale, then restore position to the string's
 * start. INIT must run first, since it creates the list. Width, height and centre come from the
 * same source rectangles, and draw or drawAlpha pass scale, color and optionally alpha to each
 * glyph. Changing scale alone moves no glyph; updatePosition recomputes the spacing.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DreamLibrary2
{
    public class SString
    {
        float scale;
        public float alpha;
        Color color;
        public Vector2 position;
        List<SChar> sChar;

        public enum SpecialCharacter
        {
            leftTrigger,
            rightTrigger,
            leftStick,
            rightStick,
            leftBumper,
            rightBumper,
            select,
            start,
            dPad,
            xButton,
            yButton,
            bButton,
            aButton,
            atSign
        };

        /// <summary>
        /// With scale 2 and glyphs 8 wide starting at X 100, the glyphs sit at 100, 116 and 132;
        /// alpha defaults to 255.
        /// </summary>
        public void INIT(String text, Color _color, Vector2 _position, float _scale)
        {
            sChar = new List<SChar>();
            position = _position;
            scale = _scale;
            color = _color;
            alpha = 255;
            for (int a = 0; a < text.Length; a++)
            {
                sChar.Add(new SChar());
                sChar[a].changeChar(text[a], a, position);
                position.X += sChar[a].sourceRect.Width * scale;
            }
            position = _position;
        }

        /// <summary>
        /// Same layout as the other INIT, with the alpha later used by drawAlpha given explicitly.
        /// </summary>
        public void INIT(String text, Color _color, Vector2 _position, float _scale, float _alpha)
        {
            sChar = new List<SChar>();
            position = _position;
            scale = _scale;
            color = _color;
            alpha = _alpha;
            for (int a = 0; a < text.Length; a++)
            {
                sChar.Add(new SChar());
                sChar[a].changeChar(text[a], a, position);
                position.X += sChar[a].sourceRect.Width * scale;
            }
            position = _position;
        }

        public void updateColor(Color _color)
        {
            color = _color;
        }

        /// <summary>
        /// Re-lays out every glyph from the new start using the current scale.
        /// </summary>
        public void updatePosition(Vector2 _position)
        {
            position = _position;
            for (int a = 0; a < sChar.Count; a++)
            {
                sChar[a].updatePos(position);
                position.X += sChar[a].sourceRect.Width * scale;
            }
            position = _position;
        }

        /// <summary>
        /// Sums scaled widths and truncates once at the end: three glyphs 7 wide at scale 1.5 give
        /// 31.5, returned as 31.
        /// </summary>
        public int getWidth()
        {
            float temp = 0;
            for (int a = 0; a < sChar.Count; a++)
            {
                temp += sChar[a].sourceRect.Width * scale;
            }
            return (int)temp;
        }
        /// <summary>
        /// Half width and half height relative to the string's own top-left, not screen space, with
        /// integer division, so width 31 gives 15; Global.vector2 is overwritten.
        /// </summary>
        public Vector2 getCenter()
        {
            Global.vector2 = Vector2.Zero;
            Global.vector2.X += getWidth() / 2;
            Global.vector2.Y += getHeight() / 2;
            return Global.vector2;
        }

        /// <summary>
        /// Only the first glyph's scaled height is read; an empty string gives 0.
        /// </summary>
        public int getHeight()
        {
            float temp = 0;
            for (int a = 0; a < sChar.Count; a++)
            {
                temp = sChar[a].sourceRect.Height * scale;
                break;
            }
            return (int)temp;
        }

        /// <summary>
        /// Screen Y of the row's lower edge, from the start position plus getHeight.
        /// </summary>
        public int bottom()
        {
            return (int)(position.Y + getHeight());
        }

        /// <summary>
        /// Maps each SpecialCharacter value to a fixed character; any other value yields a space.
        /// </summary>
        public char findCharacter(SpecialCharacter specialCharacter)
        {
            if (specialCharacter == SpecialCharacter.leftTrigger)
            {
                return '+';
            }
            if (specialCharacter == SpecialCharacter.rightTrigger)
            {
                return '_';
            }
            if (specialCharacter == SpecialCharacter.leftStick)
            {
                return '=';
            }
            if (specialCharacter == SpecialCharacter.rightStick)
            {
                return '-';
            }
            if (specialCharacter == SpecialCharacter.leftBumper)
            {
                return ')';
            }
            if (specialCharacter == SpecialCharacter.rightBumper)
            {
                return '(';
            }
            if (specialCharacter == SpecialCharacter.select)
            {
                return '*';
            }
            if (specialCharacter == SpecialCharacter.start)
            {
                return '&';
            }
            if (specialCharacter == SpecialCharacter.dPad)
            {
                return '^';
            }
            if (specialCharacter == SpecialCharacter.xButton)
            {
                return '%';
            }
            if (specialCharacter == SpecialCharacter.yButton)
            {
                return '$';
            }
            if (specialCharacter == SpecialCharacter.bButton)
            {
                return '#';
            }
            if (specialCharacter == SpecialCharacter.aButton)
            {
                return '`';
            }
            if (specialCharacter == SpecialCharacter.atSign)
            {
                return '/';
            }
            return ' ';
        }

        public void draw(SpriteBatch spriteBatch, Texture2D texture)
        {
            for (int a = 0; a < sChar.Count; a++)
            {
                sChar[a].draw(spriteBatch, texture, scale, color);
            }
        }

        /// <summary>
        /// Unlike draw, takes the texture first and passes the alpha field, which INIT sets to 255
        /// unless given.
        /// </summary>
        public void drawAlpha(Texture2D texture, SpriteBatch spriteBatch)
        {
            for (int a = 0; a < sChar.Count; a++)
            {
                sChar[a].draw(spriteBatch, texture, scale, color, alpha);
            }
        }

        /// <summary>
        /// Neither scale setter moves the glyphs; call updatePosition to respace them.
        /// </summary>
        public void increaseScale(float addition)
        {
            scale += addition;
        }

        public void setScale(float _scale)
        {
            scale = _scale;
        }

        public float getScale()
        {
            return scale;
        }
    }
}
