/*
 * Hosts the XNA game loop and sends each update and draw to the screen object that matches the
 * current GameStateManager state. Screens are built in Initialize, and shared textures and fonts
 * are loaded in LoadContent. Every state change goes through a black-screen transition: while
 * BlackScreen.update holds play back, handleLoading unloads every screen and asks GameStateManager
 * to load the new one. Update also tracks trial status, purchase requests and accepted network
 * invites, and pauses a running match when play logic is skipped. Draw layers the active screen,
 * the transition overlay and the unlock overlay in one sprite batch.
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
using KubeBallv2.Specials;
using Microsoft.Xna.Framework.Net;

namespace KubeBallv2
{
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        public static bool ancientCheatCode = false;
        public static float gravity;
        /// <summary>
        /// Shared textures loaded once in LoadContent and read by other classes through these
        /// static fields; they are null until LoadContent runs.
        /// </summary>
        public static Texture2D whitebox;
        public static Texture2D dreamFont;
        public static Texture2D squareBox;
        public static Texture2D whiteCircle;
        public static Texture2D lockTexture;
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        RichPresence richPresence;
        public Splash splash;
        public MainMenu mainMenu;
        public ArcadeMode arcadeMode;
        public MultiplayerMode multiplayerMode;
        public PodManager podManager;
        public GameOver gameOver;
        public UnlockedOverlay unlockedOverlay;
        public OnlineMatch onlineMatch;
        public Input input;

        /// <summary>
        /// A zero-size box with both corners at (-1, -1, -1), kept as a shared static value.
        /// </summary>
        public static BoundingBox nullBoundingBox = new BoundingBox(new Vector3(-1, -1, -1), new Vector3(-1, -1, -1));

        public Game1()
        {
            // The platform is fixed to xbox just below, so the switch takes the xbox branch: a
            // 1280 by 720 windowed back buffer with global scale 1.
            XmlSaveReader.initialize();
            SystemInfo.state = SystemInfo.State.xbox;
            graphics = new GraphicsDeviceManager(this);

            switch (SystemInfo.state)
            {
                case SystemInfo.State.pc:
                    graphics.PreferredBackBufferWidth = 1280;
                    graphics.PreferredBackBufferHeight = 720;
                    SystemInfo.globalScale = 1.0f;
                    graphics.IsFullScreen = false;
                break;
                case SystemInfo.State.xbox:
                    graphics.PreferredBackBufferWidth = 1280;
                    graphics.PreferredBackBufferHeight = 720;
                    SystemInfo.globalScale = 1.0f;
                    graphics.IsFullScreen = false;
                break;
                case SystemInfo.State.wp7:
                    graphics.PreferredBackBufferWidth = 800;
                    graphics.PreferredBackBufferHeight = 480;
                    // 480 / 720 = 2/3, which maps the 720-line layout onto the 480-line screen.
                    SystemInfo.globalScale = 2.0f/3.0f;
                    graphics.IsFullScreen = true;
                break;
            }

            graphics.ApplyChanges();

            Content.RootDirectory = "Content";

            // Guide, Gamer.SignedInGamers and presence calls made elsewhere in this class need the
            // GamerServicesComponent to be registered.
            Components.Add(new GamerServicesComponent(this));

            TrialManager.isTrial = false;
        }

        protected override void Initialize()
        {
            ParticleInfo.initialize();

            // GameStateManager.initialize assigns the splash state through its property, which
            // calls BlackScreen.begin. ScreenDimensions is then set from the preferred back buffer
            // size before any screen object is constructed.
            GameStateManager.initialize();
            ScreenDimensions.INIT(graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight);
            Global.INIT();

            BlackScreen.initialize();
            KubeDescriptions.initialize();

            richPresence = new RichPresence();

            input = new Input();

            // Each screen is constructed with this Game1. onlineMatch stays null here and is
            // created only when an invite is accepted, and unlockedOverlay is built in
            // LoadContent.
            splash = new Splash(this);
            mainMenu = new MainMenu(this);
            arcadeMode = new ArcadeMode(this);
            multiplayerMode = new MultiplayerMode(this);
            podManager = new PodManager(this);
            gameOver = new GameOver(this);

            MemoryDraw.initialize();

            ParticleInfo.initialize();

            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);

            Music.load(Content);
            Vibration.load();

            Fonts.load(Content);
            dreamFont = Content.Load<Texture2D>("dreamFont5");
            whitebox = Content.Load<Texture2D>("whiteBox");
            squareBox = Content.Load<Texture2D>("squareBox");
            whiteCircle = Content.Load<Texture2D>("circle");
            lockTexture = Content.Load<Texture2D>("Lock");
            PurchaseInstruction.load(Content);
            
            splash.load();
            
            // Gravity scales with screen height: at 720 lines it is 720 × 0.55 = 396.
            gravity = ScreenDimensions.height*.55f;

            unlockedOverlay = new UnlockedOverlay();
            unlockedOverlay.load(this);
            
            // Any exception while subscribing to invites is swallowed, so content loading still
            // finishes.
            try
            {
                NetworkSession.InviteAccepted += new EventHandler<InviteAcceptedEventArgs>(NetworkSession_InviteAccepted);
            }
            catch { }
        }
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Only in trial mode, this checks for the purchase input: the Back key on PC or the Back
        /// button on controller slot 0 on Xbox. When that input appears it opens the purchase flow
        /// and returns true. On wp7, or outside trial mode, it returns false.
        /// </summary>
        private bool purchaseAttempted()
        {
            if (TrialManager.isTrial)
            {
                switch (SystemInfo.state)
                {
                    case SystemInfo.State.pc:
                        if (input.pressKey(Keys.Back))
                        {
                           attemptPurchase();
                           return true;
                        }
                    break;
                    case SystemInfo.State.xbox:
                        if (input.pressButton(Buttons.Back, 0))
                        {
                           attemptPurchase();
                           return true;
                        }
                    break;
                }
            }

            return false;
        }

        protected override void Update(GameTime gameTime)
        {
            // Trial status is read from the Guide on every update, so a purchase made during play
            // clears the flag on the next frame.
            TrialManager.isTrial = Guide.IsTrialMode;

            Time.update(gameTime);

            // && binds tighter than ||. Play logic runs when the window is active and
            // unlockedOverlay.update returns false, and it also runs during an online match even
            // if the window is inactive. unlockedOverlay.update is only called while the window is
            // active, and a true result from it sends the frame to the pause branch.
            if(IsActive && !unlockedOverlay.update() || GameStateManager.state == GameStateManager.GameState.online)
            {
                richPresence.update(this);
                
                input.update();
                // A pending invite switches to the online state with a fresh OnlineMatch only once
                // the splash is past. During the splash the flag stays set and is handled on a
                // later frame.
                if (OnlineMatch.acceptedInvite && GameStateManager.state != GameStateManager.GameState.splash)
                {
                    OnlineMatch.acceptedInvite = false;

                    onlineMatch = new OnlineMatch(this);
                    GameStateManager.state = GameStateManager.GameState.online;
                }

                // Called for its effect of opening the purchase flow.
                if (purchaseAttempted())
                {
                }

                // A true result lets the current screen update. Otherwise no screen updates this
                // frame, and handleLoading runs instead.
                if(BlackScreen.update())
                {
                    switch (GameStateManager.state)
                    {
                        case GameStateManager.GameState.splash:
                            splash.update(this);
                            break;

                        case GameStateManager.GameState.mainMenu:
                            mainMenu.update(this);
                            break;

                        case GameStateManager.GameState.arcadeMode:
                            arcadeMode.update(this);
                            break;

                        case GameStateManager.GameState.multiplayerMode:
                            multiplayerMode.update(this);
                            break;

                        case GameStateManager.GameState.gameOver:
                            gameOver.update(this);
                            break;

                        case GameStateManager.GameState.online:
                            onlineMatch.update(this);
                            break;
                    }
                }
                else
                {
                    handleLoading();
                }


                MemoryDraw.update();
            }
            else
            {
                // When play logic is skipped, a match that is showing its game is switched to
                // paused; matches in other states are left as they are.
                pauseAll();
            }
            PurchaseInstruction.update();

            base.Update(gameTime);
        }
        private void pauseAll()
        {
            if(arcadeMode.state == ArcadeMode.State.showGame) arcadeMode.state = ArcadeMode.State.paused;
            if(multiplayerMode.state == MultiplayerMode.State.showGame) multiplayerMode.state = MultiplayerMode.State.paused;
        }
        /// <summary>
        /// Acts only when BlackScreen.allowLoading agrees. It unloads every screen, has
        /// GameStateManager.load load the screen for the new state and copy it into drawstate, and
        /// then forces a garbage collection.
        /// </summary>
        private void handleLoading()
        {
            if (BlackScreen.allowLoading())
            {
                splash.unload();
                mainMenu.unload();
                arcadeMode.unload();
                multiplayerMode.unload();
                podManager.unload();
                gameOver.unload();
                // onlineMatch is null until an invite creates it. The empty catch absorbs the
                // exception unload then throws, so GameStateManager.load still runs.
                try
                {
                    onlineMatch.unload();
                }
                catch { }

                GameStateManager.load(this);
                System.GC.Collect();
            }
        }
        /// <summary>
        /// Opens the Marketplace for player one's controller only when that gamer is signed in to
        /// Live, is not a guest and may purchase content. No signed-in gamers, or an account
        /// without purchase rights, gets a warning box, and a gamer not on Live gets the sign-in
        /// prompt. A signed-in guest gets no response. Nothing happens while the Guide is visible,
        /// and any exception is swallowed.
        /// </summary>
        public void attemptPurchase()
        {
            try
            {
                if (!Guide.IsVisible)
                {
                    if (Gamer.SignedInGamers == null || Gamer.SignedInGamers.Count == 0)
                    {
                        List<string> choices = new List<string>();

                        choices.Add("Okay");
                        Guide.BeginShowMessageBox(
                            "Account Permissions",
                            "Please sign in with an account that can purchase games.",
                            choices, // Options
                            0,      // Default Selection
                            MessageBoxIcon.Warning,
                            null,
                            null);
                    }
                    else if (Gamer.SignedInGamers[input.controller[0].index].IsSignedInToLive)
                    {
                        if (!Gamer.SignedInGamers[input.controller[0].index].IsGuest)
                        {
                            if (Gamer.SignedInGamers[input.controller[0].index].Privileges.AllowPurchaseContent)
                            {
                                Guide.ShowMarketplace(input.controller[0].index);
                            }
                            else
                            {
                                List<string> choices = new List<string>();

                                choices.Add("Okay");
                                Guide.BeginShowMessageBox(
                                    "Account Permissions",
                                    "Please sign in with an account that can purchase games.",
                                    choices, // Options
                                    0,      // Default Selection
                                    MessageBoxIcon.Warning,
                                    null,
                                    null);
                            }
                        }
                    }
                    else //not signed in
                    {
                        Guide.ShowSignIn(1, true); // 1 gamer, true for online only
                    }
                }
                else
                {
                }
            }
            catch(Exception e)
            {
            }
        }
        /// <summary>
        /// Shows a one-button error box with the given text; any failure to show it is swallowed.
        /// </summary>
        private void displayError(string _text)
        {
            try
            {
                List<string> choices = new List<string>();

                choices.Add("Got it");
                Guide.BeginShowMessageBox(
                    "Error",
                    _text,
                    choices, // Options
                    0,      // Default Selection
                    MessageBoxIcon.Error,
                    null,
                    null);
            }
            catch { }
        }

        /// <summary>
        /// On the splash screen, the accepting controller is made player one and its storage device
        /// is located before joining. After the splash, only player one's controller may join, and
        /// any other controller gets an error box. Each state assignment starts a black-screen
        /// transition, and any exception sends the game to the main menu.
        /// </summary>
        private void NetworkSession_InviteAccepted(object obj, InviteAcceptedEventArgs args)
        {
            try
            {
                if (GameStateManager.state == GameStateManager.GameState.splash)
                {
                    input.setPlayer(0, args.Gamer.PlayerIndex);
                    XmlSaveReader.findStorageDevice(args.Gamer.PlayerIndex);
                    GameStateManager.state = GameStateManager.GameState.online;
                    onlineMatch = new OnlineMatch(this);
                    onlineMatch.joinInvite(this, args);
                }
                else if (args.Gamer.PlayerIndex == input.controller[0].index)
                {
                    GameStateManager.state = GameStateManager.GameState.online;
                    onlineMatch = new OnlineMatch(this);
                    onlineMatch.joinInvite(this, args);
                }
                else if (!(args.Gamer.PlayerIndex == input.controller[0].index))
                {
                    displayError("The controller attempting to join must be player one.  Please go to the Press Start screen and press start.");
                }
            }
            catch (Exception e)
            {
                GameStateManager.state = GameStateManager.GameState.mainMenu;
            }

        }
        /// <summary>
        /// Screens are chosen by drawstate rather than state, so during a transition the previous
        /// screen keeps drawing until GameStateManager.load has loaded the new one. All drawing
        /// shares one SpriteBatch in call order, so the black screen, MemoryDraw and the unlock
        /// overlay sit over the game, with the overlay on top.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.White);

            spriteBatch.Begin();

            if (BlackScreen.allowGameDrawing())
            {
                switch (GameStateManager.drawstate)
                {
                    case GameStateManager.GameState.splash:
                        splash.draw(spriteBatch);
                        break;

                    case GameStateManager.GameState.mainMenu:
                        mainMenu.draw(this, spriteBatch);
                        // The purchase prompt is drawn only with the main menu, and it draws
                        // nothing outside trial mode.
                        PurchaseInstruction.draw(spriteBatch);
                        break;

                    case GameStateManager.GameState.arcadeMode:
                        arcadeMode.draw(this, spriteBatch);
                        break;

                    case GameStateManager.GameState.multiplayerMode:
                        multiplayerMode.draw(this, spriteBatch);
                        break;

                    case GameStateManager.GameState.gameOver:
                        gameOver.draw(spriteBatch);
                        break;

                    case GameStateManager.GameState.online:
                        onlineMatch.draw(this, spriteBatch);
                        break;
                }
            }
            BlackScreen.draw(spriteBatch);
            MemoryDraw.draw(spriteBatch);

            unlockedOverlay.draw(spriteBatch);
            
            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
