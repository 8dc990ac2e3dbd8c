/*
 * Runs the power-ball cycle of a match on a timer. In the waiting state it checks spawnTimer, and
 * when the timer is over it switches to active, sets a new 5 or 6 second target and spawns a ball.
 * It goes back to waiting only when specialFinished is raised. Balls are queued with addBall after
 * setupMatch, loaded by load, and then updated and drawn by index. The static cheatCode stops both
 * update and draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using DreamLibrary2;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace KubeBallv2
{
    public class PowerBallManager
    {

        /// <summary>
        /// Static, so it is shared by every manager; each constructor resets it to false.
        /// </summary>
        public static bool cheatCode;
        private bool firstBall;
        #region State
        public enum State
        {
            waiting,
            active
        }
        #endregion

        public int currentBall;
        public List<PowerBall> powerBall;
        public Timer spawnTimer;
        public PowerBallManager.State state;

        public PowerBallManager()
        {
            cheatCode = false;
            powerBall = new List<PowerBall>();
            // Random.Next excludes its upper bound, so the first delay is 6 or 7 seconds.
            spawnTimer = new Timer(System.TimeSpan.FromSeconds((double)Global.random.Next(6, 8)));
        }

        public void setupMatch()
        {
            firstBall = true;
            powerBall = new List<PowerBall>();
            state = State.waiting;
            currentBall = 0;

        }

        public void addBall(PowerBall.BallType ballType)
        {
            if (GameStateManager.state == GameStateManager.GameState.online)
            {

                // _index runs from 0 to 99, giving each of the first seven types 10% and machine
                // the remaining 30%; for example, 45 picks ninja and 85 picks machine.
                if (ballType == PowerBall.BallType.cowboy || ballType == PowerBall.BallType.gum)
                {
                    // replace the cowboy and gum balls with another ball type in online play
                    int _index = Global.random.Next(0, 100);
                    if (_index < 10) ballType = PowerBall.BallType.kinetic;
                    else if (_index < 20) ballType = PowerBall.BallType.fire;
                    else if (_index < 30) ballType = PowerBall.BallType.ice;
                    else if (_index < 40) ballType = PowerBall.BallType.magic;
                    else if (_index < 50) ballType = PowerBall.BallType.ninja;
                    else if (_index < 60) ballType = PowerBall.BallType.atom;
                    else if (_index < 70) ballType = PowerBall.BallType.shadow;
                    else ballType = PowerBall.BallType.machine;
                }
            }
            powerBall.Add(new PowerBall(ballType));
        }

        public void enterRound()
        {
            
        }

        /// <summary>
        /// Has an event-handler signature; returning to waiting means the next ball spawns only
        /// when spawnTimer.isOver is true again.
        /// </summary>
        public void specialFinished(object sender, EventArgs args)
        {
            state = PowerBallManager.State.waiting;

        }

        public void load(ContentManager content)
        {
            for (int i = 0; i < powerBall.Count; i++)
            {
                powerBall[i].load(content);
            }
            // Points at the first ball added, which spawnABall uses for the first spawn.
            currentBall = 0;
        }

        public void unload()
        {
            for (int i = 0; i < powerBall.Count; i++)
            {
                powerBall[i].unload();
            }
        }

        public void update(Game1 game1, Match match)
        {
            // Returns before the particle updates too, so while cheatCode is true nothing in this
            // manager advances.
            if (cheatCode) return;
            switch (state)
            {
                case PowerBallManager.State.waiting:
                    if (spawnTimer.isOver())
                    {
                        state = PowerBallManager.State.active;
                        randomizeTimer();
                        spawnABall();
                        
                    }
                    break;
                case PowerBallManager.State.active:
                    // update and draw index the list with no guard, so at least one ball must be
                    // added and loaded before they run.
                    powerBall[currentBall].update(game1, match);
                    break;
            }
            // Particles are updated in both states, so a finished ball's effects still fade while
            // the manager waits.
            powerBall[currentBall].spawnParticles.updateToPoint(match, powerBall[currentBall].position);
            powerBall[currentBall].spawnParticles.fade();
            powerBall[currentBall].particles.update(match);
            powerBall[currentBall].particles.fade();
        }

        public void draw(SpriteBatch spriteBatch)
        {
            if (cheatCode) return;
            powerBall[currentBall].spawnParticles.draw(spriteBatch);
            powerBall[currentBall].draw(spriteBatch);
        }

        #region Methods
        private void randomizeTimer()
        {
            // Sets the next interval to 5 or 6 seconds, since the upper bound is exclusive.
            spawnTimer.target = System.TimeSpan.FromSeconds(Global.random.Next(5, 7));
        }

        private void spawnABall()
        {
             // The first spawn after setupMatch keeps index 0; later spawns pick any ball at
             // random, and the same ball can come up twice in a row.
             if (!firstBall)  currentBall = Global.random.Next(0, powerBall.Count);
             firstBall = false;
             powerBall[currentBall].beginSpawn();
        }
        #endregion
    }
}
