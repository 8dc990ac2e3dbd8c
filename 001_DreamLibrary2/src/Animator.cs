/*
 * Keeps a list of timed rectangles (cells) and exposes the current one. Each add method appends a
 * cell and enters a cell at once; enterAnimation copies that cell's rectangle into the public
 * source field and restarts its timer. Callers read source, sizes and pivots for drawing, poll
 * update to learn whether the current cell's timer is over, and pick the next cell themselves with
 * enterAnimation.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace DreamLibrary2
{
    public class Animator
    {
        /// <summary>
        /// Copy of the current cell's rectangle, written by Cell.enter through a ref; changing it
        /// leaves the stored cell alone.
        /// </summary>
        public Rectangle source;
        private int index;

        public Animator()
        {
            source = new Rectangle(0, 0, 0, 0);
            cell = new List<Cell>();
            index = 0;
        }

        /// <summary>
        /// Every accessor indexes this list with index, so it needs at least one cell before Width,
        /// Center, update or enterAnimation run, or the list indexer throws.
        /// </summary>
        private List<Cell> cell;

        public void addCell(int width, int height)
        {
            // The cell sits at the texture origin with a one-second timer; its pivot is half the
            // size by integer division, so 33 by 20 gives (16, 10).
            cell.Add(new Cell(TimeSpan.FromSeconds(1), 0, 0, width, height, width / 2, height / 2));
            index = cell.Count - 1;
            enterAnimation(index);
        }

        public void addCell(int width, int height, float centerX, float centerY)
        {
            cell.Add(new Cell(TimeSpan.FromSeconds(1), 0, 0, width, height, centerX, centerY));
            index = cell.Count - 1;
            enterAnimation(index);
        }

        public void addCell(TimeSpan _ts, int x, int y, int width, int height)
        {
            cell.Add(new Cell(_ts, x, y, width, height, width / 2, height / 2));
            index = cell.Count - 1;
            enterAnimation(index);
        }

        public void addCell(TimeSpan _ts, int x, int y, int width, int height, float drawX, float drawY)
        {
            cell.Add(new Cell(_ts, x, y, width, height, drawX, drawY));
            index = cell.Count - 1;
            enterAnimation(index);
        }

        /// <summary>
        /// Lays number cells side by side on row y, each X being width times its place: width 32
        /// and number 3 give X 0, 32 and 64.
        /// </summary>
        public void addRow(TimeSpan _ts, int width, int y, int height, int number)
        {
            for (int i = 0; i < number; i++)
            {
                cell.Add(new Cell(_ts, width * i, y, width, height, width / 2, height / 2));
            }
            // Goes back to index 0, the first cell of the whole list, not the first cell of this
            // row.
            index = 0;
            enterAnimation(index);
        }

        public void enterAnimation(int _index)
        {
            index = _index;
            cell[index].enter (ref source);
        }

        public float Width()
        { 
            return cell[index].Width(); 
        }

        public float Height()
        { 
            return cell[index].Height(); 
        }

        public Vector2 Center()
        { 
            return cell[index].Center(); 
        }

        public Vector2 DrawCenter()
        { 
            return cell[index].DrawCenter(); 
        }

        public bool update()
        {
            return cell[index].update();
        }

        public Cell getCell(int i)
        {
            return cell[i];
        }

        /// <summary>
        /// Shallow copy: the clone gets its own source rectangle and index, as these are value
        /// fields, but shares the same cell list.
        /// </summary>
        public Object Clone()
        {
            return this.MemberwiseClone();
        }

        public class Cell
        {
            private Timer timer;
            private Rectangle source;
            private Vector2 x;

            /// <summary>
            /// Recomputed on each read from the rectangle's size with integer division, apart from
            /// the pivot given to the constructor.
            /// </summary>
            private Vector2 center
            { 
                get 
                {
                    x.X = source.Width / 2;
                    x.Y = source.Height / 2;
                    return x;
                } 
            }

            private Vector2 drawCenter;

            public Cell(TimeSpan _ts, int x, int y, int width, int height, float centerX, float centerY)
            {
                timer = new Timer(_ts);
                source = new Rectangle(x, y, width, height);
                drawCenter = new Vector2(centerX, centerY);
            }

            public void enter(ref Rectangle realSource)
            {
                timer.reset();
                realSource = source;
            }
            
            public bool update()
            {
                return timer.isOver();
            }

            public float Height() 
            { 
                return source.Height; 
            }

            public float Width()
            { 
                return source.Width; 
            }

            public Vector2 Center()
            { 
                return center; 
            }

            public Vector2 DrawCenter()
            { 
                return drawCenter; 
            }
        }

    }

}
