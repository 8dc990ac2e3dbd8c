/*
 * Holds one power ball for each ball type and shows the one selected by a type number passed in
 * from outside, with no timer of its own. setupMatch empties the list, and load then fills it with
 * eleven balls through addBalls and loads each one, so setupMatch must run before load. spawnABall
 * selects a ball and makes it active, and ballWasDestroyed puts it back to waiting. update moves
 * the selected ball only while it is active, but it keeps updating that ball's particles in both
 * states, and it swallows any exception.
 */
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
    public class FakePowerBall
    {
        private bool firstBall;
        #region State
        public enum State
        {
            waiting,
            active
        }
        #endregion

        /// <summary>
        /// Index into powerBall; because addBalls adds balls in type order, this index also equals
        /// the ball's type value.
        /// </summary>
        public int currentBall;
        public List<PowerBall> powerBall;
        public FakePowerBall.State state;

        public FakePowerBall()
        {
            powerBall = new List<PowerBall>();
        }

        public void setupMatch()
        {
            firstBall = true;
            powerBall = new List<PowerBall>();
            state = State.waiting;
            currentBall = 0;
        }

        public void load(ContentManager content)
        {
            addBalls();
            
            for (int i = 0; i < powerBall.Count; i++)
            {
                powerBall[i].load(content);
            }
            currentBall = 0;
        }

        public void addBalls()
        {
            // The loop bound is inclusive, so it adds eleven balls, types 0 through 10, with list
            // index i holding BallType i.
            for (int i = 0; i <= 10; i++)
            {
                powerBall.Add(new PowerBall((PowerBall.BallType)i));
            }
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

            // If the list is empty because load has not run, or currentBall is out of range, the
            // exception is caught and the frame is skipped.
            try
            {

                switch (state)
                {
                    case State.waiting:
                        break;
                    case State.active:
                        powerBall[currentBall].update(game1, match);
                        break;
                }
                // Particles update and fade even while waiting, so effects left by a destroyed
                // ball keep running.
                powerBall[currentBall].spawnParticles.updateToPoint(match, powerBall[currentBall].position);
                powerBall[currentBall].spawnParticles.fade();
                powerBall[currentBall].particles.update(match);
                powerBall[currentBall].particles.fade();
            }
            catch
            {
            }
            
        }


        public void draw(SpriteBatch spriteBatch)
        {
            powerBall[currentBall].spawnParticles.draw(spriteBatch);
            powerBall[currentBall].draw(spriteBatch);    
        }

        /// <summary>
        /// The type number is used directly as the list index: passing 3 selects the fourth ball
        /// added, which is BallType 3.
        /// </summary>
        public void spawnABall(int _balltype, Vector2 direction)
        {
            currentBall=_balltype;
            powerBall[currentBall].beginSpawnClient(direction);
            state = State.active;
        }

        public void ballWasDestroyed(Paddle paddle, Match match)
        {
            // The state becomes waiting before destroy runs, so from this frame on the ball itself
            // stops updating and only its particles continue.
            state = State.waiting;
            powerBall[currentBall].destroy(paddle, match);
        }
    }
}
