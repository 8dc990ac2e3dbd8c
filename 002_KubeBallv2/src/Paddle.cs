/*
 * Defines the game's paddle sprite. At construction it decides whether a human or the nested
 * ArtificialIntelligence drives it. Each update moves it from that source, then advances its
 * Animate state machine and lets a FakePaddle trail behind it. Every movement path follows one
 * pattern: shift Y by the frame's speed, clamp against the match's top and bottom bounds, then
 * creep back in hundredths of a step until the paddle no longer overlaps a ball. Collision edges
 * come from animation cell 0 scaled by the sprite scale. load must run before update, because it
 * creates the animator that the edges, Animate and the bounds checks all read.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using DreamLibrary2;

namespace KubeBallv2
{
    /// <summary>
    /// A Sprite that owns its own input handling, AI, fade and crack animation, and trailing ghost
    /// copy. The Match passed into update supplies bounds, balls and the specials that movement and
    /// button presses act on.
    /// </summary>
    public class Paddle : Sprite
    {
        /// <summary>
        /// When true, the speed getter returns only 40% of the normal per-frame distance.
        /// resetMatch and load clear it.
        /// </summary>
        public bool isFrozen;
        public static float paddleScale = .55f;

        /// <summary>
        /// new ControlType() yields the enum's first member, player. A game state that the
        /// constructor's switch does not list therefore leaves the paddle human-controlled.
        /// </summary>
        public ControlType controlType = new ControlType();

        public ArtificialIntelligence ai;
        public enum ControlType
        {
            player,
            ai
        }

        /// <summary>
        /// A lagging copy of the paddle's position that eases toward the real one each update. load
        /// replaces it and snaps it to the current position.
        /// </summary>
        public FakePaddle fakePaddle;

        /// <summary>
        /// Animation and texture
        /// </summary>
        public Texture2D texture;
        /// <summary>
        /// Besides choosing the left or right role, side is the player index passed to controller
        /// lookups, to lightningSpecial.yModifier and to iceSpecial.takeHit.
        /// </summary>
        public int side;// 0 = left, 1 = right
        private float varSpeed;
        /// <summary>
        /// Reading speed gives the distance for this frame, not a rate: the stored value is
        /// multiplied by Time.seconds, and by a further 0.4 when frozen. With speed set to a screen
        /// height of 720 and Time.seconds at 1/60, one step is 12 units, or 4.8 when frozen.
        /// Writing stores the raw per-second value.
        /// </summary>
        public float speed
        {
            get
            {
                if (isFrozen) return varSpeed * Time.seconds * .4f;
                return varSpeed * Time.seconds;
            }
            set
            {
                varSpeed = value;
            }
        }
        public Animate animate;
        /// <summary>
        /// Left edge is position minus the scaled draw origin of cell 0. The right edge adds twice
        /// the scaled cell centre, which is the full cell width. The edges always use cell 0,
        /// whatever frame is showing.
        /// </summary>
        public float collisionLeft { get { return position.X - (scale * animator.getCell(0).DrawCenter().X); } }
        public float collisionRight { get { return position.X - (scale * animator.getCell(0).DrawCenter().X) + (scale * (animator.getCell(0).Center().X * 2)); } }
        /// <summary>
        /// Top and bottom are built the same way as left and right, on the Y axis.
        /// checkTopCollision and checkBottomCollision invert these formulas to put the paddle
        /// exactly on a bound.
        /// </summary>
        public float collisionTop { get { return position.Y - (scale * animator.getCell(0).DrawCenter().Y); } }
        public float collisionBottom { get { return position.Y - (scale * animator.getCell(0).DrawCenter().Y) + (scale * (animator.getCell(0).Center().Y * 2)); } }
        private BoundingBox varBBox;
        /// <summary>
        /// Each read rebuilds the cached box in place from the four edge properties, so the box
        /// always reflects the current position. Nothing needs to update it after a move.
        /// </summary>
        public BoundingBox bBox { get { GlobalMethods.moveBox(collisionLeft, collisionRight, collisionTop, collisionBottom, ref varBBox); return varBBox; } }

        /// <summary>
        /// Percentage chance, out of 100, that a human press of the action button passes a hit to
        /// iceSpecial (see breakIce).
        /// </summary>
        private float breakChance = 25;



        /// <summary>
        /// Sets the paddle to move one screen height per second and creates its AI even for human
        /// paddles, since update may route to it. In arcade mode side 0 is the human and side 1 the
        /// AI. Multiplayer and online make both sides players.
        /// </summary>
        public Paddle(int _side)
        {
            fakePaddle = new FakePaddle();
            side = _side;
            animate = new Animate();
            speed = ScreenDimensions.height;

            ai = new ArtificialIntelligence();

            switch (GameStateManager.state)
            {
                case GameStateManager.GameState.arcadeMode:
                    if (side == 0) this.controlType = ControlType.player;
                    else this.controlType = ControlType.ai; 
                    break;
                case GameStateManager.GameState.multiplayerMode:
                    this.controlType = ControlType.player; 
                    break;


                case GameStateManager.GameState.online:
                    this.controlType = ControlType.player;
                    break;
            }
        }

        /// <summary>
        /// Must run before update or draw. It creates the animator whose cell 0 defines the
        /// collision box, registers three cells, and starts the normal animation. It also
        /// re-creates the FakePaddle at the current position, so position should already be set so
        /// the ghost does not slide in from elsewhere.
        /// </summary>
        public void load(ContentManager content)
        {
            texture = content.Load<Texture2D>("Paddles\\kineticPaddle2");
            animator = new Animator();
            animator.addCell(TimeSpan.FromSeconds(.12f), 44, 46, 32, 283, 16, 141);
            animator.addCell(TimeSpan.FromSeconds(.12f), 108, 9, 44, 344, 22, 172);
            animator.addCell(TimeSpan.FromSeconds(.12f), 165, 0, 76, 377, 38, 188);
            animate.enterAnimation(Animate.AnimationState.normal, this);
            isFrozen = false;
            fakePaddle = new FakePaddle();
            fakePaddle.set(this.position);
        }
        /// <summary>
        /// Disposes the texture and drops the reference. load has to run again before the paddle is
        /// drawn.
        /// </summary>
        public void unload()
        {
            texture.Dispose();
            texture = null;
        }

        public void resetMatch()
        {
            isFrozen = false;
        }
        /// <summary>
        /// Movement happens first, so that animate and fakePaddle see this frame's final position.
        /// The bool from animate.update is not used here.
        /// </summary>
        public void update(Game1 game1, Match match)
        {
            switch (controlType)
            {
                case ControlType.player: updateInput(game1, match); break;
                case ControlType.ai: ai.update(game1, match, this); break;
            }
            
             //animate update

            animate.update(this);
            fakePaddle.update(this);
        }
        /// <summary>
        /// Online, the host drives side 1 from the packet data in FromClientPaddle, and its own
        /// side 0 falls through to local input. On a non-host machine the method returns at once,
        /// so no paddle moves through this path there. Offline, the platform picks the input
        /// reader, and the wp7 case does nothing.
        /// </summary>
        private void updateInput(Game1 game1, Match match)
        {
            if (GameStateManager.state == GameStateManager.GameState.online)
            {
                if (OnlineMatch.isHost)
                {
                    if (side == 1)
                    {
                        updateInput_Client(game1, match);
                        return;
                    }
                }
                else return;
            }

            switch(SystemInfo.state)
            {
                case SystemInfo.State.pc:
                    updateInput_Keyboard(game1, match, game1.input);
                    break;
                case SystemInfo.State.wp7:
                    break;
                case SystemInfo.State.xbox:
                    updateInput_Xbox(game1, match, game1.input);
                    break;
            }
            

        }
        /// <summary>
        /// A press of Enter or A counts as an action: it rolls breakIce and then fires the gum
        /// special. Up/W is tested first, so holding both directions moves up. The step is speed
        /// scaled by the lightning special's modifier for this side.
        /// </summary>
        private void updateInput_Keyboard(Game1 game1, Match match, Input input)
        {
            if (input.pressKey(Microsoft.Xna.Framework.Input.Keys.Enter) || input.pressKey(Microsoft.Xna.Framework.Input.Keys.A))
            {
                breakIce(match);
                match.gumSpecial.fire(this, match);
            }


            
            //move up
            if ((input.keys.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Up) ||
                input.keys.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.W)))
            {
                position = GlobalMethods.getV2(position.X, position.Y - (speed * match.lightningSpecial.yModifier(side)));


                // Both bound checks are called for their side effect of pulling the paddle back
                // inside the field. Their results are not needed, hence the empty bodies.
                if (checkTopCollision(match))
                {
                }
                if (checkBottomCollision(match))
                {
                }

                //move away from ball
                for (int i = 0; i < match.ball.Count; i++)
                {
                    if (checkBallCollision(match.ball[i]))
                    {
                        while (bBox.Intersects(match.ball[i].sphere))
                        {
                            position = GlobalMethods.getV2(position.X, position.Y + (speed * match.lightningSpecial.yModifier(side) / 100));
                        }
                    }
                }
            }

            //move down
            else if (input.keys.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Down) ||
                input.keys.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.S))
            {
                // Mirror of the upward case: a positive Y step moves down the screen, and the ball
                // back-off subtracts.
                position = GlobalMethods.getV2(position.X, position.Y + (speed * match.lightningSpecial.yModifier(side)));

                if (checkBottomCollision(match))
                {
                }
                if (checkTopCollision(match))
                {
                }

                //move away from ball
                for (int i = 0; i < match.ball.Count; i++)
                {
                    if (checkBallCollision(match.ball[i]))
                    {
                        while (bBox.Intersects(match.ball[i].sphere))
                        {
                            position = GlobalMethods.getV2(position.X, position.Y - (speed * match.lightningSpecial.yModifier(side) / 100));
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Buttons and sticks are read from the controller indexed by side, so each side listens to
        /// its own pad. D-pad input takes priority over the thumbstick, and up over down, through
        /// the else-if chain.
        /// </summary>
        private void updateInput_Xbox(Game1 game1, Match match, Input input)
        {
            if (input.pressButton(Microsoft.Xna.Framework.Input.Buttons.A, side))
            {
                 breakIce(match);
                match.gumSpecial.fire(this, match);
            }


            if (input.holdButton(Microsoft.Xna.Framework.Input.Buttons.DPadUp, side))
            {
                position = GlobalMethods.getV2(position.X, position.Y - (speed * match.lightningSpecial.yModifier(side)));


                if (checkTopCollision(match))
                {
                }
                if (checkBottomCollision(match))
                {
                }

                //move away from ball
                for (int i = 0; i < match.ball.Count; i++)
                {
                    if (checkBallCollision(match.ball[i]))
                    {
                        while (bBox.Intersects(match.ball[i].sphere))
                        {
                            position = GlobalMethods.getV2(position.X, position.Y + (speed * match.lightningSpecial.yModifier(side)/100));
                        }
                    }
                }
            }
            else if (input.holdUp(side))
            {
                // Thumbstick Y is positive when pushed up, so subtracting it from position.Y moves
                // the paddle up the screen. The step scales with how far the stick is pushed. At
                // half deflection the paddle moves half of speed.
                position = GlobalMethods.getV2(position.X, position.Y - (input.controller[side].pad.ThumbSticks.Left.Y * speed * match.lightningSpecial.yModifier(side)));


                if (checkTopCollision(match))
                {
                }
                if (checkBottomCollision(match))
                {
                }

                //move away from ball
                for (int i = 0; i < match.ball.Count; i++)
                {
                    if (checkBallCollision(match.ball[i]))
                    {
                        while (bBox.Intersects(match.ball[i].sphere))
                        {
                            position = GlobalMethods.getV2(position.X, position.Y + (input.controller[side].pad.ThumbSticks.Left.Y * speed * match.lightningSpecial.yModifier(side) / 100));
                        }
                    }
                }
            }



            else if (input.holdButton(Microsoft.Xna.Framework.Input.Buttons.DPadDown, side))
            {
                position = GlobalMethods.getV2(position.X, position.Y + (speed * match.lightningSpecial.yModifier(side)));

                if (checkBottomCollision(match))
                {
                }
                if (checkTopCollision(match))
                {
                }

                //move away from ball
                for (int i = 0; i < match.ball.Count; i++)
                {
                    if (checkBallCollision(match.ball[i]))
                    {
                        while (bBox.Intersects(match.ball[i].sphere))
                        {
                            position = GlobalMethods.getV2(position.X, position.Y - (speed * match.lightningSpecial.yModifier(side) / 100));
                        }
                    }
                }
            }
            else if (input.holdDown(side))
            {
                // On a downward push the stick's Y is negative, so the same subtraction moves the
                // paddle down. The back-off adds the same negative term, which moves it back up.
                position = GlobalMethods.getV2(position.X, position.Y - (input.controller[side].pad.ThumbSticks.Left.Y * speed * match.lightningSpecial.yModifier(side)));

                if (checkBottomCollision(match))
                {
                }
                if (checkTopCollision(match))
                {
                }

                //move away from ball
                for (int i = 0; i < match.ball.Count; i++)
                {
                    if (checkBallCollision(match.ball[i]))
                    {
                        while (bBox.Intersects(match.ball[i].sphere))
                        {
                            position = GlobalMethods.getV2(position.X, position.Y + (input.controller[side].pad.ThumbSticks.Left.Y * speed * match.lightningSpecial.yModifier(side) / 100));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Runs only on the host, for side 1, using the stick and button state last received into
        /// FromClientPaddle. A positive Y moves up and a negative Y moves down, by the same formula
        /// as the local thumbstick. A Y of exactly zero leaves the paddle still.
        /// </summary>
        private void updateInput_Client(Game1 game1, Match match)
        {
            if (FromClientPaddle.pressedA)
            {
                breakIce(match);
                match.gumSpecial.fire(this, match);
            }

            //up
            if (FromClientPaddle.leftThumbStick.Y > 0)
            {
                position = GlobalMethods.getV2(position.X, position.Y - (FromClientPaddle.leftThumbStick.Y * speed * match.lightningSpecial.yModifier(side)));


                if (checkTopCollision(match))
                {
                }
                if (checkBottomCollision(match))
                {
                }

                //move away from ball
                for (int i = 0; i < match.ball.Count; i++)
                {
                    if (checkBallCollision(match.ball[i]))
                    {
                        while (bBox.Intersects(match.ball[i].sphere))
                        {
                            position = GlobalMethods.getV2(position.X, position.Y + (FromClientPaddle.leftThumbStick.Y * speed * match.lightningSpecial.yModifier(side) / 100));
                        }
                    }
                }

            }
            else if (FromClientPaddle.leftThumbStick.Y < 0)
            {
                position = GlobalMethods.getV2(position.X, position.Y - (FromClientPaddle.leftThumbStick.Y * speed * match.lightningSpecial.yModifier(side)));

                if (checkBottomCollision(match))
                {
                }
                if (checkTopCollision(match))
                {
                }

                //move away from ball
                for (int i = 0; i < match.ball.Count; i++)
                {
                    if (checkBallCollision(match.ball[i]))
                    {
                        while (bBox.Intersects(match.ball[i].sphere))
                        {
                            position = GlobalMethods.getV2(position.X, position.Y + (FromClientPaddle.leftThumbStick.Y * speed * match.lightningSpecial.yModifier(side) / 100));
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Rolls a chance for iceSpecial.takeHit on this side. On an online non-host machine,
        /// Random.Next(0, 100) returns 0 to 99, so the test against 100 always passes. Elsewhere
        /// breakChance applies: with 25, draws 0 to 24 pass, which is a 25% chance.
        /// </summary>
        private void breakIce(Match match)
        {
            if (GameStateManager.state == GameStateManager.GameState.online && !OnlineMatch.isHost)
            {
                if (Global.random.Next(0, 100) < 100) match.iceSpecial.takeHit(side);
            }
            else
            {
                if (Global.random.Next(0, 100) < breakChance) match.iceSpecial.takeHit(side);
            }
            
        }
        /// <summary>
        /// Solving collisionTop = topBounds for position.Y gives topBounds plus the scaled draw
        /// origin, so after a clamp the top edge sits exactly on the bound. Returns whether a clamp
        /// happened. The AI uses that result to recompute its aim point.
        /// </summary>
        public bool checkTopCollision(Match match)
        {
            if (bBox.Min.Y < match.topBounds())
            {
                position = GlobalMethods.getV2(position.X, match.topBounds() + (scale * animator.getCell(0).DrawCenter().Y));
                return true;
            }
            return false;
        }
        /// <summary>
        /// Solving collisionBottom = bottomBounds for position.Y gives this formula, so after a
        /// clamp the bottom edge sits exactly on the bound. If the box were taller than the field,
        /// calling top then bottom would leave the bottom check in effect.
        /// </summary>
        public bool checkBottomCollision(Match match)
        {
            if (bBox.Max.Y > match.bottomBounds())
            {
                position = GlobalMethods.getV2(position.X, match.bottomBounds() - (scale * animator.getCell(0).Center().Y * 2) + (scale * animator.getCell(0).DrawCenter().Y));
                return true;
            }
            return false;
        }
        /// <summary>
        /// Box-versus-sphere overlap test for one ball. Movement code uses it to decide whether to
        /// back the paddle off that ball.
        /// </summary>
        private bool checkBallCollision(Ball ball)
        {
            if (bBox.Intersects(ball.sphere))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Drives the paddle's crack animation and opacity. animationState says what is happening
        /// (breaking, cracking, recovering to normal), and animEnum says which of the three
        /// animator clips is playing; its integer value is passed as the clip index. alpha runs
        /// from 0 to 255 and is copied to the paddle every update.
        /// </summary>
        public class Animate
        {
            public enum AnimationState
            {
                breaking, cracking, normal
            }
            public AnimationState animationState;

            public enum AnimEnum
            {
                intact, scarred, broken
            }
            public AnimEnum animEnum;


            public float alpha;
            /// <summary>
            /// Within cracking, true means heading toward scarred while fading out, and false means
            /// heading back to intact while fading in.
            /// </summary>
            private bool crackForward;// false = backwards
            public Animate()
            {
                alpha = 255;
                crackForward = true;
                animationState = AnimationState.normal;
                animEnum = AnimEnum.intact;
            }
            /// <summary>
            /// Switches state and restarts the matching clip. Cracking always restarts forward from
            /// the scarred clip, and breaking also jumps to scarred. Entering normal keeps whatever
            /// clip was current, so the paddle steps back from it toward intact.
            /// </summary>
            public void enterAnimation(AnimationState _newAnimation, Paddle paddle)
            {
                animationState = _newAnimation;

                switch (animationState)
                {
                    case AnimationState.normal: break;
                    case AnimationState.cracking:
                        crackForward = true;
                        animEnum = AnimEnum.scarred;
                        break;
                    case AnimationState.breaking:
                        animEnum = AnimEnum.scarred;
                        break;
                }

                paddle.animator.enterAnimation((int)animEnum);
            }

            /// <summary>
            /// When the animator reports true for the current clip, the state decides the next
            /// clip. Breaking steps intact to scarred to broken and returns true only once the
            /// broken clip has reported. Cracking runs forward to scarred, then back to intact and
            /// into normal. Normal steps back toward intact. Every other path returns false.
            /// </summary>
            public bool update(Paddle paddle)
            {
                updateFader(paddle);
                switch (animationState)
                {
                    case AnimationState.breaking:
                        if (paddle.animator.update())
                        {
                            //switch on what kube is going to be...
                            switch (animEnum)
                            {
                                case AnimEnum.broken: return true;
                                case AnimEnum.scarred: animEnum = AnimEnum.broken; break;
                                case AnimEnum.intact: animEnum = AnimEnum.scarred; break;
                            }
                            paddle.animator.enterAnimation((int)animEnum);
                        }
                        break;

                    case AnimationState.cracking:
                        if (crackForward)// break state
                        {
                            if (paddle.animator.update())
                            {
                                //switch on what kube is going to be...
                                switch (animEnum)
                                {
                                    case AnimEnum.broken: crackForward = false; break;
                                    case AnimEnum.scarred: crackForward = false; break;
                                    case AnimEnum.intact: animEnum = AnimEnum.scarred; break;
                                }
                                paddle.animator.enterAnimation((int)animEnum);
                            }
                        }
                        else
                        {
                            if (paddle.animator.update())
                            {
                                //switch on what kube is going to be...
                                switch (animEnum)
                                {
                                    case AnimEnum.broken: animEnum = AnimEnum.scarred; break;
                                    case AnimEnum.scarred: animEnum = AnimEnum.intact; break;
                                    // Reaching intact on the way back ends the crack. The state
                                    // becomes normal, while the intact clip is re-entered below.
                                    case AnimEnum.intact: animationState = AnimationState.normal; break;
                                }
                                paddle.animator.enterAnimation((int)animEnum);
                            }
                        }
                        break;

                    case AnimationState.normal: 
                        if (paddle.animator.update())
                        {
                            //switch on what kube is going to be...
                            switch (animEnum)
                            {
                                case AnimEnum.broken: animEnum = AnimEnum.scarred; break;
                                case AnimEnum.scarred: animEnum = AnimEnum.intact; break;
                                case AnimEnum.intact: animationState = AnimationState.normal; break;
                            }
                            paddle.animator.enterAnimation((int)animEnum);
                        }
                        break;
                }
                return false;
            }

            /// <summary>
            /// Normal fades in and breaking fades out. Cracking fades out on the way forward and
            /// back in on the way back, so the crack dims the paddle and then restores it.
            /// </summary>
            private void updateFader(Paddle paddle)
            {
                switch (animationState)
                {
                    case AnimationState.normal: fadeIn(paddle); break;
                    case AnimationState.breaking: fadeOut(paddle); break;
                    case AnimationState.cracking:
                        if (crackForward) fadeOut(paddle);
                        else fadeIn(paddle);
                        break;
                }
            }
            private void fadeIn(Paddle paddle)
            {
                // The rate is 255 × 3.2 alpha units per second, so a full fade from 0 to 255 takes
                // about 1/3.2 ≈ 0.31 s. increaseTo and decreaseTo move alpha toward the limit by
                // that step.
                GlobalMethods.increaseTo(ref alpha, 255, 255 * Time.seconds * 3.2f);
                paddle.alpha = alpha;
            }
            private void fadeOut(Paddle paddle)
            {
                GlobalMethods.decreaseTo(ref alpha, 0, 255 * Time.seconds * 3.2f);
                paddle.alpha = alpha;
            }
        }

        /// <summary>
        /// Decides each frame where an AI paddle should be and moves it there by the same
        /// clamp-and-back-off rules as human input. It also fires gum on a timer and rolls ice
        /// hits. Its tuning is set per opponent by setDifficulty. decreaseHits and tryToTrick are
        /// called from outside when the ball is returned or a trick is attempted.
        /// </summary>
        public class ArtificialIntelligence
        {
            DreamLibrary2.Timer iceTimer = new DreamLibrary2.Timer(TimeSpan.FromSeconds(.15));
            /// <summary>
            /// Percent chance per elapsed iceTimer that the AI passes a hit to iceSpecial. It stays
            /// 0 until setDifficulty raises it.
            /// </summary>
            int iceBreakChance = 0;
            SString numHits;

            #region Defensive Positioning
            public enum Phase
            {
                moveToRandomArea, chaseBall
            }
            /// <summary>
            /// moveToRandomArea steers toward randomY, while chaseBall lines the aim point up with
            /// ball 0's Y. changeDecisions rewrites the phase every update, and willProbablyLose
            /// may force chaseBall.
            /// </summary>
            public Phase phase = Phase.moveToRandomArea;

            /// <summary>
            /// Offset from the paddle's top edge to the point the AI tries to put level with its
            /// target. setTargetY re-rolls it within the paddle's height, so where the ball lands
            /// on the paddle varies.
            /// </summary>
            public float targetY = 30;//below ball
            public float aimY;
            public float randomY;
            /// <summary>
            /// Percent chance that a decision roll picks chaseBall once guaranteedHits has run out.
            /// setDifficulty sets it.
            /// </summary>
            int randomChance = 50;
            /// <summary>
            /// While above zero, the AI chases the ball, except while a power trick is active and
            /// more than 8 hits remain. decreaseHits counts it down.
            /// </summary>
            int guaranteedHits = 10;

            DreamLibrary2.Timer targetTimer = new DreamLibrary2.Timer(TimeSpan.FromSeconds(1));
            DreamLibrary2.Timer randomTimer = new DreamLibrary2.Timer(TimeSpan.FromSeconds(1.2f));
            DreamLibrary2.Timer decisionTimer = new DreamLibrary2.Timer(TimeSpan.FromSeconds(1));
            #endregion

            DreamLibrary2.Timer gumTimer = new DreamLibrary2.Timer(TimeSpan.FromSeconds(3));
            public PowerTricked powerTricked;
            /// <summary>
            /// Holds a short window in which the AI goes to a random spot instead of defending. It
            /// is a struct stored in a field, so calls such as powerTricked.update() change the
            /// field itself. If it were read through a property, those calls would change a copy.
            /// </summary>
            public struct PowerTricked
            {
                public int chance;
                public bool active;

                public DreamLibrary2.Timer timer;
                public void initialize()
                {
                    chance = 70;
                    active = false;
                    timer = new DreamLibrary2.Timer(TimeSpan.FromSeconds(.5));
                }
                /// <summary>
                /// Clears any active trick and clamps the chance to 1..25. Called with 90 +
                /// kubeType − 3, as setDifficulty does, any kubeType value of 0 or more gives 25,
                /// which replaces the 70 from initialize.
                /// </summary>
                public void setDifficulty(int _chance)
                {
                    active = false;
                    chance = _chance;
                    if (chance > 25) chance = 25;
                    else if (chance < 1) chance = 1;

                    timer.reset();
                }
                public void activate()
                {
                    // A draw of 0 to 99 below chance starts the trick and restarts its half-second
                    // timer. A failed roll leaves any current trick as it was.
                    if (DreamLibrary2.Global.random.Next(0, 100) < chance)
                    {
                        timer.reset();
                        active = true;
                    }
                }

                /// <summary>
                /// Ends the trick once its timer reports over, then returns whether it is still
                /// active. changeDecisions polls it every frame.
                /// </summary>
                public bool update()
                {
                    if (timer.isOver()) active = false;
                    return active;
                }
                public void finish()
                {
                    timer.reset();
                    active = false;
                }
            }
            public ArtificialIntelligence()
            {
                numHits = new DreamLibrary2.SString();
                numHits.INIT("HITS  ", Color.White, ScreenDimensions.center, .5f);

                iceBreakChance = 0;
                powerTricked.initialize();
            }
            /// <summary>
            /// Order matters. Gum and the target offset update first, then the phase is chosen, and
            /// only then does the paddle move. All steering looks only at ball 0. In chaseBall, if
            /// ball 0 is moving away from this side faster than 1 unit on X, the paddle drifts to a
            /// random spot instead of tracking it.
            /// </summary>
            public void update(Game1 game1, Match match, Paddle thisPaddle)
            {
                shootGum(match, thisPaddle);

                setTargetY(thisPaddle);
                changeDecisions();


                switch (phase)
                {
                    case Phase.chaseBall:

                        if (thisPaddle.side == 0)
                        {
                            if (match.ball[0].direction.X > 1f) updateRandomPosition(match, thisPaddle, match.ball[0]);
                            else updateChaseball(match, thisPaddle, match.ball[0]);
                        }
                        else
                        {
                            if (match.ball[0].direction.X < -1f) updateRandomPosition(match, thisPaddle, match.ball[0]);
                            else updateChaseball(match, thisPaddle, match.ball[0]);
                        } 
                    break;
                    case Phase.moveToRandomArea:
                        // In the roaming phase, willProbablyLose overrides roaming when the ball
                        // is already behind the paddle. It also switches the phase to chaseBall as
                        // a side effect.
                        if (willProbablyLose(match, thisPaddle)) updateChaseball(match, thisPaddle, match.ball[0]);
                        else updateRandomPosition(match, thisPaddle, match.ball[0]);
                        break;
                }
                breakIce(match, thisPaddle);
            }

            /// <summary>
            /// A ±5 dead zone around the ball's Y stops jitter. Outside it the paddle moves in up
            /// to 100 steps of speed/100, so at most one full speed step per frame. It stops early
            /// when the aim point enters the zone, or on touching the ball, after backing off until
            /// clear.
            /// </summary>
            private void updateChaseball(Match match, Paddle thisPaddle, Ball ball)
            {
                setAimY(thisPaddle);
                // if too close
                if (aimY < ball.position.Y - 5)
                {
                    //add progressivley closer amounts
                    for (int i = 0; i < 100; i++)
                    {
                        thisPaddle.position = GlobalMethods.getV2(thisPaddle.position.X, thisPaddle.position.Y + (thisPaddle.speed / 100));
                        setAimY(thisPaddle);

                        //add progressively closer amounts while colliding
                        if (thisPaddle.checkTopCollision(match)) setAimY(thisPaddle);
                        if (thisPaddle.checkBottomCollision(match)) setAimY(thisPaddle);
                        if (thisPaddle.checkBallCollision(ball))
                        {
                            while (thisPaddle.bBox.Intersects(match.ball[0].sphere))
                            {
                                thisPaddle.position = GlobalMethods.getV2(thisPaddle.position.X, thisPaddle.position.Y - (thisPaddle.speed / 100));
                                setAimY(thisPaddle);
                            }
                            break;
                        }

                        if (aimY >= ball.position.Y - 5) break;
                    }

                }
                else if (aimY > ball.position.Y + 5)
                {
                    // Mirror case: the aim point is more than 5 units below the ball, so the
                    // paddle climbs, and a ball contact pushes it back down.
                    for (int i = 0; i < 100; i++)
                    {
                        thisPaddle.position = GlobalMethods.getV2(thisPaddle.position.X, thisPaddle.position.Y - (thisPaddle.speed / 100));
                        setAimY(thisPaddle);

                        if (thisPaddle.checkTopCollision(match)) setAimY(thisPaddle);
                        if (thisPaddle.checkBottomCollision(match)) setAimY(thisPaddle);
                        if (thisPaddle.checkBallCollision(ball))
                        {
                            while (thisPaddle.bBox.Intersects(match.ball[0].sphere))
                            {
                                thisPaddle.position = GlobalMethods.getV2(thisPaddle.position.X, thisPaddle.position.Y + (thisPaddle.speed / 100));
                                setAimY(thisPaddle);
                            }
                            break;
                        }

                        if (aimY <= ball.position.Y + 5) break;
                    }
                }

            }
            /// <summary>
            /// Same stepping, clamping and ball back-off as updateChaseball, but aimed at randomY,
            /// which is re-rolled only when randomTimer allows. The paddle therefore holds one
            /// roaming target for a while.
            /// </summary>
            private void updateRandomPosition(Match match, Paddle thisPaddle, Ball ball)
            {
                setRandomY(match, ball);
                setAimY(thisPaddle);


                if (aimY < randomY - 5)
                {
                    for (int i = 0; i < 100; i++)
                    {
                        thisPaddle.position = GlobalMethods.getV2(thisPaddle.position.X, thisPaddle.position.Y + (thisPaddle.speed / 100));
                        setAimY(thisPaddle);

                        if (thisPaddle.checkTopCollision(match)) setAimY(thisPaddle);
                        if (thisPaddle.checkBottomCollision(match)) setAimY(thisPaddle);
                        if (thisPaddle.checkBallCollision(ball))
                        {
                            while (thisPaddle.bBox.Intersects(match.ball[0].sphere))
                            {
                                thisPaddle.position = GlobalMethods.getV2(thisPaddle.position.X, thisPaddle.position.Y - (thisPaddle.speed / 100));
                                setAimY(thisPaddle);
                            }
                            break;
                        }

                        if (aimY >= randomY - 5) break;
                    }

                }
                else if (aimY > randomY + 5)
                {
                    for (int i = 0; i < 100; i++)
                    {
                        thisPaddle.position = GlobalMethods.getV2(thisPaddle.position.X, thisPaddle.position.Y - (thisPaddle.speed / 100));
                        setAimY(thisPaddle);

                        if (thisPaddle.checkTopCollision(match)) setAimY(thisPaddle);
                        if (thisPaddle.checkBottomCollision(match)) setAimY(thisPaddle);
                        if (thisPaddle.checkBallCollision(ball))
                        {
                            while (thisPaddle.bBox.Intersects(match.ball[0].sphere))
                            {
                                thisPaddle.position = GlobalMethods.getV2(thisPaddle.position.X, thisPaddle.position.Y + (thisPaddle.speed / 100));
                                setAimY(thisPaddle);
                            }
                            break;
                        }

                        if (aimY <= randomY + 5) break;
                    }
                }
            }

            /// <summary>
            /// Fires gum whenever gumTimer reports over. Whether the shot succeeds is left to
            /// gumSpecial.fire.
            /// </summary>
            private void shootGum(Match match, Paddle paddle)
            {
                if (gumTimer.isOver())
                {
                    match.gumSpecial.fire(paddle, match);
                }
            }
            
            /// <summary>
            /// Priority order: an active trick beats the guaranteed-hit budget, but only while more
            /// than 8 hits remain. Then any remaining budget forces chasing. After that, the phase
            /// changes only when decisionTimer allows a roll. For example, with randomChance 30,
            /// draws 0 to 29 choose chaseBall.
            /// </summary>
            private void changeDecisions()
            {

                if (powerTricked.update() && guaranteedHits > 8) phase = Phase.moveToRandomArea;
                else if (guaranteedHits > 0) phase = Phase.chaseBall;
                else
                {
                    if (decisionTimer.isOver())
                    {
                        if (Global.random.Next(0, 100) < randomChance) phase = Phase.chaseBall;
                        else phase = Phase.moveToRandomArea;
                    }
                }
            }
            private void setAimY(Paddle thisPaddle)
            {
                aimY = thisPaddle.collisionTop + targetY;
            }
            private void setTargetY(Paddle thisPaddle)
            {
                // New offset between 5 and scaledHeight − 5, with the upper bound exclusive, so
                // the aim point stays at least 5 units inside the paddle. A paddle shorter than 10
                // units would make the upper bound smaller than the lower one.
                if (targetTimer.isOver())
                    targetY = Global.random.Next((int)5,
                        (int)thisPaddle.scaledHeight - 5);
            }
            private void setRandomY(Match match, Ball ball)
            {
                // New roaming target inside the field, inset from each bound by 80% of the ball's
                // height, so the AI does not park against a wall.
                if (randomTimer.isOver())
                    randomY = Global.random.Next(match.topBounds() + (int)((float)ball.scaledHeight * .8f),
                        match.bottomBounds() - (int)((float)ball.scaledHeight * .8f));
            }

            private void breakIce(Match match, Paddle thisPaddle)
            {
                if (iceTimer.isOver())
                {
                    if (Global.random.Next(0, 100) < iceBreakChance) match.iceSpecial.takeHit(thisPaddle.side);
                }
            }

            /// <summary>
            /// side 0 defends the left, so losing means the ball's right edge is already left of
            /// the paddle's left edge. side 1 is the mirror. Any other side value returns false.
            /// </summary>
            private bool willProbablyLose(Match match, Paddle paddle)
            {
                if (paddle.side == 0)
                {
                    if (match.ball[0].DrawRight() < paddle.DrawLeft())
                    {
                        phase = Phase.chaseBall;
                        return true;
                    }
                }
                else if (paddle.side == 1)
                {
                    if (match.ball[0].DrawLeft() > paddle.DrawRight())
                    {
                        phase = Phase.chaseBall;
                        return true;
                    }
                }
                return false;
            }

            public void tryToTrick()
            {
                powerTricked.activate();
            }

            /// <summary>
            /// Spends one guaranteed hit, never going below zero. It counts the returns in m and
            /// rebuilds the label: at half of ScreenDimensions.center for side 0, or 1.5 times it
            /// for side 1.
            /// </summary>
            public void decreaseHits(Paddle thisPaddle)
            {
                if (guaranteedHits > 0) guaranteedHits--;
                m++;
                if (thisPaddle.side == 0)
                    numHits.INIT("HITS " + m, Color.White, ScreenDimensions.center * .5f, .5f);
                else
                    numHits.INIT("HITS " + m, Color.White, ScreenDimensions.center * 1.5f, .5f);
            }
            int m;

            /// <summary>
            /// Resets the hit counter and tunes the AI for the opponent kube and round. The branch
            /// chain sets iceBreakChance and guaranteedHits from the kube's enum value, the round
            /// and a random draw. For an enum value of 3 in round 2, Next(1, 3) gives 1 or 2, so
            /// guaranteedHits = 8 + 6 + (2 or 4), which is 16 or 18.
            /// </summary>
            public void setDifficulty(Kube.KubeType kubeType, int currentRound)
            {
                m = 0;
                switch(kubeType)
                {
                    case Kube.KubeType.kinetic: guaranteedHits = 5; break;
                    case Kube.KubeType.fire: guaranteedHits = 8; break;
                    case Kube.KubeType.ice: guaranteedHits = 10; break;
                    case Kube.KubeType.gum: guaranteedHits = 14; break;
                    case Kube.KubeType.lightning: guaranteedHits = 20; break;
                    case Kube.KubeType.magic: guaranteedHits = 25; break;
                    case Kube.KubeType.ninja: guaranteedHits = 30; break;
                    case Kube.KubeType.cowboy: guaranteedHits = 35; break;
                    case Kube.KubeType.atom: guaranteedHits = 45; break;
                    case Kube.KubeType.shadow: guaranteedHits = 55; break;
                    case Kube.KubeType.machine: guaranteedHits = 75; break;

                    case Kube.KubeType.ancient: guaranteedHits = 2 * currentRound; break;
                }

                iceBreakChance = 5;
                int sillyNum; int type1; int randStuff;

                if (kubeType == Kube.KubeType.kinetic)
                {
                    iceBreakChance = 0;
                    sillyNum = 2; type1 = (int)kubeType;
                    randStuff = Global.random.Next(0, 2);
                    guaranteedHits = sillyNum + type1 + randStuff;
                }
                else if (kubeType == Kube.KubeType.fire)
                {
                    iceBreakChance = 3;
                    sillyNum = 3; type1 = (int)kubeType;
                    randStuff = Global.random.Next(0, 3);
                    guaranteedHits = sillyNum + type1 + randStuff;
                }
                else if ((int)kubeType < 3)
                {
                    iceBreakChance = 4;
                    sillyNum = 6; type1 = (int)kubeType;
                    randStuff = currentRound * Global.random.Next(0, 2);
                    guaranteedHits = sillyNum + type1 + randStuff;
                }
                else if ((int)kubeType < 5)
                {
                    iceBreakChance = 5;
                    sillyNum = 8; type1 = (int)kubeType;
                    randStuff = currentRound * Global.random.Next(1, 3);
                    guaranteedHits = sillyNum + (type1*2) + randStuff;
                }
                else if ((int)kubeType < 6)
                {
                    iceBreakChance = 5;
                    sillyNum = 11; type1 = (int)kubeType;
                    randStuff = currentRound * Global.random.Next(1, 3);
                    guaranteedHits = sillyNum + (type1*3) + randStuff;
                }
                else if ((int)kubeType < 8)
                {
                    iceBreakChance = 8;
                    sillyNum = 13; type1 = (int)kubeType;
                    randStuff = currentRound * Global.random.Next(1, 4);
                    guaranteedHits = sillyNum + (type1*4) + randStuff;
                }
                else if (kubeType == Kube.KubeType.atom)
                {
                    iceBreakChance = 12;
                    sillyNum = 17; type1 = (int)kubeType;
                    randStuff = currentRound * Global.random.Next(1, 4);
                    guaranteedHits = sillyNum + (type1 * 4) + randStuff;
                }
                else if (kubeType == Kube.KubeType.shadow)
                {
                    iceBreakChance = 14;
                    sillyNum = 22; type1 = (int)kubeType;
                    randStuff = currentRound * Global.random.Next(1, 4);
                    guaranteedHits = sillyNum + (type1 * 4) + randStuff;
                }
                else
                {
                    // In the last branch the ice chance also grows with the round. For example, an
                    // enum value of 9 in round 2 gives 5 + 9 + 2 = 16%.
                    iceBreakChance = 5 + (int)kubeType + currentRound;
                    sillyNum = 25; type1 = (int)kubeType;
                    randStuff = currentRound * Global.random.Next(3, 8);
                    guaranteedHits = sillyNum + (type1 * 5) + randStuff;
                }


                // The decision chance is 5 plus the square of the enum value, capped at 50. A
                // value of 4 gives 21, and a value of 8 gives 64, capped to 50, so 55.
                randomChance = 5 + getSpecificRandomChance((int)kubeType);
                powerTricked.setDifficulty(90 + (int)kubeType - 3);
            }

            private int getSpecificRandomChance(int _kubeType)
            {
                int num = 0;
                num = _kubeType * _kubeType;
                if (num > 50) num = 50;

                return num;
            }
            #region Draw

            /// <summary>
            /// Draws the HITS label with the game's shared font. It shows whatever decreaseHits or
            /// the constructor last set.
            /// </summary>
            public void draw(SpriteBatch spriteBatch)
            {
                numHits.draw(spriteBatch, Game1.dreamFont);
            }



            #endregion
        }



        /// <summary>
        /// A ghost of the paddle that eases 45% of the remaining gap toward the real position on
        /// each update. A gap of 100 becomes 55 after one update and 30.25 after two. The step is
        /// per update rather than per second.
        /// </summary>
        public class FakePaddle
        {
            public Vector2 position;
            public void set(Vector2 _position)
            {
                position = _position;
            }
            public void update(Paddle paddle)
            {
                position = Vector2.Lerp(position, paddle.position, .45f);
            }
            /// <summary>
            /// Draws the same texture region with the caller's origin, scale and effects, but at
            /// the ghost's lagging position and full white tint.
            /// </summary>
            public void draw(SpriteBatch spriteBatch, Texture2D texture, 
                Rectangle source, Vector2 center, float scale, SpriteEffects effects)
            {
                spriteBatch.Draw(texture, position, source, Color.White, 0, center, scale, effects, 0f);
            }
        }
    }
}
