/*
 * Builds a vertical menu of text lines: load fetches the font and resets the list, Add stacks each
 * new TextUnit one line below the last, update picks the highlighted index, and draw outlines that
 * unit fully and the rest faintly. Each TextUnit uses the middle of its measured size as the
 * drawing origin, so its position marks the centre of the text. load must run before Add, which
 * needs the font and the list.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DreamLibrary2
{
    public class TextList
    {
        public int activatedUnit;
        public SpriteFont font;
        public float x, y;
        public List<TextUnit> text;

        public void load(ContentManager content, string fontString, float _x, float _y)
        {
            font = content.Load<SpriteFont>(fontString);
            text = new List<TextUnit>();
            x = _x;
            y = _y;
        }

        /// <summary>
        /// Line height is the unscaled height of "A": with y 100 and height 20, the third entry
        /// sits at Y 140 whatever _scale is.
        /// </summary>
        public void Add(string _text, float _scale, Color _color, float _rotation)
        {
            text.Add(new TextUnit());
            text[text.Count - 1].set(_text, _scale, font, x, y + ((text.Count-1) * font.MeasureString("A").Y), _color, _rotation);
        }

        /// <summary>
        /// An index outside the list leaves every unit drawn faded.
        /// </summary>
        public void update(int _activatedUnit)
        {
            activatedUnit = _activatedUnit;
        }

        /// <summary>
        /// Only the outline differs; every unit's text is drawn at full color.
        /// </summary>
        public void draw(SpriteBatch spriteBatch)
        {
            for (int a = 0; a < text.Count; a++)
            {
                if(a == activatedUnit)
                {
                    text[a].draw(spriteBatch, font);
                }
                else
                {
                    text[a].drawFaded(spriteBatch, font);
                }
            }
        }
    }

    public class TextUnit
    {
        public string text;
        public Vector2 dimensions, position, center;
        public Color color;
        public float rotation;
        public SpriteEffects effects;
        public float scale, largeScale, inactiveAlpha;

        /// <summary>
        /// Measurement is unscaled, so center is the unscaled midpoint, which DrawString scales
        /// with the text; largeScale is 20% above scale, and the faded outline uses alpha 50 of
        /// 255.
        /// </summary>
        public void set(string _text, float _scale, SpriteFont font, float x, float y, Color _color, float _rotation)
        {
            text = _text;
            scale = _scale;

            dimensions.X = font.MeasureString(text).X;
            dimensions.Y = font.MeasureString(text).Y;

            position.X = x;
            position.Y = y;

            center.X = dimensions.X / 2;
            center.Y = dimensions.Y / 2;

            color = _color;
            rotation = _rotation;

            largeScale = scale * 1.2f;
            inactiveAlpha = 50;
        }

        /// <summary>
        /// Outline first so the text covers it; effects stays at its default, SpriteEffects.None,
        /// since nothing here sets it.
        /// </summary>
        public void draw(SpriteBatch spriteBatch, SpriteFont font)
        {
            drawBackground(spriteBatch, font);
            spriteBatch.DrawString(font, text, position, color, rotation, center, scale, effects, 0.0f);
        }

        /// <summary>
        /// Outline and text both use largeScale, so the outline stays aligned with the enlarged
        /// text.
        /// </summary>
        public void drawLarge(SpriteBatch spriteBatch, SpriteFont font)
        {
            drawBackground(spriteBatch, font, largeScale);
            spriteBatch.DrawString(font, text, position, color, rotation, center, largeScale, effects, 0.0f);
        }

        public void drawFaded(SpriteBatch spriteBatch, SpriteFont font)
        {
            drawBackground(spriteBatch, font, scale, inactiveAlpha);
            spriteBatch.DrawString(font, text, position, color, rotation, center, scale, effects, 0.0f);
        }

        public void drawBackground(SpriteBatch spriteBatch, SpriteFont font)
        {
            GlobalMethods.drawTextBackgrounds(spriteBatch, font, position, text, rotation, scale, center, effects);
        }

        public void drawBackground(SpriteBatch spriteBatch, SpriteFont font, float _scale)
        {
            GlobalMethods.drawTextBackgrounds(spriteBatch, font, position, text, rotation, _scale, center, effects);
        }

        public void drawBackground(SpriteBatch spriteBatch, SpriteFont font, float _scale, float _alpha)
        {
            GlobalMethods.drawTextBackgrounds(spriteBatch, font, position, _alpha, text, rotation, _scale, center, effects);
        }
    }
}
