/*
 * Sets the rich presence mode of every gamer signed in to Live once the 100 second timer reports
 * it is over, and Game1 checks that timer on each update. The mode is the GamerPresenceMode value
 * numbered 12. Any exception from the gamer list or presence is swallowed.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using DreamLibrary2;

namespace KubeBallv2
{
    class RichPresence
    {
        Timer timer;
        public RichPresence()
        {
            timer = new Timer(TimeSpan.FromSeconds(100));
        }

        public void update(Game1 game1)
        {
            if (timer.isOver())
            {
                try
                {
                    for (int a = 0; a < Gamer.SignedInGamers.Count; a++)
                    {
                        if (Gamer.SignedInGamers[a].IsSignedInToLive)
                        {
                            Gamer.SignedInGamers[a].Presence.PresenceMode = (GamerPresenceMode)12;
                        }
                    }
                }
                catch { }
            }
        }


    }
}
