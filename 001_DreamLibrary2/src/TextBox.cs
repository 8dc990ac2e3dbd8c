/*
 * Word-wraps a string into lines inside a fixed-width box and draws them with a SpriteFont.
 * setText rebuilds two parallel lists, one line of text and one screen position per entry, pulling
 * words one by one from getWord, which moves a shared cursor through the input. draw and move need
 * those lists, so setText has to run first. Only the box's width limits a line; its height is
 * never checked, so long text runs below the box.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DreamLibrary2
{
    public class TextBox
    {
        /// <summary>
        /// Only its corner and width are read, by setText; move leaves it where it is, so calling
        /// setText again lays text out from the original corner.
        /// </summary>
        private Rectangle box;
        private List<Vector2> position;
        private List<string> text;
        /// <summary>
        /// index is the line being filled, kept equal to the last entry of text; positionHolder is
        /// the cursor into the input that getWord advances.
        /// </summary>
        private int index, positionHolder;
        private Color color;

        public TextBox(int x, int y, int width, int height, Color _color)
        {
            box = new Rectangle(x, y, width, height);
            color = _color;
        }

        public void setText(string _newText, SpriteFont font)
        {
            index = 0;
            positionHolder = 0;
            text = new List<string>();
            text.Add("");
            position = new List<Vector2>();
            // Every call starts from one empty line at the box corner and reads the input from its
            // start.
            position.Add(new Vector2(box.X, box.Y));

            while (positionHolder < _newText.Length) 
            {
                string a = getWord(_newText);

                if (a == "\n")
                {
                    // A newline moves down by twice the height of the line just finished; an empty
                    // line measures zero high, so it counts as one line spacing.
                    position.Add(new Vector2(position[position.Count -1].X, position[position.Count-1].Y + System.Math.Max(font.MeasureString(text[text.Count-1]).Y, font.LineSpacing) * 2));
                    text.Add("");
                    index++;
                }
                else  if (font.MeasureString(a).X + font.MeasureString(text[index]).X < box.Width)
                {
                    text[index] += a;
                }
                else
                {
                    // A wrapped line sits one measured line height below the previous line, half
                    // the gap used after a newline.
                    position.Add(new Vector2(position[position.Count-1].X, position[position.Count-1].Y + font.MeasureString(text[text.Count -1]).Y));
                    text.Add("");
                    index++;
                    text[index] += a;
                }
            }
        }

        /// <summary>
        /// Returns the next chunk from positionHolder: a word together with its trailing space,
        /// "\n" at a newline, or the rest of the input at the end; '\r' is skipped. "Hi there"
        /// yields "Hi " and then "there", and each extra space comes back as a lone " ".
        /// </summary>
        private string getWord(string _text)
        {
            string returnThis = "";
            for (int i = positionHolder; i < _text.Length; i++)
            {
                if (_text[i] != ' ')
                {
                    if (_text[i] == '\r')
                    {

                    }
                    else if (_text[i] == '\n')
                    {
                        positionHolder = i+1;
                        return "\n";
                    }
                    else
                    returnThis += _text[i];
                }
                else
                {
                    returnThis += ' ';
                    positionHolder = i + 1;
                   return returnThis;
                }
            } 

            // Reached only when the input runs out inside a word, so setText's loop stops after
            // this chunk.
            positionHolder = _text.Length;
            return returnThis;
        }

        public void draw(SpriteBatch spriteBatch, SpriteFont font)
        {
            for (int i = 0; i < text.Count; i++)
            {
                spriteBatch.DrawString(font, text[i], position[i], color);
            }
        }

        /// <summary>
        /// Shifts every line by the same amount, so the layout keeps its shape.
        /// </summary>
        public void move(float x, float y)
        {
            Vector2 change = new Vector2(x, y);
            for (int i = 0; i < position.Count; i++)
            {
                position[i] += change;
            }
        }
    }
}
