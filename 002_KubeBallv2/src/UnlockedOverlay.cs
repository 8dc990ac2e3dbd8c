/*
 * Shows unlock announcements. unlockCharacter queues an entry whose number picks one of twelve
 * textures and restarts a shared 3-second timer. update drops the front entry once the timer is
 * over. draw shows only that front entry over a dimmed screen with a fixed caption. load must run
 * before the other methods, since it creates the list, timer, caption and textures.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using DreamLibrary2;

namespace KubeBallv2
{
    public class UnlockedOverlay
    {
        #region Variable declaration
        Texture2D[] texture;
        Timer timer;

        List<CharacterOverlay> list;
        Vector2 position;
        SString text;

        class CharacterOverlay
        {
            /// <summary>
            /// Used as an index into texture, so it must be 0 to 11, in load order.
            /// </summary>
            public int textureSeed;

            public CharacterOverlay(int _seed)
            {
                textureSeed = _seed;
            }
        }
        #endregion

        #region Custom methods

        public void load(Game1 game1)
        {
            text = new SString();
            texture = new Texture2D[12];
            timer = new Timer(TimeSpan.FromSeconds(3));
            list = new List<CharacterOverlay>();

            texture[0] = game1.Content.Load<Texture2D>("Unlocks\\kineticUnlock");
            texture[1] = game1.Content.Load<Texture2D>("Unlocks\\fireUnlock");
            texture[2] = game1.Content.Load<Texture2D>("Unlocks\\iceUnlock");
            texture[3] = game1.Content.Load<Texture2D>("Unlocks\\gumUnlock");
            texture[4] = game1.Content.Load<Texture2D>("Unlocks\\lightningUnlock");
            texture[5] = game1.Content.Load<Texture2D>("Unlocks\\magicUnlock");
            texture[6] = game1.Content.Load<Texture2D>("Unlocks\\ninjaUnlock");
            texture[7] = game1.Content.Load<Texture2D>("Unlocks\\cowboyUnlock");
            texture[8] = game1.Content.Load<Texture2D>("Unlocks\\atomUnlock");
            texture[9] = game1.Content.Load<Texture2D>("Unlocks\\shadowUnlock");
            texture[10] = game1.Content.Load<Texture2D>("Unlocks\\machineUnlock");
            texture[11] = game1.Content.Load<Texture2D>("Unlocks\\ancientUnlock");

            // Y backs off half the image height at the 0.5 draw scale, which centers the image
            // vertically.
            position = new Vector2(ScreenDimensions.center.X - texture[0].Width * 0.5f, ScreenDimensions.center.Y - texture[0].Height * 0.5f / 2);

            text.INIT("UNLOCKED", Color.White, ScreenDimensions.center, 0.5f);
            // Moves the caption up from the screen center by half its height.
            text.updatePosition(GlobalMethods.getV2(ScreenDimensions.center.X, ScreenDimensions.center.Y - text.getHeight()/2));
        }

        public void unlockCharacter(int _seed)
        {
            list.Add(new UnlockedOverlay.CharacterOverlay(_seed));
            // The timer is shared, so each new unlock restarts the countdown for the entry
            // currently shown.
            timer.reset();
        }

        /// <summary>
        /// Returns true while an unlock is being shown
        /// </summary>
        /// <returns></returns>
        public bool update()
        {
            // The loop returns on its first pass, so only list[0] is checked. It still returns
            // true on the frame that entry is removed, and returns false only once the list is
            // empty.
            for(int a = 0; a < list.Count; a++)
            {
                if (timer.isOver())
                {
                    list.RemoveAt(a);
                    a--;
                }
                return true;
            }
            return false;
        }

        public void draw(SpriteBatch spriteBatch)
        {
            for(int a = 0; a < list.Count; a++)
            {
                // Dims the whole screen to about 47 percent black, then draws the front entry's
                // image at half size and the caption. The return stops after the first entry.
                spriteBatch.Draw(Game1.whitebox, ScreenDimensions.fullRect, Color.Black * 0.47058823529411764705882352941176f);
                spriteBatch.Draw(texture[list[a].textureSeed], position, null, Color.White, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                text.draw(spriteBatch, Game1.dreamFont);
                return;
            }
            
        }


        #endregion
    }
}
