/*
 * Reads the keyboard and two gamepads once per update and answers press and hold queries against
 * them. update copies the current states into the old ones before reading new ones, so press
 * queries are true only on the frame a key or button goes down. Thumbstick queries use a 0.1 dead
 * zone, and the press versions of the directions are gated by one 0.15 second timer shared by all
 * four directions and both players. Both controllers use PlayerIndex.One, the enum default, until
 * setPlayer assigns a pad.
 */
using System;
using System.Collections.Generic;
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
    public class Input
    {
        Timer directionTimer;

        public List<Controller> controller;

        public KeyboardState keys;
        public KeyboardState oldkeys;

        public Input()
        {
            controller = new List<Controller>();
            
            // Exactly two controller slots exist, so player arguments must be 0 or 1; any other
            // index throws from the list.
            for (int a = 0; a < 2; a++)
            {
                controller.Add(new Controller());
            }
            initializeVariables();
            directionTimer = new Timer(TimeSpan.FromSeconds(.15f));
        }
        public void initializeVariables()
        {
        }
        public void update()
        {
            for (int a = 0; a < controller.Count; a++)
            {
                controller[a].update();
            }

            // The old state must be copied before the new read; with the two lines swapped, keys
            // and oldkeys would match and pressKey would never return true.
            oldkeys = keys;
            keys = Keyboard.GetState();
        }

        public bool pressKey(Keys k)
        {
            // True on the first update the key is down; while it stays held, oldkeys also shows it
            // down, so later frames return false.
            if (keys.IsKeyDown(k) && oldkeys.IsKeyUp(k))
            {
                return true;
            }
            else return false;
        }

        public bool pressButton(Buttons b, int player = 0)
        {
            if ( controller[player].pad.IsButtonDown(b) && controller[player].oldPad.IsButtonUp(b) )
            {
                return true;
            }
            else return false;
        }
        public bool holdButton(Buttons b, int player = 0)
        {
            if (controller[player].pad.IsButtonDown(b))
            {
                return true;
            }
            else return false;
        }
        
        /// <summary>
        /// Hold queries report the stick on every frame it sits past 0.1 in that direction; for
        /// example, Y = 0.5 makes holdUp true and holdDown false.
        /// </summary>
        public bool holdUp(int player)
        {
            if (controller[player].pad.ThumbSticks.Left.Y > .1)
            {
                return true;
            }
            else return false;
        }
        public bool holdDown(int player)
        {
            if (controller[player].pad.ThumbSticks.Left.Y < -.1)
            {
                return true;
            }
            else return false;
        }
        public bool holdLeft(int player = 0)
        {
            if (controller[player].pad.ThumbSticks.Left.X < -.1)
            {
                return true;
            }
            else return false;
        }
        public bool holdRight(int player = 0)
        {
            if (controller[player].pad.ThumbSticks.Left.X > .1)
            {
                return true;
            }
            else return false;
        }
        
        /// <summary>
        /// True only when the stick is past the dead zone and the shared direction timer reports it
        /// is over, so steps are limited by that timer rather than by the frame rate.
        /// </summary>
        public bool pressUp(int player = 0)
        {
            if (controller[player].pad.ThumbSticks.Left.Y > .1)
            {
                if (directionTimer.isOver())
                {
                    return true;
                }
            }
            return false;
        }
        public bool pressDown(int player = 0)
        {
            if (controller[player].pad.ThumbSticks.Left.Y < -.1)
            {
                if (directionTimer.isOver())
                {
                    return true;
                }
            }
            return false;
        }
        public bool pressLeft(int player)
        {
            if (controller[player].pad.ThumbSticks.Left.X < -.1)
            {
                if (directionTimer.isOver())
                {
                    return true;
                }
            }
            return false;
        }
        public bool pressRight(int player)
        {
            if (controller[player].pad.ThumbSticks.Left.X > .1)
            {
                if (directionTimer.isOver())
                {
                    return true;
                }
            }
            return false;
        }

        public void setPlayer(int player, PlayerIndex index)
        {
            controller[player].INIT(index);
        }
        public void setVibration(int player, float power)
        {
            controller[player].vibrate(power);
        }

        /// <summary>
        /// The pad is checked only on the xbox platform; elsewhere a controller is never reported
        /// as disconnected.
        /// </summary>
        public bool controllerDisconnected(int player)
        {
            if (SystemInfo.state == SystemInfo.State.xbox)
            {
                if (GamePad.GetState(controller[player].index).IsConnected == false)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Tracks one gamepad: its PlayerIndex, its current and previous states, and a 0.65 second
        /// timer after which vibration is switched off.
        /// </summary>
        public class Controller
        {
            Timer vibrationTimer;

            public PlayerIndex index;

            public GamePadState pad;
            public GamePadState oldPad;

            public Controller()
            {
                vibrationTimer = new Timer(TimeSpan.FromSeconds(.65f));
            }
            
            public void INIT(PlayerIndex _index)
            {
                index = _index;
            }
            public void update()
            {
                // Once the timer is over, each update clears both motors, so a vibrate call lasts
                // until the timer runs out unless it is renewed.
                if (vibrationTimer.isOver())
                {
                    GamePad.SetVibration(index, 0, 0);
                }
                
                oldPad = pad;
                pad = GamePad.GetState(index);
            }

            public void vibrate(float power)
            {
                vibrationTimer.reset();
                // Both motors get the same scaled power: power 0.5 with Vibration.strength 0.8
                // gives 0.4 on each.
                GamePad.SetVibration(index, power*Vibration.strength, power*Vibration.strength);
            }
        }
    }
}
