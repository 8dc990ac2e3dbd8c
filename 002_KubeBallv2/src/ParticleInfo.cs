/*
 * Provides two particle emitters that keep a fixed pool of Particle slots and reuse dead ones,
 * plus shared default scale bounds in ParticleInfo. A caller runs initialize once. Then, each
 * frame, spawn fills at most one free slot with freshly rolled direction, speed, color, lifetime,
 * scale and alpha rate; an update method moves live particles; fade retires finished ones; and
 * draw renders them. Both emitters are structs, so they must be kept in and called through one
 * field, since calls on a copy change only that copy.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using DreamLibrary2;

namespace KubeBallv2
{
    public class ParticleInfo
    {
        #region Variable declaration

        /// <summary>
        /// Shared bounds set by initialize. Other code, such as CowboySpecial.load, passes them on
        /// as particle scale limits, so initialize must run first or both read 0.
        /// </summary>
        public static float minScale, maxScale;

        #endregion

        #region Custom methods

        public static void initialize()
        {
            minScale = 0.04f;
            maxScale = 0.07f;
        }

        #endregion
    }

    public struct SpawnParticles
    {
        #region Variable declaration

        Timer spawnTimer;
        /// <summary>
        /// Fixed pool sized by maxParticles. No slot is ever added or removed, so at most that many
        /// particles are live at once.
        /// </summary>
        Particle[] particles;

        /// <summary>
        /// This and the other scalar fields below hold the rolls for the particle being spawned
        /// now. Each configureSpawn call overwrites them.
        /// </summary>
        Vector2 spawnPoint;

        Vector2 direction;
        float minDirectionDelta, maxDirectionDelta;

        float speed;
        float minSpeed, maxSpeed;

        float rotation;

        float scale;
        float minScale, maxScale;

        Color color;
        Color colorOne, colorTwo;

        TimeSpan lifeTime;
        float minLife, maxLife;

        float alpha;
        float minAlphaRate, maxAlphaRate;
        float alphaRate;

        #endregion

        #region Custom methods

        public void initialize(int maxParticles, TimeSpan _spawnTimer, float _directionDelta, float _minSpeed, float _maxSpeed, float _rotation,
            float _minScale, float _maxScale, Color _colorOne, Color _colorTwo, float _minLife, float _maxLife,
            float _minAlphaRate, float _maxAlphaRate)
        {
            spawnTimer = new Timer(_spawnTimer);
            particles = new Particle[maxParticles];

            direction = Vector2.Zero;
            // One delta becomes a symmetric range, e.g. 0.3 allows a random turn between -0.3 and
            // 0.3.
            minDirectionDelta = -_directionDelta;
            maxDirectionDelta = _directionDelta;

            speed = 0;
            minSpeed = _minSpeed;
            maxSpeed = _maxSpeed;

            rotation = _rotation;

            scale = 0;
            minScale = _minScale;
            maxScale = _maxScale;

            color = Color.White;
            colorOne = _colorOne;
            colorTwo = _colorTwo;

            lifeTime = TimeSpan.FromSeconds(0);
            minLife = _minLife;
            maxLife = _maxLife;

            for (int a = 0; a < particles.Length; a++)
            {
                // Each slot is initialized in place. spawn later claims slots whose alive flag is
                // false.
                particles[a].initialize();
            }

            alpha = 255;
            minAlphaRate = _minAlphaRate;
            maxAlphaRate = _maxAlphaRate;
            alphaRate = 0;
        }

        private void configureSpawn(float minX, float maxX, float minY, float maxY, Vector2 _direction)
        {
            // The spawn point is rolled separately on each axis inside the given box. The third
            // argument is the range split by pool size, e.g. 0 to 100 with 20 slots gives 5.
            spawnPoint.X = GlobalMethods.randomFloat(minX, maxX, (maxX - minX) / particles.Length, 0);
            spawnPoint.Y = GlobalMethods.randomFloat(minY, maxY, (maxY - minY) / particles.Length, 0);
            direction = _direction;
            // Starts from the caller's direction and rotates it by a random angle in the symmetric
            // delta range, so particles spread in a cone around that direction.
            direction = GlobalMethods.rotateVector(direction, GlobalMethods.randomFloat(minDirectionDelta, maxDirectionDelta, (maxDirectionDelta - minDirectionDelta) / 10, 0));
            speed = GlobalMethods.randomFloat(minSpeed, maxSpeed, (maxSpeed - minSpeed) / particles.Length, 0);

            // Next(0, 100) yields 0 to 99, so values 0 to 49 pick colorOne: an even 50/50 split
            // between the two colors.
            if (Global.random.Next(0, 100) < 50) color = colorOne;
            else color = colorTwo;
            
            lifeTime = TimeSpan.FromSeconds(GlobalMethods.randomFloat(minLife, maxLife, (maxLife - minLife) / 10, 0));

            scale = GlobalMethods.randomFloat(minScale, maxScale, (maxScale - minScale) / 10, 0);

            alpha = 255;
            // Each particle gets its own alphaRate roll between the min and max rates, so
            // particles from one emitter do not all share one rate.
            alphaRate = GlobalMethods.randomFloat(minAlphaRate, maxAlphaRate, (maxAlphaRate - minAlphaRate) / 10, 0);
        }

        //multiline
        public void spawn(float minX, float maxX, float minY, float maxY, Vector2 _direction, Match match)
        {
            // Nothing spawns while spawnTimer.isOver() reports false.
            if (spawnTimer.isOver())
            {
                for (int a = 0; a < particles.Length; a++)
                {
                    // Takes the first dead slot, rolls fresh values into the scratch fields and
                    // hands them to that particle. The break limits each call to one particle, and
                    // when every slot is alive nothing spawns.
                    if (!particles[a].alive)
                    {
                        configureSpawn(minX, maxX, minY, maxY, _direction);
                        particles[a].spawn(spawnPoint,
                            direction,
                            speed,
                            color,
                            lifeTime,
                            rotation,
                            scale,
                            alphaRate);
                        break;
                    }
                }
            }
        }

        public void updateToPoint(Match match, Vector2 point)
        {
            for (int a = 0; a < particles.Length; a++)
            {
                // checkAlive is asked before moving, so only particles it reports alive are
                // stepped toward point.
                if (particles[a].checkAlive())
                {
                    particles[a].moveToPoint(match, point);
                }
            }
        }

        public void fade()
        {
            for(int a = 0; a < particles.Length; a++)
            {
                // A particle whose fadeOut reports done is marked dead, which frees its slot for
                // spawn to reuse.
                if (particles[a].fadeOut()) particles[a].alive = false;
            }
        }

        public void draw(SpriteBatch spriteBatch)
        {
            for (int a = 0; a < particles.Length; a++)
            {
                // Dead slots are skipped, so retired particles disappear at once.
                if (particles[a].alive)
                {
                    particles[a].draw(spriteBatch);
                }
            }
        }

        #endregion
    }


    /// <summary>
    /// Same pool, randomization and spawn rules as SpawnParticles. It differs only in its three
    /// movement passes, each applied just to particles that checkAlive reports alive.
    /// </summary>
    public struct GravityParticles
    {
        #region Variable declaration

        Timer spawnTimer;
        Particle[] particles;

        Vector2 spawnPoint;

        Vector2 direction;
        float minDirectionDelta, maxDirectionDelta;

        float speed;
        float minSpeed, maxSpeed;

        float rotation;

        float scale;
        float minScale, maxScale;

        Color color;
        Color colorOne, colorTwo;

        TimeSpan lifeTime;
        float minLife, maxLife;

        float alpha;
        float minAlphaRate, maxAlphaRate;
        float alphaRate;

        #endregion

        #region Custom methods

        public void initialize(int maxParticles, TimeSpan _spawnTimer, float _directionDelta, float _minSpeed, float _maxSpeed, float _rotation,
            float _minScale, float _maxScale, Color _colorOne, Color _colorTwo, float _minLife, float _maxLife,
            float _minAlphaRate, float _maxAlphaRate)
        {
            spawnTimer = new Timer(_spawnTimer);
            particles = new Particle[maxParticles];

            direction = Vector2.Zero;
            minDirectionDelta = -_directionDelta;
            maxDirectionDelta = _directionDelta;

            speed = 0;
            minSpeed = _minSpeed;
            maxSpeed = _maxSpeed;

            rotation = _rotation;

            scale = 0;
            minScale = _minScale;
            maxScale = _maxScale;

            color = Color.White;
            colorOne = _colorOne;
            colorTwo = _colorTwo;

            lifeTime = TimeSpan.FromSeconds(0);
            minLife = _minLife;
            maxLife = _maxLife;

            for (int a = 0; a < particles.Length; a++)
            {
                particles[a].initialize();
            }

            alpha = 255;
            minAlphaRate = _minAlphaRate;
            maxAlphaRate = _maxAlphaRate;
            alphaRate = 0;
        }

        private void configureSpawn(float minX, float maxX, float minY, float maxY, Vector2 _direction)
        {
            spawnPoint.X = GlobalMethods.randomFloat(minX, maxX, (maxX - minX) / particles.Length, 0);
            spawnPoint.Y = GlobalMethods.randomFloat(minY, maxY, (maxY - minY) / particles.Length, 0);
            direction = _direction;
            direction = GlobalMethods.rotateVector(direction, GlobalMethods.randomFloat(minDirectionDelta, maxDirectionDelta, (maxDirectionDelta - minDirectionDelta) / 10, 0));
            speed = GlobalMethods.randomFloat(minSpeed, maxSpeed, (maxSpeed - minSpeed) / particles.Length, 0);

            if (Global.random.Next(0, 100) < 50) color = colorOne;
            else color = colorTwo;

            lifeTime = TimeSpan.FromSeconds(GlobalMethods.randomFloat(minLife, maxLife, (maxLife - minLife) / 10, 0));

            scale = GlobalMethods.randomFloat(minScale, maxScale, (maxScale - minScale) / 10, 0);

            alpha = 255;
            alphaRate = GlobalMethods.randomFloat(minAlphaRate, maxAlphaRate, (maxAlphaRate - minAlphaRate) / 10, 0);
        }

        //multiline
        public void spawn(float minX, float maxX, float minY, float maxY, Vector2 _direction, Match match)
        {
            // As in SpawnParticles.spawn, at most one free slot is filled per call, and none when
            // the pool is full.
            if (spawnTimer.isOver())
            {
                for (int a = 0; a < particles.Length; a++)
                {
                    if (!particles[a].alive)
                    {
                        configureSpawn(minX, maxX, minY, maxY, _direction);
                        particles[a].spawn(spawnPoint,
                            direction,
                            speed,
                            color,
                            lifeTime,
                            rotation,
                            scale,
                            alphaRate);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// A caller should pick one of update, updateWithoutGravity or updateUninhibited per frame.
        /// Calling more than one moves each live particle more than once that frame.
        /// </summary>
        public void update(Match match)
        {
            for (int a = 0; a < particles.Length; a++)
            {
                if (particles[a].checkAlive())
                {
                    particles[a].move(match);
                }
            }
        }

        public void updateWithoutGravity(Match match)
        {
            for (int a = 0; a < particles.Length; a++)
            {
                if (particles[a].checkAlive())
                {
                    particles[a].moveWithoutGravity(match);
                }
            }
        }

        public void updateUninhibited(Match match)
        {
            for (int a = 0; a < particles.Length; a++)
            {
                if (particles[a].checkAlive())
                {
                    particles[a].moveUninhibited(match);
                }
            }
        }

        public void fade()
        {
            for (int a = 0; a < particles.Length; a++)
            {
                // Retired slots become free for the next spawn call.
                if (particles[a].fadeOut()) particles[a].alive = false;
            }
        }

        public void draw(SpriteBatch spriteBatch)
        {
            for (int a = 0; a < particles.Length; a++)
            {
                if (particles[a].alive)
                {
                    particles[a].draw(spriteBatch);
                }
            }
        }

        #endregion
    }
}
