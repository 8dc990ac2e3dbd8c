/*
 * Manages pools of circle sprites for effects inside a match. TimedParticles places one particle
 * per ready timer at a random point in a rectangle. BurstParticles fills a grid over a rectangle
 * in one call. Firework launches fan-shaped waves of particles on a timer and cycles through three
 * colors. All of them reuse fixed Particle arrays, take the first slot whose alive flag is false,
 * and draw only live particles. initialize must run before anything else, because the particles
 * array stays null until then.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Graphics;
using DreamLibrary2;

namespace KubeBallv2 {
    /// <summary>
    /// A mutable struct, so the owner must hold it in a field or variable and call methods on it in
    /// place. Methods called on a copy change only that copy's scratch fields, although the
    /// particles array reference is shared between copies.
    /// </summary>
    public struct TimedParticles {
        Timer spawnTimer;
        /// <summary>
        /// Fixed pool whose size is set once in initialize. A spawn call that finds no dead slot
        /// adds nothing.
        /// </summary>
        Particle[] particles;
        Vector2 spawnPoint;
        /// <summary>
        /// Scratch values from spawnPoint down to alphaRate are overwritten by configureSpawn and
        /// then passed to Particle.spawn. They hold meaning only between those two calls.
        /// </summary>
        Vector2 direction;
        float minDirectionDelta;
        float maxDirectionDelta;
        float speed;
        float minSpeed;
        float maxSpeed;
        float rotation;
        float scale;
        float minScale;
        float maxScale;
        Color color;
        Color colorOne;
        Color colorTwo;
        TimeSpan lifeTime;
        float minLife;
        float maxLife;
        /// <summary>
        /// alpha is reset here and in configureSpawn, but it is not passed on. Each particle
        /// restarts its own alpha at 255.
        /// </summary>
        float alpha;
        float minAlphaRate;
        float maxAlphaRate;
        float alphaRate;

        /// <summary>
        /// Turns the single _directionDelta into a symmetric range. For example, 0.3 becomes -0.3
        /// to 0.3 of rotation applied to the spawn direction.
        /// </summary>
        public void initialize(int maxParticles, TimeSpan _spawnTimer, float _directionDelta, float _minSpeed, float _maxSpeed, float _rotation, 
            float _minScale, float _maxScale, Color _colorOne, Color _colorTwo, float _minLife, float _maxLife, float _minAlphaRate, 
            float _maxAlphaRate) {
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
            // Calls initialize on each array element in place, so every slot starts dead and
            // ungrounded and is free to spawn.
            for (int i = 0; i < particles.Length; i++) {
                particles[i].initialize();
            }
            alpha = 255;
            minAlphaRate = _minAlphaRate;
            maxAlphaRate = _maxAlphaRate;
            alphaRate = 0;
        }

        /// <summary>
        /// Randomizes every per-particle value inside the configured min/max ranges. It must run
        /// immediately before Particle.spawn, because that call reads the fields written here.
        /// </summary>
        void configureSpawn(float minX, float maxX, float minY, float maxY, Vector2 _direction) {
            spawnPoint.X = GlobalMethods.randomFloat(minX, maxX, (maxX-minX) / particles.Length, 0);
            spawnPoint.Y = GlobalMethods.randomFloat(minY, maxY, (maxY-minY) / particles.Length, 0);
            direction = _direction;
            // The base direction is rotated by a random angle within plus or minus the direction
            // delta, which spreads particles around the requested heading.
            direction = GlobalMethods.rotateVector(direction, GlobalMethods.randomFloat(minDirectionDelta, maxDirectionDelta, (maxDirectionDelta - minDirectionDelta) / 10, 0));
            //Calculate speed, checking between minimum and maximum arguments.
            speed = GlobalMethods.randomFloat(minSpeed, maxSpeed, (maxSpeed - minSpeed) / particles.Length, 0);
            // Next(0, 100) returns 0 to 99, so values 0 to 49 pick colorOne and 50 to 99 pick
            // colorTwo. The two colors have even odds.
            if (Global.random.Next(0, 100) < 50)
                color = colorOne;
            else
                color = colorTwo;
            lifeTime = TimeSpan.FromSeconds(GlobalMethods.randomFloat(minLife, maxLife, (maxLife - minLife) / 10, 0));
            scale = GlobalMethods.randomFloat(minScale, maxScale, (maxScale - minScale) / 10, 0);
            alpha = 255;
            alphaRate = GlobalMethods.randomFloat(minAlphaRate, maxAlphaRate, (maxAlphaRate - minAlphaRate) / 10, 0);
        }

        /// <summary>
        /// Spawns at most one particle per call, and only when the spawn timer reports it is over.
        /// The break stops the scan after the first dead slot is filled. match is not read here.
        /// </summary>
        public void spawn(float minX, float maxX, float minY, float maxY, Vector2 _direction, Match match) {
            if (spawnTimer.isOver()) {
                for (int i = 0; i < particles.Length; i++) {
                    if (!particles[i].alive) {
                        configureSpawn(minX, maxX, minY, maxY, _direction);
                        // particles[i] is an array element, so spawn changes the pooled particle
                        // itself rather than a copy.
                        particles[i].spawn(spawnPoint, direction, speed, color, lifeTime, rotation, scale, alphaRate);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// checkAlive also expires particles whose lifespan timer is over. Expired particles are
        /// then skipped and no longer drawn.
        /// </summary>
        public void update(Match match) {
            for (int i = 0; i < particles.Length; i++) {
                if (particles[i].checkAlive()) {
                    particles[i].move(match);
                }
            }
        }

        public void updateWithoutGravity(Match match) {
            for (int i = 0; i < particles.Length; i++) {
                if (particles[i].checkAlive()) {
                    particles[i].moveWithoutGravity(match);
                }
            }
        }

        /// <summary>
        /// Fades every slot, not only the alive ones, so live particles lose alpha from the moment
        /// they spawn. A slot is marked dead once fadeOut returns true.
        /// </summary>
        public void fade() {
            for (int i = 0; i < particles.Length; i++) {
                if (particles[i].fadeOut()) particles[i].alive = false;
            }
        }

        public void draw(SpriteBatch spriteBatch) {
            for (int i = 0; i < particles.Length; i++) {
                if (particles[i].alive) {
                    particles[i].draw(spriteBatch);
                }
            }
        }
    }

    /// <summary>
    /// Same pool layout as TimedParticles. The difference is that spawn places particles on a
    /// regular grid in one call instead of one random point per timer tick.
    /// </summary>
    public struct BurstParticles {
        Particle[] particles;
        Vector2 spawnPoint;
        Vector2 direction;
        float minDirectionDelta;
        float maxDirectionDelta;
        float speed;
        float minSpeed;
        float maxSpeed;
        float rotation;
        float scale;
        float minScale;
        float maxScale;
        Color color;
        Color colorOne;
        Color colorTwo;
        TimeSpan lifeTime;
        float minLife;
        float maxLife;
        float alpha;
        float minAlphaRate;
        float maxAlphaRate;
        float alphaRate;

        public void initialize(int maxParticles, float _directionDelta, float _minSpeed, float _maxSpeed, float _rotation,
            float _minScale, float _maxScale, Color _colorOne, Color _colorTwo, float _minLife, float _maxLife, float _minAlphaRate,
            float _maxAlphaRate) {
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
            for (int i = 0; i < particles.Length; i++) {
                particles[i].initialize();
            }
            alpha = 255;
            minAlphaRate = _minAlphaRate;
            maxAlphaRate = _maxAlphaRate;
            alphaRate = 0;
        }

        /// <summary>
        /// The spawn point is taken exactly as given. Direction, speed, color, lifetime, scale and
        /// fade rate are still randomized the same way as in TimedParticles.
        /// </summary>
        void configureSpawn(float x, float y, Vector2 _direction) {
            spawnPoint.X = x;
            spawnPoint.Y = y;
            direction = _direction;
            direction = GlobalMethods.rotateVector(direction, GlobalMethods.randomFloat(minDirectionDelta, maxDirectionDelta, (maxDirectionDelta - minDirectionDelta) / 10, 0));
            //Calculate speed, checking between minimum and maximum arguments.
            speed = GlobalMethods.randomFloat(minSpeed, maxSpeed, (maxSpeed - minSpeed) / particles.Length, 0);
            if (Global.random.Next(0, 100) < 50)
                color = colorOne;
            else
                color = colorTwo;
            lifeTime = TimeSpan.FromSeconds(GlobalMethods.randomFloat(minLife, maxLife, (maxLife - minLife) / 10, 0));
            scale = GlobalMethods.randomFloat(minScale, maxScale, (maxScale - minScale) / 10, 0);
            alpha = 255;
            alphaRate = GlobalMethods.randomFloat(minAlphaRate, maxAlphaRate, (maxAlphaRate - minAlphaRate) / 10, 0);
        }

        /// <summary>
        /// Walks a grid with rows a &lt; height/increment and columns b &lt; width/increment, and
        /// takes one free slot for each cell. The term width / (width / increment) reduces to
        /// increment. For example, with topLeftX 10, width 100 and increment 25, the columns land
        /// at x = 10, 35, 60 and 85. Cells that find the pool full get no particle.
        /// </summary>
        public void spawn(float topLeftX, float width, float topLeftY, float height, float increment, Vector2 _direction, Match match) {
            for (int a = 0; a < height / increment; a++) {
                for (int b = 0; b < width / increment; b++) {
                    for (int i = 0; i < particles.Length; i++) {
                        if (!particles[i].alive) {
                            configureSpawn(topLeftX + (width / (width / increment)) * b, topLeftY + (height / (height / increment) * a), _direction);
                            particles[i].spawn(spawnPoint, direction, speed, color, lifeTime, rotation, scale, alphaRate);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same grid as the other overload. Particle.remove returns true when the new particle does
        /// not overlap ballSphere, so those particles are killed at once. Only the ones overlapping
        /// the ball survive.
        /// </summary>
        public void spawn(float topLeftX, float width, float topLeftY, float height, float increment, Vector2 _direction, Match match, BoundingSphere ballSphere) {
            for (int a = 0; a < height / increment; a++) {
                for (int b = 0; b < width / increment; b++) {
                    for (int i = 0; i < particles.Length; i++) {
                        if (!particles[i].alive) {
                            configureSpawn(topLeftX + (width / (width / increment)) * b, topLeftY + (height / (height / increment) * a), _direction);
                            particles[i].spawn(spawnPoint, direction, speed, color, lifeTime, rotation, scale, alphaRate);
                            if(particles[i].remove(ballSphere)){
                                particles[i].alive = false;
                            }
                            break;
                        }
                    }
                }
            }
        }

        public void update(Match match) {
            for (int i = 0; i < particles.Length; i++) {
                if (particles[i].checkAlive()) {
                    particles[i].move(match);
                }
            }
        }

        public void updateWithoutGravity(Match match) {
            for (int i = 0; i < particles.Length; i++) {
                if (particles[i].checkAlive()) {
                    particles[i].moveWithoutGravity(match);
                }
            }
        }

        public void fade() {
            for (int i = 0; i < particles.Length; i++) {
                if (particles[i].fadeOut()) particles[i].alive = false;
            }
        }

        public void draw(SpriteBatch spriteBatch) {
            for (int i = 0; i < particles.Length; i++) {
                if (particles[i].alive) {
                    particles[i].draw(spriteBatch);
                }
            }
        }
    }

    /// <summary>
    /// Reuses 30 waves, launching at most one each time the 0.15-second timer is over, and updates
    /// every wave on every call.
    /// </summary>
    public class Firework {
        enum ColorEnum {
            red,
            orange,
            yellow
        }
        /// <summary>
        /// Tracks the color for the next wave. getColor advances it, so successive waves go red,
        /// orange, yellow and back to red.
        /// </summary>
        ColorEnum colorEnum;

        public Timer timer;
        public Wave[] wave;

        public Firework() {
            timer = new Timer(TimeSpan.FromSeconds(0.15f));
            wave = new Wave[30];
            for (int i = 0; i < wave.Length; i++) {
                wave[i].initialize();
            }
            colorEnum = ColorEnum.red;
        }

        /// <summary>
        /// Resets every wave to dead, with fresh particle arrays, without touching the timer or the
        /// color cycle.
        /// </summary>
        public void load() {
            for (int i = 0; i < wave.Length; i++) {
                wave[i].initialize();
            }
        }

        /// <summary>
        /// _direction is passed to Wave.spawn as xMod, which scales the particle speed.
        /// </summary>
        public void update(Match match, Vector2 spawnPoint, float _direction) {
            if (timer.isOver()) {
                for (int i = 0; i < wave.Length; i++) {
                    if (!wave[i].isAlive) {
                        // Waves are structs, and indexing the array changes the stored wave in
                        // place.
                        wave[i].spawn(spawnPoint, _direction, getColor());
                        break;
                    }
                }
            }

            for (int a = 0; a < wave.Length; a++) {
                wave[a].update(match);
            }
        }

        /// <summary>
        /// Returns the current color and advances colorEnum in the same call. Calling it without
        /// spawning a wave still shifts the cycle.
        /// </summary>
        Color getColor() {
            switch (colorEnum) {
                case ColorEnum.red:
                    colorEnum = (ColorEnum)colorEnum + 1;
                    return Color.Red;
                case ColorEnum.orange:
                    colorEnum = (ColorEnum)colorEnum + 1;
                    return Colors.ninjaOrange();
                case ColorEnum.yellow:
                    colorEnum = ColorEnum.red;
                    return Color.Yellow;
                // The default branch is reached only if colorEnum holds a value outside the three
                // named members.
                default:
                    colorEnum = ColorEnum.red;
                    return Color.Yellow;
            }
        }

        public void draw(SpriteBatch spriteBatch) {
            for (int i = 0; i < wave.Length; i++) {
                wave[i].draw(spriteBatch);
            }
        }

        /// <summary>
        /// One burst of 15 particles, fanned out in a half circle from a single point.
        /// </summary>
        public struct Wave {
            public bool isAlive;
            Color color2;
            public float xMod;
            public Particle[] particles;
            float radians;
            Vector2 direction;
            float speed;
            TimeSpan life;
            float fadeRate;

            public void initialize() {
                isAlive = false;
                particles = new Particle[15];
                for (int i = 0; i < particles.Length; i++) {
                    particles[i].initialize();
                }
            }

            public void spawn(Vector2 spawnPoint, float _xMod, Color _color2) {
                isAlive = true;
                xMod = _xMod;
                color2 = _color2;
                radians = 0f;
                // Speed is 70% of the screen width per second before xMod scales it. A negative
                // xMod reverses every particle's direction and mirrors the fan.
                speed = ScreenDimensions.width * 0.7f;
                life = TimeSpan.FromSeconds(1);
                fadeRate = 120f;

                for (int i = 0; i < particles.Length; i++) {
                    direction = GlobalMethods.getV2(0, -1f);
                    particles[i].spawn(spawnPoint, Vector2.Transform(direction, Matrix.CreateRotationZ(radians)), speed * xMod, color2, life, 0,
                        ParticleInfo.minScale, fadeRate);
                    // 180 / particles.Length is integer division, so with 15 particles the step is
                    // 12 degrees. The particles point at 0, 12, up to 168 degrees from straight
                    // up.
                    radians += MathHelper.ToRadians(180 / particles.Length);
                }
            }

            /// <summary>
            /// Moves and fades every particle. The wave stays alive while any particle still has
            /// alpha left, and once all have faded, Firework can reuse the slot.
            /// </summary>
            public void update(Match match) {
                if (!isAlive) return;
                // The wave frees its slot once all its particles have faded.
                isAlive = false;
                for (int i = 0; i < particles.Length; i++) {
                    particles[i].move(match);
                    if (particles[i].fadeOut()) {
                        particles[i].alive = false;
                    }
                    else isAlive = true;
                }
            }

            /// <summary>
            /// Draws all 15 particles while the wave lives, including those already marked dead.
            /// Faded ones draw at zero alpha.
            /// </summary>
            public void draw(SpriteBatch spriteBatch) {
                if (isAlive) {
                    for (int i = 0; i < particles.Length; i++) {
                        particles[i].draw(spriteBatch);
                    }
                }
            }

            public Color randomColor() {
                Color color = new Color(Global.random.Next(0, 255), Global.random.Next(0, 255), Global.random.Next(0, 255), 255);
                return color;
            }
        }
    }
    /// <summary>
    /// One pooled circle sprite. Every size, hit test and draw origin here comes from
    /// Game1.whiteCircle.
    /// </summary>
    public struct Particle {
        public bool isGrounded;
        public bool alive;
        public Vector2 direction;
        public float speed;
        public Vector2 position;
        public Vector2 center;
        public Color color;
        public float alpha;
        public float fadeRate;
        public Timer lifeSpan;
        BoundingSphere varSphere;
        /// <summary>
        /// Rebuilt on every read from the current position and scale. The radius uses integer
        /// division of the texture width before scaling. For example, a width of 64 at scale 0.5
        /// gives radius 16.
        /// </summary>
        public BoundingSphere sphere {
            get {
                varSphere.Center = position.v2tov3();
                varSphere.Radius = Game1.whiteCircle.Width / 2 * scale;
                return varSphere;
            }
        }
        public float rotation;
        public float scale;

        public void initialize() {
            isGrounded = false;
            alive = false;
        }

        /// <summary>
        /// Resets every per-life field, including isGrounded and alpha, so a reused slot keeps
        /// nothing from its previous life. The center is the texture midpoint and is used as the
        /// draw origin.
        /// </summary>
        public void spawn(Vector2 _position, Vector2 _direction, float _speed, Color _color, TimeSpan maxLife, float _rotation, float _scale, float _fadeRate) {
            isGrounded = false;
            position = _position;
            direction = _direction;
            speed = _speed;
            color = _color;
            lifeSpan = new Timer(maxLife);
            rotation = _rotation;
            scale = _scale;
            alive = true;
            alpha = 255;
            fadeRate = _fadeRate;
            center.X = Game1.whiteCircle.Width / 2;
            center.Y = Game1.whiteCircle.Height / 2;
        }

        /// <summary>
        /// Movement is frame-rate independent through Time.seconds. Gravity adds straight to
        /// position.Y until the particle is grounded.
        /// </summary>
        public void move(Match match) {
            position += direction * speed * Time.seconds;
            if (!isGrounded) {
                position.Y += Game1.gravity * Time.seconds;
            }

            for (int i = 0; i < match.paddle.Count; i++) {
                // Each frame a particle overlaps a paddle, horizontal motion is damped by 5% and
                // vertical motion by 1%, so particles slow while passing over paddles.
                if (sphere.Intersects(match.paddle[i].bBox)) {
                    direction.Y *= 0.99f;
                    direction.X *= 0.95f;
                }
            }

            // Hitting the top pushes the particle one unit inside the bound and halves its
            // vertical direction.
            if (position.Y - sphere.Radius <= match.topBounds()) {
                position.Y = match.topBounds() + 1;
                direction.Y *= 0.5f;
            }

            //Bottom
            if (position.Y + sphere.Radius >= match.bottomBounds()) {
                // Once grounded, the particle stops falling and loses vertical direction. Only
                // spawn clears isGrounded again.
                isGrounded = true;
                direction.Y = 0;
                position.Y = match.bottomBounds();
            }
        }

        /// <summary>
        /// Same as move without gravity and without the grounded check. It still sets isGrounded at
        /// the bottom, which move would later honour.
        /// </summary>
        public void moveWithoutGravity(Match match) {
            position += direction * speed * Time.seconds;

            for (int i = 0; i < match.paddle.Count; i++) {
                if (sphere.Intersects(match.paddle[i].bBox)) {
                    direction.Y *= 0.99f;
                    direction.X *= 0.95f;
                }
            }

            if (position.Y - sphere.Radius <= match.topBounds()) {
                position.Y = match.topBounds() + 1;
                direction.Y *= 0.5f;
            }

            //Bottom
            if (position.Y + sphere.Radius >= match.bottomBounds()) {
                isGrounded = true;
                direction.Y = 0;
                position.Y = match.bottomBounds();
            }
        }

        /// <summary>
        /// Steps each axis toward point at speed units per second. The particle dies only when both
        /// coordinates equal point exactly.
        /// </summary>
        public void moveToPoint(Match match, Vector2 point) {
            if (position.X > point.X) GlobalMethods.decreaseTo(ref position.X, point.X, speed * Time.seconds);
            else GlobalMethods.increaseTo(ref position.X, point.X, speed * Time.seconds);
            if (position.Y > point.Y) GlobalMethods.decreaseTo(ref position.Y, point.Y, speed * Time.seconds);
            else GlobalMethods.increaseTo(ref position.Y, point.Y, speed * Time.seconds);
            if(position == point) {
                alive = false;
            }
        }

        public void moveUninhibited(Match match) {
            position += direction * speed * Time.seconds;
        }

        /// <summary>
        /// Passes Time.seconds * fadeRate as the step toward zero alpha. Callers treat a true
        /// result as the particle having fully faded.
        /// </summary>
        public bool fadeOut() {
            return GlobalMethods.decreaseTo(ref alpha, 0, Time.seconds * fadeRate); //degrade
        }

        /// <summary>
        /// Expiry happens here instead of in a separate update, so a particle's death is noticed
        /// only when this is called.
        /// </summary>
        public bool checkAlive() {
            if (alive) {
                if (lifeSpan.isOver()) alive = false;
            }
            return alive;
        }

        /// <summary>
        /// Returns true when the particle does not overlap the given sphere.
        /// </summary>
        public bool remove(BoundingSphere boundingSphere) {
            if (!sphere.Intersects(boundingSphere)) {
                return true;
            }
            return false;
        }

        public void draw(SpriteBatch spriteBatch) {
            // alpha / 255 is float division, so it scales the color from fully opaque at 255 to
            // invisible at 0. Drawing about center makes rotation and scale pivot on the circle's
            // middle.
            spriteBatch.Draw(Game1.whiteCircle, position, null, color * (alpha / 255), rotation, center, scale, SpriteEffects.None, 0);
        }
    }
}
