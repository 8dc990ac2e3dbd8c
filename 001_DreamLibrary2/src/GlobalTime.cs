/*
 * Time.update copies the frame's elapsed game time into statics, and each Timer adds that amount
 * inside isOver, so Time.update must run first each frame and each isOver once per frame.
 * Completion resets to zero and drops the overshoot: target 1 s, current 0.98 s plus a 0.033 s
 * frame returns true and restarts at 0.
 */
using System;
using Microsoft.Xna.Framework;

namespace DreamLibrary2
{
    public static class Time
    {
        public static float seconds;
        public static TimeSpan elapsed;

        public static void update(GameTime gameTime)
        {
            elapsed = gameTime.ElapsedGameTime;
            seconds = (float)elapsed.TotalSeconds;
        }
    }

    public class Timer
    {
        public TimeSpan current, target;

        public Timer(TimeSpan _targetTS)
        {
            target = _targetTS;
            current = TimeSpan.Zero;
        }

        public void reset()
        {
            current = TimeSpan.Zero;
        }

        /// <summary>
        /// The next isOver then returns true, since elapsed time is never negative.
        /// </summary>
        public void finish()
        {
            current = target;
        }

        public bool isOver()
        {
            current += Time.elapsed;
            if(current >= target)
            {
                reset();
                return true;
            }
            return false;
        }

        public void change(TimeSpan _target)
        {
            target = _target;
            reset();
        }
    }
}
