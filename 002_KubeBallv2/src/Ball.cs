/*
 * Moves and renders the game ball. A spawn phase grows it from scale 0 while it emits particles.
 * After that, each frame moves it in 100 sub-steps: it bounces off the top and bottom bounds,
 * reverses on paddle and kinetic-paddle hits, and each paddle hit adds speed up to maxSpeed. The
 * difficulty flags and the current game state choose the multipliers that fireSpeed, maxSpeed and
 * the per-hit gain use. In the reversing state, SnapShot steps the ball back through recorded
 * positions before normal play resumes. load must run before update or draw, because it creates
 * the animator, particle systems and trail list that those calls use.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using KubeBallv2.Specials;
using DreamLibrary2;

namespace KubeBallv2
{
    /// <summary>
    /// A Sprite whose position, scale and alpha are driven by spawning, sub-stepped movement and
    /// collisions, with the overlay, flame tail, snapshot trail and online copy owned as child
    /// objects.
    /// </summary>
    public class Ball : Sprite
    {
        /// <summary>
        /// Difficulty flags are tested in the order easy, normal, hard by fireSpeed, maxSpeed and
        /// the paddle-hit speed gain, so when several are true the first one in that order wins.
        /// </summary>
        public static bool gameEasyMode = false;
        public static bool gameNormalMode = true;
        public static bool gameHardMode = false;

        /// <summary>
        /// Speed at or above which draw shows the flame tail, and the cap the speed setter applies
        /// in arcade play against an ice or gum CPU kube. For example, a 1280-wide screen in normal
        /// arcade mode gives 1280 * 0.85 * 0.92 ≈ 1001. Any state other than arcade or multiplayer
        /// uses the easy multiplier whatever the flags say.
        /// </summary>
        public static float fireSpeed
        {
            get
            {
                if (GameStateManager.state == GameStateManager.GameState.arcadeMode ||
                    GameStateManager.state == GameStateManager.GameState.multiplayerMode)
                {
                    if (gameEasyMode)
                        return ScreenDimensions.width * 0.85f * gameEasySpeed;
                    else if (gameNormalMode)
                        return ScreenDimensions.width * 0.85f * gameNormalSpeed;
                    else if (gameHardMode)
                        return ScreenDimensions.width * 0.85f * gameHardSpeed;
                    else
                        return ScreenDimensions.width * 0.85f;
                }
                else
                {
                    return ScreenDimensions.width * 0.85f * gameEasySpeed;
                }
            }
        }
        /// <summary>
        /// Upper limit the speed setter clamps every write to. It chooses multipliers the same way
        /// as fireSpeed but starts from 0.95 of the width, e.g. 1280 * 0.95 * 0.8 = 972.8 in easy
        /// mode.
        /// </summary>
        public static float maxSpeed
        {
            get
            {
                if (GameStateManager.state == GameStateManager.GameState.arcadeMode ||
                    GameStateManager.state == GameStateManager.GameState.multiplayerMode)
                {
                    if (gameEasyMode)
                        return ScreenDimensions.width * 0.95f * gameEasySpeed;
                    else if (gameNormalMode)
                        return ScreenDimensions.width * 0.95f * gameNormalSpeed;
                    else if (gameHardMode)
                        return ScreenDimensions.width * 0.95f * gameHardSpeed;
                    else
                        return ScreenDimensions.width * 0.95f;
                }
                else
                {
                    return ScreenDimensions.width * 0.95f * gameEasySpeed;
                }
            }
        }
        /// <summary>
        /// Per-difficulty multipliers for the screen-width fractions; hard leaves them unscaled.
        /// </summary>
        const float gameEasySpeed = 0.8f;
        const float gameNormalSpeed = 0.92f;
        const float gameHardSpeed = 1f;

        public SpawnParticles spawnParticles;
        public BurstParticles hitParticles;
        public BurstParticles shadowParticles;
        public ShadowBallOverlay overlay;
        public FlameTail flameTail;
        public SnapShot snapShot;
        public FakeBall fakeBall;

        public SpawnState spawnState;
        public enum SpawnState
        {
            spawning,
            spawned
        }

        public Texture2D texture;

        /// <summary>
        /// Every read rebuilds the sphere from the current position and half the scaled width, so a
        /// value stored through the setter is replaced at the next read.
        /// </summary>
        public new BoundingSphere sphere
        {
            get
            {
                varSphere.Center = GlobalMethods.v2tov3(position);
                varSphere.Radius = scaledWidth / 2f;
                return varSphere;
            }
            set
            {
                varSphere = value;
            }
        }
        private BoundingSphere varSphere;
        /// <summary>
        /// Displacement for one frame: the unit direction times speed times Time.seconds;
        /// updateSpawned applies it in hundredths.
        /// </summary>
        public Vector2 velocity
        {
            get
            {
                return direction * (speed * Time.seconds);
            }
        }
        public Vector2 direction
        {
            get
            {
                return varDirection;
            }
            // Any nonzero vector is normalized, so speed alone sets the magnitude; a zero vector
            // is stored as it is and leaves velocity at zero.
            set
            {
                varDirection = value;
                if (varDirection == Vector2.Zero)
                {
                    return;

                }
                else
                {
                    varDirection.Normalize();

                    if (Math.Abs(varDirection.Y) > 1)
                        varDirection.Y = varDirection.Y / Math.Abs(varDirection.Y);

                    varDirection.Normalize();
                }
            }
        }
        private Vector2 varDirection;
        public float speed
        {
            get
            {
                return varSpeed;
            }
            // The cap is applied when a value is written, so a later change of difficulty or CPU
            // kube only takes effect at the next write, such as the next paddle hit.
            set
            {
                varSpeed = value;

                if (varSpeed > maxSpeed)
                    varSpeed = maxSpeed;

                if (GameStateManager.state == GameStateManager.GameState.arcadeMode)
                    if (ArcadeMode.cpuType == Kube.KubeType.ice ||
                        ArcadeMode.cpuType == Kube.KubeType.gum)
                    {
                        if (varSpeed > fireSpeed)
                            varSpeed = fireSpeed;
                    }
            }
        }
        private float varSpeed;

        /// <summary>
        /// normal runs movement and effects; reversing hands the ball to SnapShot until
        /// snapShot.update returns true.
        /// </summary>
        public State state;
        public enum State
        {
            normal,
            reversing
        }

        /// <summary>
        /// Smoothed copy of the position received in online play. Each update closes 40% of the gap
        /// to OnlineMatch.lastBallPos, so a 100-pixel gap becomes 60, then 36.
        /// </summary>
        public class FakeBall // helper class for online play
        {
            private Vector2 direction;

            public Vector2 position;
            private float speed;

            /// <summary>
            /// Snaps to the real ball and clears motion; startSpawn calls it so each serve starts
            /// smoothing from the centre.
            /// </summary>
            public void spawn(Ball ball)
            {
                position = ball.position;
                direction = Vector2.Zero;
                speed = 0;
            }
            public void update(Ball ball)
            {
                float lerpAmount = 0.4f;

                if (GameStateManager.state == GameStateManager.GameState.online)
                {
                    if (OnlineMatch.roundTripTime < TimeSpan.FromSeconds(0.04))
                    {
                        // ok its fast
                        lerpAmount = 0.4f;
                    }
                    else if (OnlineMatch.roundTripTime < TimeSpan.FromSeconds(0.1))
                    {
                        lerpAmount = 0.4f;
                    }
                    else if (OnlineMatch.roundTripTime <= TimeSpan.FromSeconds(0.2))
                    {
                        lerpAmount = 0.4f;
                    }
                    else
                    {
                        lerpAmount = 0.4f;
                    }
                }

                // Moves only once a position has been received; until then it stays where spawn
                // left it.
                if (OnlineMatch.lastBallPos != null)
                {
                    direction = OnlineMatch.lastBallPos.Value - position;
                    if (direction != Vector2.Zero)
                        direction.Normalize();

                    position = Vector2.Lerp(position, OnlineMatch.lastBallPos.Value, lerpAmount);
                }
            }

            /// <summary>
            /// Borrows the real ball's texture, current animation cell, draw centre and scale;
            /// alpha in 0–255 is turned into a 0–1 colour multiplier.
            /// </summary>
            public void draw(SpriteBatch spriteBatch, Ball ball)
            {
                spriteBatch.Draw(ball.texture, position, ball.animator.source,
                    ball.color * (ball.alpha / 255.0f), ball.rotation,
                    ball.animator.DrawCenter(), ball.scale, ball.effects, 0);
            }
        }

        /// <summary>
        /// Creates only the child objects; the particle systems, texture and animator are built in
        /// load.
        /// </summary>
        public Ball()
        {
            snapShot = new SnapShot();
            overlay = new ShadowBallOverlay();
            flameTail = new FlameTail();
            fakeBall = new FakeBall();
        }

        public void load(ContentManager content)
        {
            texture = content.Load<Texture2D>(@"Balls\racketBallv3");

            // Cells are 178x180 with a centred origin. Cell 0 is returned to by updateAnimation,
            // and cell 1 is entered on a paddle hit.
            animator = new Animator();
            animator.addCell(TimeSpan.FromSeconds(0.3f), 0, 0, 178, 180, 178f / 2f, 180f / 2f);
            animator.addCell(TimeSpan.FromSeconds(0.5f), 184, 0, 178, 180, 178f / 2f, 180f / 2f);
            animator.addCell(TimeSpan.FromSeconds(1f), 368, 0, 178, 180, 178f / 2f, 180f / 2f);
            animator.addCell(TimeSpan.FromSeconds(1f), 368, 0, 178, 180, 178f / 2f, 180f / 2f);

            sphere = new BoundingSphere(GlobalMethods.v2tov3(position), scaledWidth / 2f);
            speed = ScreenDimensions.width * 0.3f;

            // Centres the ball, picks a serve direction and starts spawning at scale 0.
            startSpawn();

            overlay = new ShadowBallOverlay();
            flameTail.load(content);

            spawnParticles = new SpawnParticles();
            spawnParticles.initialize(50, TimeSpan.FromSeconds(0.02f), 0, ScreenDimensions.width * 0.1f, ScreenDimensions.width * 0.2f, 0f, ParticleInfo.minScale, ParticleInfo.maxScale,
                                       Color.Orange, Color.Yellow, 0.5f, 1f, 200f, 255f);

            hitParticles = new BurstParticles();
            hitParticles.initialize(60, MathHelper.ToRadians(45f), ScreenDimensions.width * 0.1f, ScreenDimensions.width * 0.2f, 0f, ParticleInfo.minScale, ParticleInfo.maxScale,
                                     Color.Orange, Colors.ninjaOrange(), 1f, 1.5f, 200f, 250f);
            shadowParticles = new BurstParticles();
            shadowParticles.initialize(60, MathHelper.ToRadians(45f), ScreenDimensions.width * 0.1f, ScreenDimensions.width * 0.2f, 0f, ParticleInfo.minScale, ParticleInfo.maxScale,
                         Colors.purple(), Colors.darkPurple(), 1f, 1.5f, 200f, 250f);

            // Creates the trail list and rewind particles that update and draw use on every frame.
            snapShot.load(content, scale, this);

            state = State.normal;
        }
        /// <summary>
        /// Gives the overlay the same position, colour, rotation, alpha, scale and effects as the
        /// ball.
        /// </summary>
        public override void initialize(Vector2 _position, Color _color, float _rotation, float _alpha, float _scale, SpriteEffects _effects)
        {
            base.initialize(_position, _color, _rotation, _alpha, _scale, _effects);
            overlay.initialize(_position, _color, _rotation, _alpha, _scale, _effects);
        }
        /// <summary>
        /// Clears the recorded trail, leaves rewind and hides the overlay; it does not respawn the
        /// ball.
        /// </summary>
        public void reset()
        {
            snapShot.reset();
            state = State.normal;
            overlay.reset();
        }
        /// <summary>
        /// The ball is centred before snapShot.enter points playback at the newest recorded copy.
        /// From then on, update passes control to snapShot.update.
        /// </summary>
        public void enterTimeRewind()
        {
            Music.rewind.play();
            position = ScreenDimensions.center;
            snapShot.enter();
            state = State.reversing;
        }
        /// <summary>
        /// Disposes the ball and flame textures, so load must run again before anything is drawn.
        /// </summary>
        public void unload()
        {
            texture.Dispose();
            texture = null;

            flameTail.unload();
        }

        public void startSpawn()
        {
            overlay.reset();
            position = ScreenDimensions.center;
            // Serves left or right with even odds.
            if (Global.random.Next(0, 100) < 50)
                direction = GlobalMethods.getV2(-1, 0);
            else
                direction = GlobalMethods.getV2(1, 0);

            // Y = (k − 1) * r, where k is 0, 1 or 2 and r is in [0, 1), so a third of serves start
            // flat. For example, k = 2 and r = 0.5 give (±1, 0.5), which the setter normalizes to
            // about (±0.894, 0.447).
            direction = GlobalMethods.getV2(direction.X, ((float)Global.random.Next(0, 3) - 1) * (float)Global.random.NextDouble());
            speed = ScreenDimensions.width * 0.3f;

            state = State.normal;
            spawnState = SpawnState.spawning;
            alpha = 255;
            // Starting at scale 0 lets updateSpawning grow the ball visibly to its play scale of
            // 0.43.
            scale = 0;

            fakeBall.spawn(this);
        }

        public new void update(Game1 game1, Match match)
        {
            switch (state)
            {
                case State.normal:

                    switch (spawnState)
                    {
                        case SpawnState.spawning:
                            if (updateSpawning(match) == true)
                                spawnState = SpawnState.spawned;
                            break;

                        case SpawnState.spawned:
                            updateSpawned(game1, match);
                            break;
                    }

                    // Effects update during spawning as well, so particles from the last rally
                    // keep fading.
                    overlay.update(this);
                    
                    spawnParticles.updateToPoint(match, position);
                    spawnParticles.fade();

                    flameTail.particles.updateWithoutGravity(match);
                    flameTail.update(this);
                    flameTail.particles.fade();

                    hitParticles.update(match);
                    hitParticles.fade();

                    shadowParticles.update(match);
                    shadowParticles.fade();

                    // Records a ghost copy whenever the snapshot timer fires; this happens only in
                    // the normal state, so playback never records itself.
                    snapShot.set(this);
                    break;

                case State.reversing:
                    if (snapShot.update(match, this) == true)
                        state = State.normal;
                    break;
            }

            // Rewind particles update in both states, so they keep moving after play resumes.
            snapShot.particles.update(match);

            fakeBall.update(this);
        }
        /// <summary>
        /// The spawn sound is played on every call until spawning ends. Scale goes through a local
        /// because a property cannot be passed by ref. It rises by Time.seconds per call until it
        /// reaches 0.43, and then true is returned.
        /// </summary>
        private bool updateSpawning(Match match)
        {
            Music.spawn.play();
            float scale_temp = scale;
            if (GlobalMethods.increaseTo(ref scale_temp, 0.43f, Time.seconds) == true)
            {
                scale = scale_temp;

                return true; // ball has finished spawning
            }
            else
            {
                // spawn particles
                spawnParticles.spawn(DrawLeft() - 80, DrawRight() + 80, DrawTop() - 80, DrawBottom() + 80, GlobalMethods.getV2(0, 1), match);

                scale = scale_temp;

                return false;
            }
        }
        /// <summary>
        /// Each paddle is checked once before moving, so a paddle that moved into a resting ball is
        /// still detected.
        /// </summary>
        private void updateSpawned(Game1 game1, Match match)
        {
            for (int i = 0; i < match.paddle.Count; i++)
            {
                checkPaddleCollision(match.paddle[i], match, game1);
            }

            // Movement is split into 100 sub-steps of velocity/100 so a fast ball cannot pass
            // through a thin paddle. Stepping stops early on a paddle hit, a bound hit or a
            // kinetic paddle hit.
            for (int i = 0; i < 100; i++)
            {
                // A direction with |X| below 0.5 is forced to X = ±1 and renormalized, so rallies
                // never turn near-vertical. For example, (0.3, 0.95) becomes (1, 0.95), then about
                // (0.725, 0.689). One pass is enough, because |Y| ≤ 1 leaves X ≥ 0.707.
                while (Math.Abs(direction.X) < 0.5)
                {
                    if (direction.X < 0)
                    {
                        direction = GlobalMethods.getV2(-1, direction.Y);
                    }
                    else
                    {
                        direction = GlobalMethods.getV2(1, direction.Y);
                    }
                }

                position += velocity / 100;

                for (int n = 0; n < match.paddle.Count; n++)
                    if (checkPaddleCollision(match.paddle[n], match, game1) == true)
                    {
                        // Setting i to 100 and breaking ends both the paddle loop and the sub-step
                        // loop.
                        i = 100;
                        break;
                    }

                if (checkBounds(match) == true) // if ball is out of screen
                {
                    i = 100;
                    break;
                }

                if (checkKineticPaddleCollision(game1, match) == true)
                    break;
            }

            updateAnimation();
        }
        /// <summary>
        /// When the current cell's time runs out, the ball returns to cell 0, so the hit frame
        /// shows only briefly.
        /// </summary>
        private void updateAnimation()
        {
            if (animator.update() == true)
            {
                animator.enterAnimation(0);
            }
        }
        /// <summary>
        /// Only ever raises the speed, to fireSpeed; the setter still applies its caps.
        /// </summary>
        public void setOnFireSpeed()
        {
            if (speed < fireSpeed)
                speed = fireSpeed;
        }

        /// <summary>
        /// On touching the top or bottom bound, emits particles along that edge (the shadow colours
        /// while the overlay is alive), pulses the overlay, puts the ball back inside and flips Y.
        /// </summary>
        private bool checkBounds(Match match)
        {
            if (DrawTop() < match.topBounds())
            {
                if (overlay.isAlive == true)
                    shadowParticles.spawn(DrawLeft(), scaledWidth, (float)match.topBounds(), 1f, 5f, direction, match);
                else
                    hitParticles.spawn(DrawLeft(), scaledWidth, (float)match.topBounds(), 1f, 5f, direction, match);

                overlay.hitSurface();

                // Places the ball's top edge exactly on the top bound.
                position = GlobalMethods.getV2(position.X, match.topBounds() + scaledDrawCenter.Y);
                direction = GlobalMethods.getV2(direction.X, -direction.Y);

                // If the ball still overlaps a paddle after the flip, it is sent straight away
                // horizontally: away to the left for paddle list index 0 and to the right for
                // index 1. The index, not paddle.side, decides.
                for (int i = 0; i < match.paddle.Count; i++)
                {
                    if (sphere.Intersects(match.paddle[i].bBox))
                    {
                        switch (i)
                        {
                            case 0:
                                direction = GlobalMethods.getV2(-1, 0);
                                break;

                            case 1:
                                direction = GlobalMethods.getV2(1, 0);
                                break;
                        }
                    }
                }
            }
            else if (DrawBottom() > match.bottomBounds())
            {
                if (overlay.isAlive == true)
                    shadowParticles.spawn(DrawLeft(), scaledWidth, (float)match.bottomBounds(), 1f, 5f, direction, match);
                else
                    hitParticles.spawn(DrawLeft(), scaledWidth, (float)match.bottomBounds(), 1f, 5f, direction, match);

                overlay.hitSurface();
                
                // bottomBounds − scaledHeight + drawCenter.Y puts the ball's bottom edge exactly
                // on the bound.
                position = GlobalMethods.getV2(position.X, match.bottomBounds() - scaledHeight + scaledDrawCenter.Y);
                direction = GlobalMethods.getV2(direction.X, -direction.Y);

                for (int i = 0; i < match.paddle.Count; i++)
                {
                    if (sphere.Intersects(match.paddle[i].bBox))
                    {
                        switch (i)
                        {
                            case 0:
                                direction = GlobalMethods.getV2(-1, 0);
                                break;

                            case 1:
                                direction = GlobalMethods.getV2(1, 0);
                                break;
                        }
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// On contact, plays the hit sound and vibrates the controller unless the paddle is AI. It
        /// emits particles from the ball's left edge for side 0 and its right edge for side 1, then
        /// notifies the ninja, ice, magic and gum specials, the AI and the kube animations.
        /// </summary>
        private bool checkPaddleCollision(Paddle paddle, Match match, Game1 game1)
        {
            if (sphere.Intersects(paddle.bBox))
            {
                Music.ballHit.play();

                if (paddle.controlType != Paddle.ControlType.ai)
                    game1.input.setVibration(paddle.side, Vibration.mediumPower);

                switch (paddle.side)
                {
                    case 0:
                        if (overlay.isAlive == true)
                            shadowParticles.spawn(DrawLeft(), 1f, DrawTop(), scaledHeight, 5f, direction, match);
                        else
                            hitParticles.spawn(DrawLeft(), 1f, DrawTop(), scaledHeight, 5f, direction, match);
                        break;
                    case 1:
                        if (overlay.isAlive == true)
                            shadowParticles.spawn(DrawRight(), 1f, DrawTop(), scaledHeight, 5f, direction, match);
                        else
                            hitParticles.spawn(DrawRight(), 1f, DrawTop(), scaledHeight, 5f, direction, match);
                        break;
                }
                match.ninjaSpecial.shootPellet(paddle);
                match.iceSpecial.takeHit(paddle.side);
                overlay.hitSurface();

                animator.enterAnimation(1);

                paddle.ai.decreaseHits(paddle);

                match.kube[paddle.side].enterAnimation(Kube.KubeAnim.hit);
                paddle.animate.enterAnimation(Paddle.Animate.AnimationState.cracking, paddle);

                // Steps back along velocity in hundredths until there is no overlap, so the ball
                // is clear of the paddle before X is flipped.
                while (sphere.Intersects(paddle.bBox))
                {
                    position -= velocity * 0.01f;
                }

                direction = GlobalMethods.getV2(-direction.X, direction.Y);

                if (GameStateManager.state == GameStateManager.GameState.arcadeMode ||
                    GameStateManager.state == GameStateManager.GameState.multiplayerMode)
                {
                    // Each hit adds width * multiplier / 25, e.g. 1280 * 0.92 / 25 ≈ 47.1 in
                    // normal mode, until the setter's cap stops further growth.
                    if (gameEasyMode)
                        speed += ScreenDimensions.width * gameEasySpeed / 25f;
                    else if (gameNormalMode)
                        speed += ScreenDimensions.width * gameNormalSpeed / 25f;
                    else if (gameHardMode)
                        speed += ScreenDimensions.width * gameHardSpeed / 25f;
                    else
                        speed += ScreenDimensions.width * gameHardSpeed / 25f;
                }
                else
                {
                    speed += ScreenDimensions.width * gameEasySpeed / 25f;
                }

                // A ball wholly above collisionTop or below collisionBottom hit an end of the
                // paddle and only flips Y. Otherwise Y comes from solveY on the ball and paddle
                // heights.
                if (DrawBottom() < paddle.collisionTop)
                {
                    direction = GlobalMethods.getV2(direction.X, -direction.Y);
                }
                else if (DrawTop() > paddle.collisionBottom)
                {
                    direction = GlobalMethods.getV2(direction.X, -direction.Y);
                }
                else
                {
                    // Calling checkBounds here also corrects any overlap with a bound before the
                    // angle is chosen.
                    if (checkBounds(match) == true)
                    {
                        direction = GlobalMethods.getV2(direction.X, 0);
                    }
                    else
                        direction = GlobalMethods.getV2(direction.X, solveY(position.Y, paddle.position.Y));
                }

                match.magicSpecial.spawn(this, paddle.side, match.kube[paddle.side]);

                // The gum special receives match.ball[0], not necessarily this instance.
                match.gumSpecial.stick(paddle, match.ball[0]);

                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Only the first kinetic paddle hit is handled. It backs the ball out in hundredths of
        /// velocity, reverses X, takes Y from solveY against that paddle and breaks it. Returning
        /// true stops sub-stepping for the frame.
        /// </summary>
        private bool checkKineticPaddleCollision(Game1 game1, Match match)
        {
            for (int i = 0; i < match.kineticSpecial.paddle.Count; i++)
            {
                if (match.kineticSpecial.paddle[i].doesBallHit(game1, this, match) == true)
                {
                    while (match.kineticSpecial.paddle[i].doesBallHit(game1, this, match))
                    {
                        position -= velocity / 100;
                    }

                    direction = GlobalMethods.getV2(-direction.X, solveY(position.Y, match.kineticSpecial.paddle[i].position.Y));

                    match.kineticSpecial.paddle[i].breakPaddle(this, match);

                    Music.ballHit.play();

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Scales both values below 1 by repeated division by 10, with one divisor for both, then
        /// returns 9.5 times their difference as a vertical component. E.g. 360 and 300 become
        /// 0.36 and 0.30, giving 0.57; 95 against 105 become 0.095 and 0.105.
        /// </summary>
        private float solveY(float a, float b)
        {
            while (Math.Abs(a) > 1 || Math.Abs(b) > 1)
            {
                a = a / 10;
                b = b / 10;
            }

            return 9.5f * (a - b);
        }

        /// <summary>
        /// Particles are drawn first so the ball covers them. The flame shows only at or above
        /// fireSpeed and while the gum special is not stuck. The texture argument is used rather
        /// than the loaded field.
        /// </summary>
        public void draw(SpriteBatch spriteBatch, Texture2D texture, Match match)
        {
            spawnParticles.draw(spriteBatch);
            shadowParticles.draw(spriteBatch);
            snapShot.particles.draw(spriteBatch);
            hitParticles.draw(spriteBatch);

            if (speed >= fireSpeed)
                if (match.gumSpecial.state != GumSpecial.State.stuck)
                    flameTail.draw(spriteBatch);

            switch (state)
            {
                case State.normal:
                    if (GameStateManager.state != GameStateManager.GameState.online)
                        drawFromCenter(spriteBatch, texture);
                    else
                    {
                        if (OnlineMatch.isHost == true)
                            drawFromCenter(spriteBatch, texture);
                        else
                            if (OnlineMatch.isHost == false)
                            {
                                drawFromCenter(spriteBatch, texture);
                            }
                    }

                    overlay.drawFromCenter(spriteBatch, texture);
        
                    break;

                // During rewind only the current ghost copy is drawn, not the ball or the overlay.
                case State.reversing:
                    snapShot.draw(spriteBatch, texture);
                    break;
            }
        }
    }
}
