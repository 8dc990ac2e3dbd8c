/*
 * A power-up ball sprite that grows in at screen center, travels and bounces around the match
 * area, and starts a special effect that depends on its type when it touches a paddle. The
 * constructor picks particle colours, load picks the texture and animation cells and leaves the
 * ball finished, and beginSpawn or beginSpawnClient resets it to spawning. Each frame, update
 * grows it during spawning, then moves it during alive in small steps that test paddles and walls.
 * In an online match the host queues a spawn message carrying the direction, and a non-host peer
 * plays only the hit visuals. destroy gives the same hit result without a collision.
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
    public class PowerBall : Sprite
    {
        /// <summary>
        /// update does nothing in finished, and draw then skips the sprite but still draws the
        /// burst particles.
        /// </summary>
        public enum State { spawning, alive, finished }
        /// <summary>
        /// Emitted in a box around the ball on every spawning frame.
        /// </summary>
        public SpawnParticles spawnParticles;
        /// <summary>
        /// Burst emitted once on a paddle hit or destroy, and drawn in every state.
        /// </summary>
        public BurstParticles particles;
        public Texture2D texture;
        /// <summary>
        /// Scale at which growing stops and the ball becomes alive. load sets it to .38.
        /// </summary>
        public float targetScale;
        public BallType ballType;
        public State state;
        /// <summary>
        /// Current animation index and the last valid index. Only lightning gets a maximum above 0,
        /// so every other type loops on index 0.
        /// </summary>
        int animationEnum, maxAnimationEnum;
        Microsoft.Xna.Framework.Color colorOne, colorTwo;


        #region BoundingSphere
        /// <summary>
        /// Backing value for sphere. The getter overwrites its center and radius on every read, so
        /// a value set here only lasts until the next read.
        /// </summary>
        BoundingSphere varSphere;
        public BoundingSphere sphere
        {
            get
            {
                // Rebuilt from the current position and scale on each read, so collisions follow
                // the spawn growth. For example, a scaledWidth of 40 gives a radius of 20.
                varSphere.Center = position.v2tov3();
                varSphere.Radius = scaledWidth / 2;
                return varSphere;
            }
            set { varSphere = value; }
        }
        #endregion

        #region Velocity
        /// <summary>
        /// Per-update displacement: the unit direction times speed times Time.seconds. For example,
        /// a speed of 704 with Time.seconds at 1/60 gives about 11.7 units.
        /// </summary>
        public Vector2 velocity { get { return direction * (speed * Time.seconds); } }
        Vector2 varDirection;
        public Vector2 direction
        {
            get { return varDirection; }
            // A non-zero vector is normalized so that only speed sets the magnitude. Zero is kept
            // as is, because Normalize divides by the length and that length would be zero.
            set
            {
                varDirection = value;
                if (varDirection == Vector2.Zero) { }
                else varDirection.Normalize();
            }
        }
        float varSpeed;
        public float speed
        {
            get { return varSpeed; }
            set { varSpeed = value; }
        }
        #endregion

        /// <summary>
        /// Must run after ScreenDimensions.width is set, because createParticles reads it here,
        /// before load.
        /// </summary>
        public PowerBall(BallType _ballType)
        {
            ballType = _ballType;
            // 11 is one past machine, the last member at index 10, so that value falls back to
            // kinetic. Other out-of-range values are kept and reach the default case in load.
            if ((int)ballType == 11) ballType = BallType.kinetic;
            particles = new BurstParticles();
            createParticles();
        }
        /// <summary>
        /// For each type, the texture is loaded, the sprite is initialized at screen center, and a
        /// one-second animation cell covering the whole texture is added. Lightning instead adds
        /// one cell per atlas frame. The ball ends finished and stays idle until a beginSpawn call.
        /// </summary>
        public void load(ContentManager content)
        {
            maxAnimationEnum = 0;
            switch (ballType)
            {
                case BallType.kinetic: 
                    texture = content.Load<Texture2D>(@"PowerUps\Balls\kineticPowerUpBall");
                initialize(ScreenDimensions.center, Microsoft.Xna.Framework.Color.White, 0, 255, 0, SpriteEffects.None);
                    animator = new Animator();
                    animator.addCell(TimeSpan.FromSeconds(1), 0, 0, texture.Width, texture.Height);
                    break;
                case BallType.fire: 
                    texture = content.Load<Texture2D>(@"PowerUps\Balls\asteroid");
                    initialize(ScreenDimensions.center, Microsoft.Xna.Framework.Color.White, 0, 255, 0, SpriteEffects.None);
                    animator = new Animator();
                    animator.addCell(TimeSpan.FromSeconds(1), 0, 0, texture.Width, texture.Height);
                    break;
                case BallType.ice: 
                    texture = content.Load<Texture2D>(@"PowerUps\Balls\icePowerUp");
                    initialize(ScreenDimensions.center, Microsoft.Xna.Framework.Color.White, 0, 255, 0, SpriteEffects.None);
                    animator = new Animator();
                    animator.addCell(TimeSpan.FromSeconds(1), 0, 0, texture.Width, texture.Height);
                    break;
                case BallType.gum: 
                    texture = content.Load<Texture2D>(@"PowerUps\Balls\lollipopPowerUp"); 
                    initialize(ScreenDimensions.center, Microsoft.Xna.Framework.Color.White, 0, 255, 0, SpriteEffects.None);
                    animator = new Animator();
                    animator.addCell(TimeSpan.FromSeconds(1), 0, 0, texture.Width, texture.Height);
                    break;
                case BallType.lightning: 
                    texture = content.Load<Texture2D>(@"PowerUps\Balls\lightningPowerUp"); 
                    initialize(ScreenDimensions.center, Microsoft.Xna.Framework.Color.White, 0, 255, 0, SpriteEffects.None);
                    animator = new Animator();
                    // getFrames fills the shared static textureAtlas, which the next lines read at
                    // once, so no other getFrames call may come in between.
                    XmlFlashReader.getFrames(@"Content\PowerUps\files\lightningPowerUp.xml");
                    for (int i = 0; i < XmlFlashReader.textureAtlas.subText.Count; i++) animator.addCell(
                        TimeSpan.FromSeconds(.05f), 
                        XmlFlashReader.textureAtlas.subText[i].x, XmlFlashReader.textureAtlas.subText[i].y, 
                        XmlFlashReader.textureAtlas.subText[i].width, XmlFlashReader.textureAtlas.subText[i].height);
                    // For example, 12 atlas frames give indices 0 to 11, and updateSpawned cycles
                    // through them.
                    maxAnimationEnum = XmlFlashReader.textureAtlas.subText.Count - 1;
                    break;
                case BallType.magic: 
                    texture = content.Load<Texture2D>(@"PowerUps\Balls\magicPowerUp");
                    initialize(ScreenDimensions.center, Microsoft.Xna.Framework.Color.White, 0, 255, 0, SpriteEffects.None);
                    animator = new Animator();
                    animator.addCell(TimeSpan.FromSeconds(1), 0, 0, texture.Width, texture.Height);
                    break;
                case BallType.ninja: 
                    texture = content.Load<Texture2D>(@"PowerUps\Balls\shurikenPowerUp"); 
                    initialize(ScreenDimensions.center, Microsoft.Xna.Framework.Color.White, 0, 255, 0, SpriteEffects.None);
                    animator = new Animator();
                    animator.addCell(TimeSpan.FromSeconds(1), 0, 0, texture.Width, texture.Height);
                    break;
                case BallType.cowboy:
                    texture = content.Load<Texture2D>(@"PowerUps\Balls\shooterPowerUp"); 
                    initialize(ScreenDimensions.center, Microsoft.Xna.Framework.Color.White, 0, 255, 0, SpriteEffects.None);
                    animator = new Animator(); 
                    animator.addCell(TimeSpan.FromSeconds(1), 0, 0, texture.Width, texture.Height); 
                    break;
                case BallType.atom:
                    texture = content.Load<Texture2D>(@"PowerUps\Balls\atomPowerUp"); 
                    initialize(ScreenDimensions.center, Microsoft.Xna.Framework.Color.White, 0, 255, 0, SpriteEffects.None);
                    animator = new Animator();
                    animator.addCell(TimeSpan.FromSeconds(1), 0, 0, texture.Width, texture.Height);
                    break;
                case BallType.shadow:
                    texture = content.Load<Texture2D>(@"PowerUps\Balls\shadowPowerUp");
                    initialize(ScreenDimensions.center, Microsoft.Xna.Framework.Color.White, 0, 255, 0, SpriteEffects.None);
                    animator = new Animator();
                    animator.addCell(TimeSpan.FromSeconds(1), 0, 0, texture.Width, texture.Height);
                    break;
                case BallType.machine:
                    texture = content.Load<Texture2D>(@"PowerUps\Balls\machinePowerUp");
                    initialize(ScreenDimensions.center, Microsoft.Xna.Framework.Color.White, 0, 255, 0, SpriteEffects.None);
                    animator = new Animator();
                    animator.addCell(TimeSpan.FromSeconds(1), 0, 0, texture.Width, texture.Height);
                    break;
                default:
                    texture = content.Load<Texture2D>(@"PowerUps\Balls\kineticPowerUpBall"); 
                    initialize(ScreenDimensions.center, Microsoft.Xna.Framework.Color.White, 0, 255, 0, SpriteEffects.None);
                    animator = new Animator();
                    animator.addCell(TimeSpan.FromSeconds(1), 0, 0, texture.Width, texture.Height);
                    break;
            }
            animationEnum = 0;
            animator.enterAnimation(animationEnum);
            targetScale = .38f;
            // Set after initialize, so scaledWidth already reflects the initialized scale.
            sphere = new BoundingSphere(position.v2tov3(), scaledWidth / 2);
            // Speed is 0.55 screen widths per second of Time.seconds. A width of 1280 gives 704.
            speed = ScreenDimensions.width * .55f;
            state = State.finished;
        }
        public void unload()
        {
            // After this, load must run again before the ball is drawn.
            texture.Dispose(); texture = null;
        }
        /// <summary>
        /// Spawn used on an online peer. It takes the direction received from the host rather than
        /// rolling one, and sends no message.
        /// </summary>
        public void beginSpawnClient(Vector2 _direction)
        {
            Music.spawn.play();
            position = ScreenDimensions.center;
            speed = ScreenDimensions.width * .55f;
            direction = _direction;
            state = State.spawning;
            // Starting at scale 0 means the spawning phase grows the ball from nothing.
            scale = 0;
        }
        /// <summary>
        /// Rolls a random launch direction from screen center and, when this is the online host,
        /// queues it so peers can spawn with the same direction.
        /// </summary>
        public void beginSpawn()
        {
            Music.spawn.play();
            position = ScreenDimensions.center;
            speed = ScreenDimensions.width * .55f;
            // Next(0, 100) returns 0 to 99, so values below 50 give an even left or right choice.
            if (Global.random.Next(0, 100) < 50) direction = GlobalMethods.getV2(-1, 0);
            else direction = GlobalMethods.getV2(1, 0);
            // Next(1, 4) - 2 gives -1, 0 or 1. The setter normalizes the result, so (1, 1) becomes
            // about (0.707, 0.707), while (1, 0) stays as it is.
            direction = GlobalMethods.getV2(direction.X, Global.random.Next(1, 4) - 2);
            state = State.spawning;
            scale = 0;

            // The message is queued only after the direction is final. Gum and cowboy queue
            // nothing.
            if (GameStateManager.state == GameStateManager.GameState.online && OnlineMatch.isHost)
            {
                switch (ballType)
                {
                    case BallType.ice: OnlineMatch.addPowerballMessage(OnlineMatch.MessageType.iceBallSpawned, direction); break;
                    case BallType.kinetic: OnlineMatch.addPowerballMessage(OnlineMatch.MessageType.kineticBallSpawned, direction); break;
                    case BallType.fire: OnlineMatch.addPowerballMessage(OnlineMatch.MessageType.fireBallSpawned, direction); break;
                    case BallType.gum: break;
                    case BallType.lightning: OnlineMatch.addPowerballMessage(OnlineMatch.MessageType.lightningBallSpawned, direction); break;
                    case BallType.magic: OnlineMatch.addPowerballMessage(OnlineMatch.MessageType.magicBallSpawned, direction); break;
                    case BallType.ninja: OnlineMatch.addPowerballMessage(OnlineMatch.MessageType.ninjaBallSpawned, direction); break;
                    case BallType.cowboy: break;
                    case BallType.atom: OnlineMatch.addPowerballMessage(OnlineMatch.MessageType.atomBallSpawned, direction); break;
                    case BallType.shadow: OnlineMatch.addPowerballMessage(OnlineMatch.MessageType.shadowBallSpawned, direction); break;
                    case BallType.machine: OnlineMatch.addPowerballMessage(OnlineMatch.MessageType.machineBallSpawned, direction); break;
                }
            }
        }

        public void update(Game1 game1, Match match)
        {
            switch (state)
            {
                case State.spawning: 
                    // Switches to alive in the same update in which the scale reaches targetScale.
                    if (updateSpawning(match)) state = State.alive;
                    break;
                case State.alive: updateSpawned(game1, match);
                    break;
            }
        }
        /// <summary>
        /// Picks two colours by type and builds both particle emitters with them. All eleven types
        /// have a colour pair.
        /// </summary>
        void createParticles()
        {
            switch (ballType)
            {
                case BallType.kinetic: colorOne = Colors.kineticPink(); colorTwo = Colors.darkKineticPink(); break;
                case BallType.fire: colorOne = Microsoft.Xna.Framework.Color.Orange; colorTwo = Microsoft.Xna.Framework.Color.OrangeRed; break;
                case BallType.ice: colorOne = Colors.coolBlue(); colorTwo = Colors.lightBlue(); break;
                case BallType.gum: colorOne = Microsoft.Xna.Framework.Color.Brown; colorTwo = Microsoft.Xna.Framework.Color.Red; break;
                case BallType.magic: colorOne = Microsoft.Xna.Framework.Color.White; colorTwo = Microsoft.Xna.Framework.Color.Red; break;
                case BallType.lightning: colorOne = Microsoft.Xna.Framework.Color.Silver; colorTwo = Microsoft.Xna.Framework.Color.Yellow; break;
                case BallType.cowboy: colorOne = Microsoft.Xna.Framework.Color.White; colorTwo = Microsoft.Xna.Framework.Color.Gray; break;
                case BallType.shadow: colorOne = Colors.purple(); colorTwo = Colors.darkPurple(); break;
                case BallType.machine: colorOne = Colors.coolBlue(); colorTwo = Microsoft.Xna.Framework.Color.Silver; break;
                case BallType.ninja: colorOne = Microsoft.Xna.Framework.Color.DarkGray; colorTwo = Microsoft.Xna.Framework.Color.Silver; break;
                case BallType.atom: colorOne = Microsoft.Xna.Framework.Color.White; colorTwo = Colors.coolBlue(); break;
            }
            spawnParticles = new SpawnParticles();
            
            spawnParticles.initialize(50, TimeSpan.FromSeconds(.01f), 0,
                ScreenDimensions.width * .1f, ScreenDimensions.width * .2f,
                0, ParticleInfo.minScale, ParticleInfo.maxScale,
                colorOne, colorTwo, .5f, 1f, 200, 255);
            particles.initialize(60,
                0, ScreenDimensions.width * .1f, ScreenDimensions.width * .2f,
                0, ParticleInfo.minScale, ParticleInfo.maxScale,
                colorOne, colorTwo, 1, 2, 120, 200);
        }

        /// <summary>
        /// The scale is copied to a local, because a property cannot be passed by ref. It is
        /// written back on both paths so the growth step is kept. It returns true once increaseTo
        /// reports that targetScale has been reached.
        /// </summary>
        bool updateSpawning(Match match)
        {
            float scale = this.scale;
            if (GlobalMethods.increaseTo(ref scale, targetScale, Time.seconds / 2))
            {
                this.scale = scale;
                return true;
            }
            else
            {
                this.scale = scale;
                // While still growing, particles spawn in a box that reaches 80 units past each
                // sprite edge.
                spawnParticles.spawn(
                    DrawLeft() - 80, DrawRight() + 80, 
                    DrawTop() - 80, DrawBottom() + 80,
                    Vector2.Zero, match);
                return false;
            }
        }

        void updateSpawned(Game1 game1, Match match)
        {
            // 360 × seconds / 7 degrees per update gives one full turn per 7 seconds of summed
            // Time.seconds.
            rotation += Microsoft.Xna.Framework.MathHelper.ToRadians(360 * Time.seconds / 7);
            // When a cell finishes, the index advances and wraps to 0 after maxAnimationEnum.
            if (animator.update())
            {
                if (animationEnum < maxAnimationEnum) animationEnum++;
                else animationEnum = 0;
                animator.enterAnimation(animationEnum);
            }
            // Each frame's movement is split into 100 steps of velocity / 100, so a fast ball
            // cannot skip past a paddle between checks. velocity is read again on every step, so a
            // bounce changes the direction of the remaining steps.
            for (int i = 0; i < 100; i++)
            {
                position += velocity / 100;
                for (int j = 0; j < match.paddle.Count; j++)
                {
                    if (checkPaddleCollision(match.paddle[j], match))
                    {
                        state = State.finished;
                        // Setting i to 100 ends the outer loop, while break only leaves the paddle
                        // loop. Together they stop all further movement this frame once the ball
                        // is finished.
                        i = 100;
                        break;
                    }
                }
                if (checkBounds(match))
                {
                    i = 100;
                    break;
                }
            }
        }
        /// <summary>
        /// Reflects the vertical direction at the match's top or bottom bound and the horizontal
        /// direction at the screen's left or right edge, then places the sprite against that edge.
        /// The two axes are tested separately, so a corner hit reflects both. It returns false on
        /// every path.
        /// </summary>
        bool checkBounds(Match match)
        {
            if (DrawTop() < match.topBounds())
            {
                position = GlobalMethods.getV2(position.X, match.topBounds() + scaledDrawCenter.Y);
                direction = GlobalMethods.getV2(direction.X, -direction.Y);
            }
            else if (DrawBottom() > match.bottomBounds())
            {
                position = GlobalMethods.getV2(position.X, match.bottomBounds() - scaledHeight + scaledDrawCenter.Y);
                direction = GlobalMethods.getV2(direction.X, -direction.Y);
            }

            if (DrawLeft() < 0)
            {
                position = GlobalMethods.getV2(0 + scaledDrawCenter.X, position.Y);
                direction = GlobalMethods.getV2(direction.X * -1, direction.Y);
            }
            else if (DrawRight() > ScreenDimensions.width)
            {
                // If scaledDrawCenter equals scaledCenter, this is the width minus the half-width.
                // For example, 1280 − 20 gives 1260.
                position = GlobalMethods.getV2(ScreenDimensions.width + scaledDrawCenter.X - scaledCenter.X * 2, position.Y);
                direction = GlobalMethods.getV2(direction.X * -1, direction.Y);
            }


            return false;
        }
        /// <summary>
        /// Gives the same sound, burst, animations and special as a paddle hit. Unlike
        /// checkPaddleCollision, it neither checks the online role nor changes state.
        /// </summary>
        public void destroy(Paddle paddle, Match match)
        {
            Music.powerBallSound.play();
            particles.spawn(DrawLeft(), scaledWidth, DrawTop(), scaledHeight, 10, direction, match, sphere);
            match.kube[paddle.side].enterAnimation(Kube.KubeAnim.special);
            paddle.animate.enterAnimation(Paddle.Animate.AnimationState.cracking, paddle);

            switch (ballType)
            {
                case BallType.kinetic: match.kineticSpecial.begin(paddle.side); break;
                case BallType.fire: match.fireSpecial.begin(match.ball[0], paddle);
                    // The opponent is paddle[1] for side 0 and paddle[0] otherwise. Kinetic, ice,
                    // atom and machine do not call tryToTrick.
                    if (paddle.side == 0) match.paddle[1].ai.tryToTrick(); else match.paddle[0].ai.tryToTrick();
                    break;
                case BallType.ice: match.iceSpecial.begin(paddle, match.kube[paddle.side]); break;
                case BallType.gum: match.gumSpecial.begin(match, paddle.side);
                     if (paddle.side == 0) match.paddle[1].ai.tryToTrick(); else match.paddle[0].ai.tryToTrick();
                    break;
                case BallType.lightning: match.lightningSpecial.begin(match, paddle.side);
                    if (paddle.side == 0) match.paddle[1].ai.tryToTrick(); else match.paddle[0].ai.tryToTrick();
                    break;
                case BallType.atom: match.atomSpecial.begin(paddle.side); break;
                case BallType.magic: match.magicSpecial.begin(paddle.side);
                    if (paddle.side == 0) match.paddle[1].ai.tryToTrick(); else match.paddle[0].ai.tryToTrick();
                    break;
                case BallType.cowboy:
                    match.cowboySpecial.begin(paddle.side, match, position);
                    if (paddle.side == 0) match.paddle[1].ai.tryToTrick(); else match.paddle[0].ai.tryToTrick();
                    break;
                case BallType.ninja: match.ninjaSpecial.begin(paddle, match, position);
                    if (paddle.side == 0) match.paddle[1].ai.tryToTrick(); else match.paddle[0].ai.tryToTrick();
                    break;
                case BallType.shadow: match.shadowSpecial.begin(paddle.side, match); 
                    if (paddle.side == 0) match.paddle[1].ai.tryToTrick(); else match.paddle[0].ai.tryToTrick();
                    break;
                case BallType.machine: match.machineSpecial.begin(paddle, match); break;
            }
        }
        /// <summary>
        /// Tests the live sphere against the paddle's bounding box. On a hit, the effects play on
        /// every peer, and true tells updateSpawned to finish the ball.
        /// </summary>
        bool checkPaddleCollision(Paddle paddle, Match match)
        {
            if (sphere.Intersects(paddle.bBox))
            {
                Music.powerBallSound.play();
                particles.spawn(DrawLeft(), scaledWidth, DrawTop(), scaledHeight, 10, direction, match, sphere);
                match.kube[paddle.side].enterAnimation(Kube.KubeAnim.special);
                paddle.animate.enterAnimation(Paddle.Animate.AnimationState.cracking, paddle);
                // An online non-host peer stops after the visuals, so only the host or an offline
                // game starts the special.
                if (GameStateManager.state == GameStateManager.GameState.online && !OnlineMatch.isHost) return true;
                switch (ballType)
                {
                    case BallType.kinetic: match.kineticSpecial.begin(paddle.side); break;
                    case BallType.fire: match.fireSpecial.begin(match.ball[0], paddle);
                        if (paddle.side == 0) match.paddle[1].ai.tryToTrick(); else match.paddle[0].ai.tryToTrick();
                        break;
                    case BallType.ice: match.iceSpecial.begin(paddle, match.kube[paddle.side]); break;
                    case BallType.gum: match.gumSpecial.begin(match, paddle.side);
                        if (paddle.side == 0) match.paddle[1].ai.tryToTrick(); else match.paddle[0].ai.tryToTrick();
                        break;
                    case BallType.lightning: match.lightningSpecial.begin(match, paddle.side);
                        if (paddle.side == 0) match.paddle[1].ai.tryToTrick(); else match.paddle[0].ai.tryToTrick();
                        break;
                    case BallType.atom: match.atomSpecial.begin(paddle.side); break;
                    case BallType.magic: match.magicSpecial.begin(paddle.side);
                        if (paddle.side == 0) match.paddle[1].ai.tryToTrick(); else match.paddle[0].ai.tryToTrick();
                        break;
                    case BallType.cowboy:
                        match.cowboySpecial.begin(paddle.side, match, position);
                        if (paddle.side == 0) match.paddle[1].ai.tryToTrick(); else match.paddle[0].ai.tryToTrick();
                        break;
                    case BallType.ninja: match.ninjaSpecial.begin(paddle, match, position);
                        if (paddle.side == 0) match.paddle[1].ai.tryToTrick(); else match.paddle[0].ai.tryToTrick();
                        break;
                    case BallType.shadow: match.shadowSpecial.begin(paddle.side, match);
                        if (paddle.side == 0) match.paddle[1].ai.tryToTrick(); else match.paddle[0].ai.tryToTrick();
                        break;
                    case BallType.machine: match.machineSpecial.begin(paddle, match); break;
                }
                
                return true;
            }
            return false;
        }

        public void draw(SpriteBatch spriteBatch)
        {
            // Burst particles are drawn even after the ball is finished, so a hit burst keeps
            // showing once the sprite is hidden.
            particles.draw(spriteBatch);
            if (state != State.finished) drawFromCenter(spriteBatch, texture);
        }

        /// <summary>
        /// Members are numbered 0 to 10 in this order, and the constructor's remap of 11 depends on
        /// that count.
        /// </summary>
        public enum BallType { kinetic, fire, ice, gum, lightning, magic, ninja, cowboy, atom, shadow, machine }
    }
}
