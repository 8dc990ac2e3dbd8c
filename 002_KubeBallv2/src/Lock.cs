/*
 * Holds one lock icon's position and scale and draws it, plain or tinted red, only while
 * isUnlocked is false.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using DreamLibrary2;

namespace KubeBallv2
{
    public class Lock
    {
        #region Variable declarations

        public bool isUnlocked;
        public Vector2 position;
        public Vector2 center;
        public float scale;

        #endregion
    
        #region Custom methods
    
        //multiline

        public Lock(Vector2 _position, float _scale)
        {
            scale = _scale;
            // Integer halves of the texture size, e.g. 33x40 gives (16, 20). Used as the draw
            // origin, so position marks the icon's center. Game1.lockTexture must be loaded before
            // any Lock is built.
            center = new Vector2(Game1.lockTexture.Width / 2, Game1.lockTexture.Height / 2);
            position = _position;
            isUnlocked = false;
        }

        public void draw(SpriteBatch spriteBatch)
        {
            if (!isUnlocked) spriteBatch.Draw(Game1.lockTexture, position, null, Color.White, 0, center, scale, SpriteEffects.None, 0);
        }

        public void drawTrialLock(SpriteBatch spriteBatch)
        {
            if (!isUnlocked) spriteBatch.Draw(Game1.lockTexture, position, null, Color.Red, 0, center, scale, SpriteEffects.None, 0);
        }

        #endregion
    }
}
