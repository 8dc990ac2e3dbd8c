/*
 * Holds a sprite's position, color, rotation, alpha, scale and mirroring, and draws the shared
 * animator's current cell with them. Every size and edge it reports comes from the animator's
 * current cell times scale, so animator must be assigned before any of these are read or any draw
 * is called. The edge methods come in two sets: Top, Bottom, Left and Right treat position as the
 * middle of the cell, while the Draw set treats it as the cell's draw pivot.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DreamLibrary2
{
    public class Sprite
    {
        public Animator animator;

        private Vector2 varPosition;
        private SpriteEffects varEffects;
        private Color varColor;
        private float varRotation, varAlpha, varScale;


        /// <summary>
        /// The properties are virtual and initialize assigns through them, so a subclass override
        /// also sees the values given at initialization.
        /// </summary>
        public virtual Vector2 position
        {
            get { return varPosition; }
            set { varPosition = value; }
        }
        public virtual SpriteEffects effects
        {
            get { return varEffects; }
            set { varEffects = value; }
        }
        public virtual Color color
        {
            get { return varColor; }
            set { varColor = value; }
        }
        public virtual float rotation
        {
            get { return varRotation; }
            set { varRotation = value; }
        }
        public virtual float alpha
        {
            get { return varAlpha; }
            set { varAlpha = value; }
        }
        public virtual float scale
        {
            get { return varScale; }
            set { varScale = value; }
        }

        public float scaledHeight
        {
            get { return scale * animator.Height(); }
        }
        public float scaledWidth
        {
            get { return scale * animator.Width(); }
        }
        public Vector2 scaledCenter
        {
            get { return animator.Center() * scale; }
        }
        public Vector2 scaledDrawCenter
        {
            get { return animator.DrawCenter() * scale; }
        }

        /// <summary>
        /// Treats position as the cell's middle: at Y 100 with height 40 and scale 2, Top is 60 and
        /// Bottom is 140.
        /// </summary>
        public float Bottom()
        {
            return position.Y + scaledHeight / 2;
        }
        public float Top()
        {
            return position.Y - scaledHeight / 2;
        }
        public float Left()
        {
            return position.X - scaledWidth / 2;
        }
        public float Right()
        {
            return position.X + scaledWidth / 2;
        }

        /// <summary>
        /// Edges of the cell as drawn around its draw pivot: the top lies drawCenter.Y above
        /// position, and the bottom is twice the integer half-height below that, so an odd height
        /// comes out one pixel short. With pivot (10, 40), height 40, scale 1 and Y 100, DrawTop is
        /// 60 and DrawBottom 100.
        /// </summary>
        public float DrawBottom()
        {
            return this.position.Y - scaledDrawCenter.Y + (scaledCenter.Y * 2);
        }
        public float DrawTop()
        {
            return this.position.Y - scaledDrawCenter.Y;
        }
        public float DrawRight()
        {
            return this.position.X - scaledDrawCenter.X + (scaledCenter.X * 2);
        }
        public float DrawLeft()
        {
            return this.position.X - scaledDrawCenter.X;
        }

        public virtual void initialize(Vector2 _position, Color _color, float _rotation, float _alpha, float _scale, SpriteEffects _effects)
        {
            position = _position;
            color = _color;
            rotation = _rotation;
            alpha = _alpha;
            scale = _scale;
            effects = _effects;
        }

        /// <summary>
        /// Pivots on the cell's draw center, unscaled because SpriteBatch scales the origin itself,
        /// so position marks the point the draw-edge methods measure from.
        /// </summary>
        public virtual void drawFromCenter(SpriteBatch spriteBatch, Texture2D texture)
        {
            // Alpha runs from 0 to 255 and scales every channel of the color; an alpha of 0 draws
            // nothing visible.
            spriteBatch.Draw(texture, position, animator.source, color * (alpha / 255), rotation, animator.DrawCenter(),
           scale, effects, 0);
        }
        /// <summary>
        /// Same as the method above, except the caller's color replaces the stored one; the stored
        /// alpha still applies.
        /// </summary>
        public virtual void drawFromCenter(SpriteBatch spriteBatch, Texture2D texture, Color _color)
        {
            spriteBatch.Draw(texture, position, animator.source, _color * (alpha / 255), rotation, animator.DrawCenter(),
           scale, effects, 0);
        }

        /// <summary>
        /// Pivots on the cell's middle, in unscaled source pixels as SpriteBatch expects.
        /// </summary>
        public virtual void draw(SpriteBatch spriteBatch, Texture2D texture)
        {
            spriteBatch.Draw(texture, this.position, animator.source, color * (alpha / 255), rotation, animator.Center(),
                scale, effects, 0f);
        }

        /// <summary>
        /// Shallow copy: the clone gets its own position, color and other value fields but shares
        /// the same Animator, so entering a cell on one changes what the other draws.
        /// </summary>
        public Object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
