/*
 * Keeps a rolling trail of grey ghost copies of the ball and plays it back for the time-rewind
 * effect. While play is normal, set adds a copy each time its timer fires and keeps only the
 * newest twenty. enter points at the newest copy, update steps back one copy per tick of the
 * second timer, and draw shows the copy being pointed at. When playback reaches the oldest copy,
 * the ball is placed there with its direction reversed, and the history restarts with one copy.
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
    public class SnapShot
    {
        /// <summary>
        /// Maximum number of copies kept; adding the twenty-first drops the oldest.
        /// </summary>
        const int trailSize = 20;

        public GravityParticles particles;

        /// <summary>
        /// timer paces recording and timer2 paces playback, both at 0.05 s, so playback steps back
        /// at the rate recording moved forward.
        /// </summary>
        Timer timer;
        Timer timer2;
        int current;
        List<Sprite> ball;

        public SnapShot()
        {
            timer = new Timer(TimeSpan.FromSeconds(0.05));
            timer2 = new Timer(TimeSpan.FromSeconds(0.05));
        }
        public void load(ContentManager content, float _scale, Ball gameBall)
        {
            current = 0;
            ball = new List<Sprite>();

            particles = new GravityParticles();
            particles.initialize(70, TimeSpan.FromSeconds(0.015f), 0, ScreenDimensions.height, ScreenDimensions.height * 2, 0f, ParticleInfo.minScale, ParticleInfo.maxScale,
                                         Color.Black, Color.Gray, 1f, 1.5f, 100f, 120f);
        }
        public void set(Ball gameBall)
        {
            if (timer.isOver())
            {
                ball.Add(new Sprite());
                ball[ball.Count - 1].initialize(gameBall.position, Color.Gray, 0, 150, gameBall.scale, SpriteEffects.None);
                ball[ball.Count - 1].animator = new Animator();
                // A clone of the ball's animator, so the ghost keeps the frame it had when
                // captured.
                ball[ball.Count - 1].animator = (Animator)gameBall.animator.Clone();

                if (ball.Count > trailSize)
                {
                    ball.RemoveAt(0);
                }
            }
        }
        /// <summary>
        /// Drops the history without touching the playback index.
        /// </summary>
        public void reset()
        {
            ball = new List<Sprite>();
        }
        public void enter()
        {
            current = ball.Count - 1;
            timer2.reset();
        }

        public bool update(Match match, Ball gameBall)
        {
            // Emits upward particles across the full width at 90% of the screen height on every
            // playback call.
            particles.spawn(0, ScreenDimensions.width, ScreenDimensions.height * 0.9f, ScreenDimensions.height * 0.90f + 1, GlobalMethods.getV2(0, -1), match);

            if (timer2.isOver())
            {
                if (current > 0)
                {
                    current--;
                }
                else
                {
                    // At the oldest copy, the ball takes its position, the overlay is hidden
                    // through alpha 0, the ball is made fully opaque, and both axes of its
                    // direction are reversed.
                    gameBall.position = ball[current].position;
                    gameBall.overlay.alpha = 0;
                    gameBall.alpha = 255;

                    gameBall.direction = GlobalMethods.getV2(-gameBall.direction.X, -gameBall.direction.Y);

                    // The history restarts with one copy at the ball, so index 0 stays valid for
                    // draw and the next rewind has a start.
                    ball = new List<Sprite>();

                    ball.Add(new Sprite());
                    ball[ball.Count - 1].initialize(gameBall.position, Color.Gray, 0, 150, gameBall.scale, SpriteEffects.None);
                    ball[ball.Count - 1].animator = new Animator();
                    ball[ball.Count - 1].animator = (Animator)gameBall.animator.Clone();

                    return true;
                }
            }

            return false;
        }
        public void draw(SpriteBatch spriteBatch, Texture2D texture)
        {
            ball[current].draw(spriteBatch, texture);
        }

    }
}
