/*
 * Runs the game's front-end menus as a state machine. MainMenu holds one instance of each screen
 * class nested in it. On each update and draw it advances and draws podManager, then hands off to
 * the screen that matches its State field. Screens pass control by writing mainMenu.state and
 * usually calling the target's enter() to reset its cursor. They leave the menu by changing
 * GameStateManager.state or by starting a match through game1. Choices travel through statics: the
 * Ball speed flags, the cheat flags, the ArcadeMode and MultiplayerMode kube types, and
 * OnlineScreen.netType. load() must run before the kube screens, the logo and the tutorials are
 * used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using DreamLibrary2;

namespace KubeBallv2
{
    /// <summary>
    /// Owns one instance of each screen class nested in it. Every screen receives this object in
    /// its update and hands control on by rewriting state, so most screen fields are public for
    /// other screens to reach.
    /// </summary>
    public class MainMenu
    {

        /// <summary>
        /// Selects which screen update and draw dispatch to. Assigning it does not reset the target
        /// screen, so transitions that need a fresh cursor also call that screen's enter().
        /// </summary>
        public MainMenu.State state;
        /// <summary>
        /// Logo sprite: ShowTitle slides it up through moveUp, and draw renders it on the title
        /// screen.
        /// </summary>
        public MainMenu.Title title;
        public MainMenu.ShowTitle showTitle;
        public MainMenu.PlayScreen playScreen;
        /// <summary>
        /// These three are private, yet ShowTitle and PlayScreen still reach them through mainMenu
        /// because nested classes may use the outer class's private members.
        /// </summary>
        private MainMenu.OptionManager optionManager;
        private MainMenu.Tutorials tutorials;
        private MainMenu.Extras extras;
        public MainMenu.OverallDifficultyScreen overallDifficultyScreen;
        public MainMenu.OverallDifficultyScreenMultiplayer multiDifficultyScreen;
        public MainMenu.SelectCharacter selectChar;
        public MainMenu.SelectDifficulty selectDifficulty;
        public MainMenu.MultiplayerSelectCharacter_One selectCharOne;
        public MainMenu.MultiplayerSelectCharacter_Two selectCharTwo;
        public MainMenu.CheatCodes cheatCodes;
        public MainMenu.OnlineScreen onlineScreen;
        public MainMenu.SystemLinkOrPlayer systemPlayer;

        /// <summary>
        /// Set by enterFromArcadeTrial and consumed by initialize. It lets a re-initialization
        /// right after the trial ends keep the selectDifficulty state instead of returning to the
        /// title.
        /// </summary>
        private bool endOfTrialEntry;

        /// <summary>
        /// The single loader passed to every screen that loads assets; unload disposes screen
        /// assets only when its AllowUnload() returns true.
        /// </summary>
        private Content content;

        /// <summary>
        /// Builds every screen object up front. Text-only screens lay out their strings in their
        /// constructors. The screens holding kubes or textures stay empty until load() runs, so
        /// update or draw must not reach them before that.
        /// </summary>
        public MainMenu(Game1 game1)
        {
            this.endOfTrialEntry = false;
            // Built from game1.Services, the service provider a content loader uses to reach the
            // graphics device.
            this.content = new Content(game1.Services);
            this.title = new Title();
            this.showTitle = new ShowTitle();
            this.playScreen = new PlayScreen();
            this.optionManager = new OptionManager();

            this.tutorials = new Tutorials();
            this.extras = new Extras();

            this.overallDifficultyScreen = new OverallDifficultyScreen();
            this.selectChar = new SelectCharacter();
            this.selectDifficulty = new SelectDifficulty();

            this.selectCharOne = new MultiplayerSelectCharacter_One();
            this.selectCharTwo = new MultiplayerSelectCharacter_Two();

            this.cheatCodes = new CheatCodes();
            this.multiDifficultyScreen = new OverallDifficultyScreenMultiplayer();

            this.onlineScreen = new OnlineScreen();
            this.systemPlayer = new SystemLinkOrPlayer();            
        }

        /// <summary>
        /// Loads assets for the six screens that need them: logo, single-player character and
        /// difficulty lists, both versus pickers, and tutorials. It then calls initialize to choose
        /// the starting state. ShowTitle, PlayScreen and the other text-only screens need no
        /// content.
        /// </summary>
        public void load()
        {
            this.title.load(this.content);

            this.selectChar.load(this.content);
            this.selectDifficulty.load(this.content);

            this.selectCharOne.load(this.content);
            this.selectCharTwo.load(this.content);

            this.tutorials.load(this.content);

            // Runs after the loads so that title.enter() inside initialize works on a Title whose
            // texture and animator already exist.
            this.initialize();
        }

        public void unload()
        {
            // When AllowUnload() is false nothing is disposed and every screen keeps its textures
            // and kubes.
            if (this.content.AllowUnload() == true)
            {
                this.title.unload();
                this.selectChar.unload();
                this.selectDifficulty.unload();
                this.selectCharOne.unload();
                this.selectCharTwo.unload();
                this.tutorials.unload();
            }
        }

        public void initialize()
        {
            // A pending end-of-trial entry wins: the flag is cleared once and state stays at
            // selectDifficulty as enterFromArcadeTrial set it, so the player is not thrown back to
            // the title.
            if (this.endOfTrialEntry == true)
            {
                this.endOfTrialEntry = false;
            }
            else
            {
                // Normal path: start on the title screen with the logo recentred, so ShowTitle can
                // slide it up again.
                this.state = MainMenu.State.showTitle;
                this.title.enter();
            }
        }

        /// <summary>
        /// Resets the cursor or phase of the screens that have one; it does not change state.
        /// showTitle gets true, so the next title visit starts in its waiting phase. CheatCodes and
        /// Extras have no enter. selectCharTwo.enter re-INITs a title object created in its load,
        /// so load() must have run before this is called.
        /// </summary>
        public void enter()
        {
            this.title.enter();
            this.showTitle.enter(true);            
            this.playScreen.enter();
            this.optionManager.enter();
            this.selectChar.enter();
            this.tutorials.enter();
            this.overallDifficultyScreen.enter();
            this.selectDifficulty.enter();
            this.selectCharOne.enter();
            this.selectCharTwo.enter();
            this.multiDifficultyScreen.enter();
            this.onlineScreen.enter();
            this.systemPlayer.enter();
        }

        /// <summary>
        /// Advances podManager on each call, then updates exactly one screen chosen by state. A
        /// screen that changes state during its own update does not run the new screen in the same
        /// call; the new screen first updates on the next call.
        /// </summary>
        public void update(Game1 game1)
        {
            game1.podManager.update();

            // State.mainMenu has no case in this switch, so in that state only podManager
            // advances.
            switch (state)
            {
                #region showTitle

                case MainMenu.State.showTitle:
                    this.showTitle.update(this, game1);
                    break;

                #endregion

                #region playScreen

                case MainMenu.State.playScreen:
                    this.playScreen.update(this, game1);
                    break;

                #endregion

                #region singleBallDifficultyScreen

                case MainMenu.State.singleBallDifficultyScreen:
                    this.overallDifficultyScreen.update(this, game1);
                    break;

                #endregion

                #region optionsScreen

                case MainMenu.State.optionsScreen:
                    this.optionManager.update(game1, this);
                    break;

                case MainMenu.State.tutorials:
                    this.tutorials.update(game1, this);
                    break;

                // Extras keeps no cursor and has no enter(), so switching to it needs no reset.
                case MainMenu.State.extras:
                    this.extras.update(game1, this);

                    break;

                #endregion

                #region selectDifficulty

                case MainMenu.State.selectDifficulty:
                    this.selectDifficulty.update(this, game1);
                    break;

                #endregion

                #region multiDifficulty

                case MainMenu.State.multiDifficulty:
                    this.multiDifficultyScreen.update(this, game1);
                    break;

                #endregion

                #region selectChar

                case MainMenu.State.selectChar:
                    this.selectChar.update(this, game1);
                    break;

                #endregion
                
                #region Multi Char Select One

                case MainMenu.State.multiCharSelectOne:
                    this.selectCharOne.update(this, game1);
                    break;

                #endregion

                #region Multi Char Select Two

                case MainMenu.State.multiCharSelectTwo:
                    this.selectCharTwo.update(this, game1);
                    break;

                #endregion

                #region cheat codes

                case MainMenu.State.cheatCodes:
                    this.cheatCodes.update(game1, this);
                    break;

                #endregion

                #region online

                case MainMenu.State.online:
                    this.onlineScreen.update(game1, this);
                    break;

                #endregion

                #region sysOrPlayer
                case MainMenu.State.sysOrPlayer:
                    this.systemPlayer.update(game1, this);
                    break;
                #endregion
            }
        }

        /// <summary>
        /// Jumps from the arcade trial straight back to the difficulty list and requests a
        /// purchase. The static endOfTrialReached is read by the next SelectDifficulty.enter(),
        /// which then preselects index 5, the first level the trial keeps locked. That enter() is
        /// not called here, so the flag waits for the next time the list is entered.
        /// </summary>
        public void enterFromArcadeTrial(Game1 game1)
        {
            // Keeps initialize from overwriting the state assigned below if it runs afterwards.
            this.endOfTrialEntry = true;

            MainMenu.SelectDifficulty.endOfTrialReached = true;

            // The global game state switches back to the menu before the purchase prompt is
            // requested.
            GameStateManager.state = GameStateManager.GameState.mainMenu;
            this.state = MainMenu.State.selectDifficulty;

            game1.attemptPurchase();
        }

        /// <summary>
        /// In each state it handles, draw paints podManager first so the active screen appears over
        /// it. On the title screen the menu text is drawn before the logo, so the logo sits on top.
        /// </summary>
        public void draw(Game1 game1, SpriteBatch spriteBatch)
        {
            switch (state)
            {
                #region showTitle
                case MainMenu.State.showTitle:
                    game1.podManager.draw(spriteBatch);
                    showTitle.draw(spriteBatch);
                    title.draw(spriteBatch);
                    break;
                #endregion

                #region playScreen
                case MainMenu.State.playScreen:
                    game1.podManager.draw(spriteBatch);
                    this.playScreen.draw(spriteBatch);
                    break;
                #endregion

                #region singleBallDifficultyScreen
                case MainMenu.State.singleBallDifficultyScreen:
                    game1.podManager.draw(spriteBatch);
                    this.overallDifficultyScreen.draw(spriteBatch);
                    break;
                #endregion

                #region optionsScreen
                case MainMenu.State.optionsScreen:
                    game1.podManager.draw(spriteBatch);
                    this.optionManager.draw(spriteBatch);
                    break;

                case MainMenu.State.tutorials:
                    game1.podManager.draw(spriteBatch);
                    this.tutorials.draw(spriteBatch);
                    break;

                case MainMenu.State.extras:
                    game1.podManager.draw(spriteBatch);
                    this.extras.draw(spriteBatch);
                    break;

                #endregion

                #region selectChar
                case MainMenu.State.selectChar:
                    game1.podManager.draw(spriteBatch);
                    this.selectChar.draw(spriteBatch);
                    break;
                #endregion

                #region selectDifficulty
                case MainMenu.State.selectDifficulty:
                    game1.podManager.draw(spriteBatch);
                    this.selectDifficulty.draw(spriteBatch);
                    break;
                #endregion

                #region multiDifficulty
                case MainMenu.State.multiDifficulty:
                    game1.podManager.draw(spriteBatch);
                    this.multiDifficultyScreen.draw(spriteBatch);
                    break;
                #endregion

                #region selectCharMultiOne
                case MainMenu.State.multiCharSelectOne:
                    game1.podManager.draw(spriteBatch);
                    this.selectCharOne.draw(spriteBatch);
                    break;
                #endregion

                #region selectCharMultiTwo
                case MainMenu.State.multiCharSelectTwo:
                    game1.podManager.draw(spriteBatch);
                    this.selectCharTwo.draw(spriteBatch);
                    break;
                #endregion

                #region cheat codes
                case MainMenu.State.cheatCodes:
                    game1.podManager.draw(spriteBatch);
                    this.cheatCodes.draw(spriteBatch);
                    break;
                #endregion

                #region Online
                case MainMenu.State.online:
                    game1.podManager.draw(spriteBatch);
                    this.onlineScreen.draw(spriteBatch);
                    break;
                #endregion

                #region sysOrPlayer
                case MainMenu.State.sysOrPlayer:
                    game1.podManager.draw(spriteBatch);
                    this.systemPlayer.draw(spriteBatch);
                    break;
                #endregion
            }
        }

        #region ShowTitle

        /// <summary>
        /// Title screen. It waits one second, slides the logo up, then shows a five-entry menu.
        /// Only the active phase reads input or draws text.
        /// </summary>
        public class ShowTitle
        {
            /// <summary>
            /// Progresses waiting → titleMove → active inside update; enter() picks the starting
            /// phase.
            /// </summary>
            private enum Phase
            {
                waiting,
                titleMove,
                active
            }
            /// <summary>
            /// Order must match the text list: (int)textEnum indexes text for highlighting, and the
            /// bounds checks compare it with text.Count - 1.
            /// </summary>
            private enum TextEnum
            {
                play,
                cheats,
                extras,
                options,
                exit
            }
            private List<SString> text;
            private ShowTitle.TextEnum textEnum;
            private ShowTitle.Phase phase;
            /// <summary>
            /// One-second delay polled during the waiting phase; created once in the constructor.
            /// </summary>
            private Timer waitTimer;

            public ShowTitle()
            {
                this.waitTimer = new Timer(TimeSpan.FromSeconds(1.0));

                this.text = new List<SString>();
                // Five entries, one per TextEnum value, filled in the same order as the enum.
                for (int i = 0; i < 5; i++) this.text.Add(new SString());

                this.text[0].INIT("PLAY", Color.White, ScreenDimensions.center, 0.5f);
                this.text[1].INIT("CHEAT CODES", Color.White, ScreenDimensions.center, 0.5f);
                this.text[2].INIT("CHECK THIS OUT", Color.White, ScreenDimensions.center, 0.5f);
                this.text[3].INIT("OPTIONS", Color.White, ScreenDimensions.center, 0.5f);
                this.text[4].INIT("EXIT", Color.White, ScreenDimensions.center, 0.5f);

                // Stacks the entries. The first is centred horizontally and sits 50 px above the
                // vertical centre. Each later one is centred on its own width and starts 3 px
                // below the previous bottom. E.g. centre (640, 360), PLAY 100 wide and 40 tall →
                // (590, 290). If its bottom is then 330, the next entry starts at Y 333.
                for (int i = 0; i < this.text.Count; i++)
                {
                    if (i == 0)
                    {
                        this.text[i].updatePosition(GlobalMethods.getV2(ScreenDimensions.center.X - (text[i].getWidth() / 2),

                            ScreenDimensions.center.Y - (text[i].getHeight() / 2) - 50));
                    }
                    else
                    {
                        // bottom() is cast to int, so a fractional bottom is truncated before the
                        // 3 px gap is added.
                        this.text[i].updatePosition(GlobalMethods.getV2(ScreenDimensions.center.X - (text[i].getWidth() / 2),
                            (int)text[i - 1].bottom() + 3));
                    }
                }

                this.textEnum = ShowTitle.TextEnum.play;
            }

            /// <summary>
            /// Passing true starts in waiting, so the one-second delay applies; MainMenu.enter uses
            /// this. Passing false skips to titleMove; PlayScreen uses this when backing out. There
            /// moveUp finishes on the first call because the logo is already at its top position.
            /// The cursor returns to PLAY in both cases.
            /// </summary>
            public void enter(bool resetTimer)
            {
                this.textEnum = ShowTitle.TextEnum.play;
                if (resetTimer) this.phase = ShowTitle.Phase.waiting;
                else this.phase = ShowTitle.Phase.titleMove;
            }

            public void update(MainMenu mainMenu, Game1 game1)
            {
                switch (this.phase)
                {
                    case ShowTitle.Phase.waiting:
                        // Polls waitTimer on each update; once it reports over, the logo starts
                        // moving on the next update.
                        if (this.waitTimer.isOver()) this.phase = ShowTitle.Phase.titleMove;
                        break;
                    case ShowTitle.Phase.titleMove:
                        // moveUp returns true on the call after the logo reaches or passes its
                        // stop line; that call also snaps it exactly onto the line. Input is
                        // accepted from the following update on.
                        if (mainMenu.title.moveUp() == true)
                        {
                            this.phase = ShowTitle.Phase.active;
                        }
                        break;
                    case ShowTitle.Phase.active:
                        // Input is read before recolouring, so the highlight already shows a
                        // cursor move made in this update.
                        this.updateInput(game1, mainMenu, game1.input);

                        for (int i = 0; i < this.text.Count; i++)
                        {
                            // The entry at textEnum turns orange and all the others white, so
                            // exactly one entry is highlighted.
                            if (i == (int)this.textEnum) this.text[i].updateColor(Color.Orange);
                            else this.text[i].updateColor(Color.White);
                        }

                        break;
                }
            }

            /// <summary>
            /// Routes by platform: pc reads the keyboard, xbox reads gamepad 0, and wp7 reads
            /// nothing.
            /// </summary>
            private void updateInput(Game1 game1, MainMenu mainMenu, Input input)
            {
                switch (SystemInfo.state)
                {
                    case SystemInfo.State.pc:
                        updateKeyboard(game1, mainMenu, input);
                        break;

                    case SystemInfo.State.wp7:
                        break;

                    case SystemInfo.State.xbox:
                        updateXbox(game1, mainMenu, input);
                        break;
                }
            }

            /// <summary>
            /// Only the first matching branch runs per update, so Escape wins over navigation and
            /// selection. W/Up and S/Down move the cursor and stop at the first and last entries
            /// without wrapping.
            /// </summary>
            private void updateKeyboard(Game1 game1, MainMenu mainMenu, Input input)
            {
                if (input.pressKey(Keys.Escape) == true)
                {
                    // Escape leaves the menu system by switching the global game state to splash;
                    // MainMenu.state is left as it is.
                    GameStateManager.state = GameStateManager.GameState.splash;
                }
                else if (input.pressKey(Keys.W) == true || input.pressKey(Keys.Up) == true)
                {
                    if (this.textEnum > 0) this.textEnum--;
                }
                else if (input.pressKey(Keys.S) == true || input.pressKey(Keys.Down) == true)
                {
                    // Casting text.Count - 1 gives the last enum value, exit, so the cursor stops
                    // there.
                    if (this.textEnum < (ShowTitle.TextEnum)(this.text.Count - 1)) this.textEnum++;
                }
                else if (input.pressKey(Keys.Space) == true || input.pressKey(Keys.Enter) == true)
                {
                    // Play and options call enter() on their screens to reset them; cheats and
                    // extras only switch state, as those screens keep no cursor.
                    switch (this.textEnum)
                    {
                        case ShowTitle.TextEnum.play:
                            mainMenu.state = MainMenu.State.playScreen;
                            mainMenu.playScreen.enter();
                            break;

                        case ShowTitle.TextEnum.cheats:
                            mainMenu.state = MainMenu.State.cheatCodes;
                            break;

                        case ShowTitle.TextEnum.options:
                            mainMenu.state = MainMenu.State.optionsScreen;
                            mainMenu.optionManager.enter();
                            break;

                        case ShowTitle.TextEnum.extras:
                            mainMenu.state = MainMenu.State.extras;
                            break;

                        case ShowTitle.TextEnum.exit:
                            // Ends the program through XNA's Game.Exit.
                            game1.Exit();
                            break;
                    }
                }
            }
            /// <summary>
            /// Gamepad 0 version: B acts as Escape, the D-pad or pressUp/pressDown moves, and A
            /// confirms. Its selection cases repeat updateKeyboard's, so a change to one needs the
            /// same change in the other.
            /// </summary>
            private void updateXbox(Game1 game1, MainMenu mainMenu, Input input)
            {
                if(input.pressButton(Buttons.B, 0))
                {
                    GameStateManager.state = GameStateManager.GameState.splash;
                }
                else if(input.pressButton(Buttons.DPadUp,0) || input.pressUp(0))
                {
                    if(this.textEnum > 0) this.textEnum--;
                }
                else if (input.pressButton(Buttons.DPadDown,0) || input.pressDown(0))
                {
                    if (this.textEnum < (ShowTitle.TextEnum)(this.text.Count - 1)) this.textEnum++;
                }
                else if (input.pressButton(Buttons.A, 0))
                {
                    switch (this.textEnum)
                    {
                        case ShowTitle.TextEnum.play:
                            mainMenu.state = MainMenu.State.playScreen;
                            mainMenu.playScreen.enter();
                            break;

                        case ShowTitle.TextEnum.cheats:
                            mainMenu.state = MainMenu.State.cheatCodes;
                            break;

                        case ShowTitle.TextEnum.options:
                            mainMenu.state = MainMenu.State.optionsScreen;
                            mainMenu.optionManager.enter();
                            break;

                        case ShowTitle.TextEnum.extras:
                            mainMenu.state = MainMenu.State.extras;
                            break;

                        case ShowTitle.TextEnum.exit:
                            game1.Exit();
                            break;
                    }
                }
            }

            /// <summary>
            /// Text appears only once the logo has finished moving. Waiting and titleMove draw
            /// nothing here; the logo itself is drawn by MainMenu.draw.
            /// </summary>
            public void draw(SpriteBatch spriteBatch)
            {
                switch (this.phase)
                {
                    case ShowTitle.Phase.waiting:
                        break;
                    case ShowTitle.Phase.titleMove:
                        break;
                    case ShowTitle.Phase.active:
                        for (int i = 0; i < this.text.Count; i++)
                        {
                            this.text[i].draw(spriteBatch, Game1.dreamFont);
                        }
                        break;
                }
            }
        }

        #endregion

        #region PlayScreen

        /// <summary>
        /// Mode chooser reached from PLAY. Each confirmed entry hands over to the next screen and
        /// calls its enter(); Escape or B returns to the title.
        /// </summary>
        public class PlayScreen
        {
            /// <summary>
            /// Order matches the four text entries and doubles as their index for highlighting.
            /// </summary>
            private enum TextEnum
            {
                single,
                multi,
                online,
                tutorial
            }

            private List<SString> text;

            private PlayScreen.TextEnum textEnum;

            public PlayScreen()
            {
                this.text = new List<SString>();
                for (int i = 0; i < 4;i++ ) text.Add(new SString());

                this.text[0].INIT("SINGLEPLAYER", Color.White, ScreenDimensions.center, 0.5f);
                this.text[1].INIT("VERSUS", Color.White, ScreenDimensions.center, 0.5f);
                this.text[2].INIT("ONLINE", Color.White, ScreenDimensions.center, 0.5f);
                this.text[3].INIT("TUTORIAL", Color.White, ScreenDimensions.center, 0.5f);

                // Same stacking as the title menu, but starting 80 px above centre and with no gap
                // between entries.
                for (int i = 0; i < this.text.Count; i++)
                {
                    if (i == 0)
                    {
                        this.text[i].updatePosition(GlobalMethods.getV2(ScreenDimensions.center.X - (text[i].getWidth() / 2),
                            ScreenDimensions.center.Y - (text[i].getHeight() / 2) - 80));
                    }
                    else
                    {
                        this.text[i].updatePosition(GlobalMethods.getV2(ScreenDimensions.center.X - (text[i].getWidth() / 2), 
                            (int)text[i - 1].bottom()));
                    }
                }

                this.textEnum = PlayScreen.TextEnum.single;
            }
            public void enter()
            {
                this.textEnum = PlayScreen.TextEnum.single;
            }
            /// <summary>
            /// Reads input, then colours the entry at textEnum ninjaBlue and the rest white.
            /// </summary>
            public void update(MainMenu mainMenu, Game1 game1)
            {
                this.updateInput(mainMenu, game1.input);

                for(int i = 0; i < this.text.Count; i++)
                {
                    if (i == (int)this.textEnum) this.text[i].updateColor(Colors.ninjaBlue());
                    else this.text[i].updateColor(Color.White);
                }
            }

            private void updateInput(MainMenu mainMenu, Input input)
            {
                switch (SystemInfo.state)
                {
                    case SystemInfo.State.pc:
                        updateKeyboard(mainMenu, input);
                        break;

                    case SystemInfo.State.wp7:
                        break;

                    case SystemInfo.State.xbox:
                        updateXbox(mainMenu, input);
                        break;
                }
            }

            /// <summary>
            /// Escape returns to the title through enter(false), so the logo does not wait again;
            /// it is already at its top position. Down stops at tutorial and Up at single.
            /// </summary>
            private void updateKeyboard(MainMenu mainMenu, Input input)
            {
                if(input.pressKey(Keys.Escape) == true)
                {
                    mainMenu.state = MainMenu.State.showTitle;
                    mainMenu.showTitle.enter(false);
                }
                else if(input.pressKey(Keys.W) == true || input.pressKey(Keys.Up) == true)
                {
                    if (this.textEnum > 0) this.textEnum--;
                }
                else if (input.pressKey(Keys.S) == true || input.pressKey(Keys.Down) == true)
                {
                    if (this.textEnum < PlayScreen.TextEnum.tutorial) this.textEnum++;
                }
                else if (input.pressKey(Keys.Space) == true || input.pressKey(Keys.Enter) == true)
                {
                    // Routes: single → single-player ball-speed screen, multi → versus ball-speed
                    // screen, online → Live or system link choice, tutorial → tutorial pages. Each
                    // target's enter() runs, so it opens on its default entry.
                    switch (this.textEnum)
                    {
                        case PlayScreen.TextEnum.single:
                            mainMenu.state = MainMenu.State.singleBallDifficultyScreen;
                            mainMenu.overallDifficultyScreen.enter();
                            break;

                        case PlayScreen.TextEnum.multi:
                            mainMenu.state = MainMenu.State.multiDifficulty;
                            mainMenu.multiDifficultyScreen.enter();
                            break;

                        case PlayScreen.TextEnum.online:
                            mainMenu.state = MainMenu.State.sysOrPlayer;
                            mainMenu.systemPlayer.enter();
                            break;

                        case PlayScreen.TextEnum.tutorial:

                            mainMenu.tutorials.enter();

                            mainMenu.state = MainMenu.State.tutorials;                            
                            break;
                    }
                }
            }
            /// <summary>
            /// Gamepad 0 copy of updateKeyboard: B goes back, the D-pad or pressUp/pressDown moves,
            /// A confirms with the same routes.
            /// </summary>
            private void updateXbox(MainMenu mainMenu, Input input)
            {
                if(input.pressButton(Buttons.B, 0))
                {
                    mainMenu.state = MainMenu.State.showTitle;
                    mainMenu.showTitle.enter(false);
                }
                else if(input.pressButton(Buttons.DPadUp, 0) || input.pressUp(0))
                {
                    if (this.textEnum > 0) this.textEnum--;
                }
                else if (input.pressButton(Buttons.DPadDown, 0) || input.pressDown(0))
                {
                    if (this.textEnum < PlayScreen.TextEnum.tutorial) this.textEnum++;
                }
                else if (input.pressButton(Buttons.A, 0))
                {
                    switch (this.textEnum)
                    {
                        case PlayScreen.TextEnum.single:
                            mainMenu.state = MainMenu.State.singleBallDifficultyScreen;
                            mainMenu.overallDifficultyScreen.enter();
                            break;

                        case PlayScreen.TextEnum.multi:
                            mainMenu.state = MainMenu.State.multiDifficulty;
                            mainMenu.multiDifficultyScreen.enter();
                            break;

                        case PlayScreen.TextEnum.online:
                            mainMenu.state = MainMenu.State.sysOrPlayer;
                            mainMenu.systemPlayer.enter();
                            break;

                        case PlayScreen.TextEnum.tutorial:

                            mainMenu.tutorials.enter();

                            mainMenu.state = MainMenu.State.tutorials;
                            break;
                    }
                }
            }

            /// <summary>
            /// Draws every entry; colours were already set in update.
            /// </summary>
            public void draw(SpriteBatch spriteBatch)
            {
                for (int i = 0; i < this.text.Count; i++)
                {
                    this.text[i].draw(spriteBatch, Game1.dreamFont);
                }
            }
        }

        #endregion

        #region SelectCharacter

        /// <summary>
        /// Single-player kube picker: twelve kubes in a horizontal row, a lock over each, and the
        /// name and description of the highlighted one. Confirming an open kube stores its type in
        /// ArcadeMode.playerType and moves on to SelectDifficulty.
        /// </summary>
        public class SelectCharacter
        {
            /// <summary>
            /// Shared index into kubes, locks, text and name; all four lists are built with the
            /// same length in load.
            /// </summary>
            public int selectedChar;
            public List<Kube> kubes;
            public List<Lock> locks;
            public List<SString> text;
            public List<SString> name;
            public SString title;

            /// <summary>
            /// Puts the cursor back on the first kube; the row itself is not rebuilt.
            /// </summary>
            public void enter()
            {
                this.selectedChar = 0;
            }
            /// <summary>
            /// Creates one kube per KubeType value 0–11. KubeDescriptions.desc, names and colorOne
            /// are indexed with the same values, so each needs at least twelve entries.
            /// </summary>
            public void load(ContentManager content)
            {
                this.kubes = new List<Kube>();
                for (int i = 0; i < 12; i++)
                {
                    this.kubes.Add(new Kube());
                    this.kubes[i].load(content, (Kube.KubeType)i);
                    // Row layout. The first kube sits at half screen height and is offset by its
                    // scaled draw centre, so its left side lands 80 px in. Each later kube starts
                    // at the previous one's Right(). E.g. kubes 60 px wide with centre 30: the
                    // first is at X 110; if its Right() is 140, the second is at X 170.
                    if (i == 0) //initial offset
                    {
                        this.kubes[i].position = GlobalMethods.getV2(80 + this.kubes[i].scaledDrawCenter.X,
                            ScreenDimensions.height * 0.5f);
                    }
                    else //just left to right
                    {
                        this.kubes[i].position = GlobalMethods.getV2(this.kubes[i - 1].Right() + this.kubes[i].scaledDrawCenter.X,
                            this.kubes[i - 1].position.Y);
                    }

                    // The 120 passed here equals the dim alpha target updateKubes uses for
                    // unselected kubes, so the row starts in its unselected look.
                    this.kubes[i].initialize(this.kubes[i].position, Color.White, 0, 120, this.kubes[i].privateScale, SpriteEffects.None);
                }
                // Every description and name sits on the same fixed spot, 10% across and 68% or
                // 59% down. draw shows only the selected kube's pair, so they do not overlap.
                this.text = new List<SString>();
                for (int i = 0; i < this.kubes.Count; i++)
                {
                    text.Add(new SString());
                    text[i].INIT(KubeDescriptions.desc[i], Color.White, new Vector2(ScreenDimensions.width * 0.1f, ScreenDimensions.height * 0.68f), 0.4f);
                }

                this.name = new List<SString>();
                for (int i = 0; i < this.kubes.Count; i++)
                {
                    name.Add(new SString());
                    name[i].INIT(KubeDescriptions.names[i], KubeDescriptions.colorOne[i],
                        new Vector2(ScreenDimensions.width * 0.1f, ScreenDimensions.height * 0.59f), 0.4f);
                }
                title = new SString();
                title.INIT("CHOOSE CHARACTER", Color.White,
                    GlobalMethods.getV2(ScreenDimensions.width * 0.1f, ScreenDimensions.height * 0.1f), 0.4f);

                // One lock per kube; update overwrites its position on each call, placing it above
                // its kube.
                locks = new List<Lock>();
                for (int i = 0; i < this.kubes.Count; i++)
                {
                    this.locks.Add(new Lock(this.kubes[i].position, 0.5f));
                }
            }

            public void unload()
            {
                for (int i = 0; i < this.kubes.Count; i++)
                {
                    this.kubes[i].unload();
                }
            }

            /// <summary>
            /// Recomputes lock state from the save data on each update, before input is read, so
            /// confirm checks locks from this same update.
            /// </summary>
            public void update(MainMenu mainMenu, Game1 game1)
            {
                for (int i = 0; i < this.locks.Count; i++)
                {
                    // The lock sits 120 px above its kube's position.
                    this.locks[i].position = this.kubes[i].position;
                    this.locks[i].position.Y -= 120f;
                    // levelUnlocked is indexed by kube index, so the save data needs at least
                    // twelve entries here.
                    this.locks[i].isUnlocked = XmlSaveReader.saveData.levelUnlocked[i];
                    // In the trial only indices 0–4 can be open; later ones are forced shut after
                    // the save data is read.
                    if (TrialManager.isTrial)
                    {
                        if (i > 4)
                        {
                            this.locks[i].isUnlocked = false;
                        }
                    }
                }
                // Runs after the loop, so this cheat opens the twelfth kube even in the trial.
                if (Game1.ancientCheatCode) this.locks[11].isUnlocked = true;

                // Input runs before updateKubes, so a cursor move changes which kube grows in the
                // same update.
                this.updateInput(mainMenu, game1, game1.input);
                this.updateKubes();
            }

            private void updateInput(MainMenu mainMenu, Game1 game1, Input input)
            {
                switch (SystemInfo.state)
                {
                    case SystemInfo.State.pc:
                        this.updateKeyboard(mainMenu, game1, input);
                        break;

                    case SystemInfo.State.wp7:
                        break;

                    case SystemInfo.State.xbox:
                        this.updateXbox(mainMenu, game1, input);
                        break;
                }
            }

            /// <summary>
            /// Escape goes back to the ball-speed screen, whose enter() resets it to NORMAL. Left/A
            /// and Right/D move along the row and stop at both ends.
            /// </summary>
            private void updateKeyboard(MainMenu mainMenu, Game1 game1, Input input)
            {
                if (input.pressKey(Keys.Escape) == true)
                {
                    mainMenu.state = MainMenu.State.singleBallDifficultyScreen;
                    mainMenu.overallDifficultyScreen.enter();
                }
                else if (input.pressKey(Keys.Left) == true || input.pressKey(Keys.A) == true)
                {
                    if (this.selectedChar > 0) this.selectedChar--;
                }
                else if (input.pressKey(Keys.Right) == true || input.pressKey(Keys.D) == true)
                {
                    if (this.selectedChar < this.kubes.Count - 1) this.selectedChar++;
                }
                else if (input.pressKey(Keys.Enter) == true || input.pressKey(Keys.Space) == true)
                {

                    // A locked kube can still be picked while the unlock-all cheat is on.
                    // Otherwise confirming a locked kube does nothing and the screen stays put.
                    if (locks[selectedChar].isUnlocked || XmlSaveReader.unlockAllCheat == true)
                    {
                        // enter() resets the difficulty cursor and also applies a pending
                        // end-of-trial preselection.
                        mainMenu.state = MainMenu.State.selectDifficulty;
                        mainMenu.selectDifficulty.enter();

                        // The kube type is the row index cast to KubeType, so row order must
                        // follow the enum order used in load.
                        ArcadeMode.playerType = (Kube.KubeType)selectedChar;
                    }
                }
            }
            /// <summary>
            /// Gamepad version: B backs out, the D-pad or pressLeft/pressRight on pad 0 moves, and
            /// A confirms under the same lock rule.
            /// </summary>
            private void updateXbox(MainMenu mainMenu, Game1 game1, Input input)
            {
                if (input.pressButton(Buttons.B) == true)
                {
                    mainMenu.state = MainMenu.State.singleBallDifficultyScreen;
                    mainMenu.overallDifficultyScreen.enter();
                }
                else if (input.pressButton(Buttons.DPadLeft) == true || input.pressLeft(0))
                {
                    if (this.selectedChar > 0) this.selectedChar--;
                }
                else if (input.pressButton(Buttons.DPadRight) == true || input.pressRight(0))
                {
                    if (this.selectedChar < this.kubes.Count - 1) this.selectedChar++;
                }
                else if (input.pressButton(Buttons.A) == true)
                {                    
                    if (locks[selectedChar].isUnlocked || XmlSaveReader.unlockAllCheat == true)
                    {
                        mainMenu.state = MainMenu.State.selectDifficulty;
                        mainMenu.selectDifficulty.enter();

                        ArcadeMode.playerType = (Kube.KubeType)selectedChar;
                    }
                }
            }


            /// <summary>
            /// Animates the row on each update. The selected kube plays animation 4, grows toward
            /// 1.1× its privateScale and fades up to alpha 255. The others play animation 3, shrink
            /// toward 0.9× and fade to 120. Positions are then rebuilt left to right from the
            /// current sizes.
            /// </summary>
            public void updateKubes()
            {
                for (int i = 0; i < this.kubes.Count; i++)
                {
                    // Scale and alpha are copied into this local because increaseTo/decreaseTo
                    // take a ref, then written back.
                    float tempFloat;
                    if (i == this.selectedChar)
                    {
                        this.kubes[i].animator.enterAnimation(4);

                        #region scale and alpha
                        tempFloat = this.kubes[i].scale;
                        // The scale step is 0.5 per unit of Time.seconds. With privateScale 1,
                        // going from 0.9 to 1.1 takes 0.4 units of accumulated Time.seconds.
                        GlobalMethods.increaseTo(ref tempFloat, this.kubes[i].privateScale * 1.1f, 0.5f * Time.seconds);
                        this.kubes[i].scale = tempFloat;

                        tempFloat = this.kubes[i].alpha;
                        // Fade-in runs at 1020 per unit of Time.seconds against 480 for fade-out.
                        // So 120 → 255 (a change of 135) takes about 0.13 units and 255 → 120
                        // about 0.28.
                        GlobalMethods.increaseTo(ref tempFloat, 255, 1020 * Time.seconds);
                        this.kubes[i].alpha = tempFloat;
                        #endregion
                    }
                    else
                    {
                        this.kubes[i].animator.enterAnimation(3);

                        #region scale and alpha
                        tempFloat = this.kubes[i].scale;
                        GlobalMethods.decreaseTo(ref tempFloat, 0.9f * this.kubes[i].privateScale, 0.5f * Time.seconds);
                        this.kubes[i].scale = tempFloat;

                        tempFloat = this.kubes[i].alpha;
                        GlobalMethods.decreaseTo(ref tempFloat, 120, 480 * Time.seconds);
                        this.kubes[i].alpha = tempFloat;
                        #endregion
                    }

                    #region position
                    // Rebuilt on each update with DrawRight(), so a growing selected kube pushes
                    // the kubes to its right along instead of overlapping them.
                    if (i == 0) //initial offset
                    {
                        this.kubes[i].position = GlobalMethods.getV2(80 + this.kubes[i].scaledDrawCenter.X,
                            ScreenDimensions.height * 0.5f);
                    }
                    else //just left to right
                    {
                        this.kubes[i].position = GlobalMethods.getV2(this.kubes[i - 1].DrawRight() + this.kubes[i].scaledDrawCenter.X,
                            this.kubes[i - 1].position.Y);
                    }
                    #endregion
                }
            }
            /// <summary>
            /// Locks are hidden entirely while the unlock-all cheat is on. The title is drawn last
            /// so it sits over the row.
            /// </summary>
            public void draw(SpriteBatch spritebatch)
            {
                for (int i = 0; i < this.kubes.Count; i++)
                {
                    kubes[i].drawFromCenter(spritebatch, kubes[i].texture);
                    if (i == this.selectedChar)
                    {
                        name[i].draw(spritebatch, Game1.dreamFont);
                        text[i].draw(spritebatch, Game1.dreamFont);
                    }
                    if (!XmlSaveReader.unlockAllCheat)
                    {
                        locks[i].draw(spritebatch);
                    }
                }
                this.title.draw(spritebatch, Game1.dreamFont);
            }
        }

        #endregion

        #region SelectDifficulty

        /// <summary>
        /// Vertical list of eleven levels, each shown as a kube with a lock and a label. The
        /// selected kube slides to targetPosition and the others re-stack above and below it.
        /// Confirming starts an arcade match at that level; in the trial, level 5 asks for a
        /// purchase instead.
        /// </summary>
        public class SelectDifficulty
        {
            /// <summary>
            /// Set by MainMenu.enterFromArcadeTrial; the next enter() consumes it and starts the
            /// cursor on level 5.
            /// </summary>
            public static bool endOfTrialReached;

            private int selectedChar;
            /// <summary>
            /// The Y the selected kube slides to, 45% of screen height. X is 200, the column's X,
            /// used in load.
            /// </summary>
            private Vector2 targetPosition;
            public List<Kube> kubes;
            public List<SString> difficultyString;
            public List<Lock> locks;

            /// <summary>
            /// Creates the eleven empty kubes and labels for load to fill; the lock list is created
            /// in load.
            /// </summary>
            public SelectDifficulty()
            {
                this.targetPosition = new Vector2(200, ScreenDimensions.height * 0.45f);

                this.kubes = new List<Kube>();
                this.difficultyString = new List<SString>();

                for (int i = 0; i < 11; i++)
                {
                    this.kubes.Add(new Kube());
                    this.difficultyString.Add(new SString());
                }
            }
            public void enter()
            {
                this.selectedChar = 0;

                if (SelectDifficulty.endOfTrialReached == true)
                {
                    SelectDifficulty.endOfTrialReached = false;
                    this.selectedChar = 5;
                }
            }
            /// <summary>
            /// Stacks the column downward from Y 200. Each kube is placed at the previous one's
            /// DrawBottom, then moved down by its own scaled draw centre so its top meets that
            /// bottom. E.g. previous bottom 260 and draw centre 30 → this kube at Y 290.
            /// </summary>
            public void load(ContentManager content)
            {
                this.locks = new List<Lock>();
                for (int i = 0; i < kubes.Count; i++)
                {
                    // Level i uses kube type i, so the eleven levels show the first eleven kube
                    // types in enum order.
                    kubes[i].load(content, (Kube.KubeType)i);
                    if (i == 0)
                    {
                        kubes[i].initialize(GlobalMethods.getV2(this.targetPosition.X, 200), Color.White,
                            0, 255, kubes[i].privateScale, SpriteEffects.None);
                    }
                    else
                    {
                        kubes[i].initialize(GlobalMethods.getV2(kubes[i - 1].position.X, kubes[i - 1].DrawBottom()), Color.White,
                            0, 255, kubes[i].privateScale, SpriteEffects.None);

                        kubes[i].position = GlobalMethods.getV2(kubes[i].position.X, kubes[i].position.Y + kubes[i].scaledDrawCenter.Y);
                    }

                    // The lock starts at the kube's position; update re-places it on each call.
                    this.locks.Add(new Lock(kubes[i].position, 0.5f));
                }

                // Labels sit 100 px right of each kube, coloured by tier: aqua, yellow, orange,
                // red, purple. Their Y is reset on each update in updateKubes, so only X matters
                // here.
                this.difficultyString[0].INIT("BEGINNER", Color.Aqua,
                    GlobalMethods.getV2(kubes[0].DrawRight() + 100, kubes[0].position.Y), 0.5f);
                this.difficultyString[1].INIT("VERY EASY", Color.Aqua,
                    GlobalMethods.getV2(kubes[1].DrawRight() + 100, kubes[1].position.Y), 0.5f);
                this.difficultyString[2].INIT("EASY", Color.Aqua,
                    GlobalMethods.getV2(kubes[2].DrawRight() + 100, kubes[2].position.Y), 0.5f);
                this.difficultyString[3].INIT("MEDIUM", Color.Yellow,
                    GlobalMethods.getV2(kubes[3].DrawRight() + 100, kubes[3].position.Y), 0.5f);
                this.difficultyString[4].INIT("HARD", Color.Yellow,
                    GlobalMethods.getV2(kubes[4].DrawRight() + 100, kubes[4].position.Y), 0.5f);
                this.difficultyString[5].INIT("TOUGH", Color.Orange,
                    GlobalMethods.getV2(kubes[5].DrawRight() + 100, kubes[5].position.Y), 0.5f);
                this.difficultyString[6].INIT("VERY TOUGH", Color.Orange,
                    GlobalMethods.getV2(kubes[6].DrawRight() + 100, kubes[6].position.Y), 0.5f);
                this.difficultyString[7].INIT("SUPER TOUGH", Color.Orange,
                    GlobalMethods.getV2(kubes[7].DrawRight() + 100, kubes[7].position.Y), 0.5f);
                this.difficultyString[8].INIT("ULTRA TOUGH", Color.Red,
                    GlobalMethods.getV2(kubes[8].DrawRight() + 100, kubes[8].position.Y), 0.5f);
                this.difficultyString[9].INIT("INSANE", Color.Red,
                    GlobalMethods.getV2(kubes[9].DrawRight() + 100, kubes[9].position.Y), 0.5f);
                this.difficultyString[10].INIT("EPIC", Color.MediumPurple,
                    GlobalMethods.getV2(kubes[10].DrawRight() + 100, kubes[10].position.Y), 0.5f);
            }
            public void unload()
            {
                for (int i = 0; i < kubes.Count; i++)
                {
                    kubes[i].unload();
                }
            }

            /// <summary>
            /// Rebuilds lock state from the save data on each update, then handles input and
            /// animation.
            /// </summary>
            public void update(MainMenu mainMenu, Game1 game1)
            {
                for (int i = 0; i < this.locks.Count; i++)
                {
                    this.locks[i].position = this.kubes[i].position;
                    // The lock is shifted right by half the kube's scaled width, onto its right
                    // side.
                    this.locks[i].position.X += this.kubes[i].scaledWidth / 2;
                    this.locks[i].isUnlocked = XmlSaveReader.saveData.levelUnlocked[i];

                    // A level whose predecessor is unlocked is shown open too, so the first
                    // not-yet-unlocked level is playable. E.g. levelUnlocked T, T, F, F → locks 0,
                    // 1 and 2 open, 3 onward shut.
                    if (i > 0)
                    {
                        if (!XmlSaveReader.saveData.levelUnlocked[i] && XmlSaveReader.saveData.levelUnlocked[i - 1])
                        {
                            this.locks[i].isUnlocked = true;
                        }
                    }

                    // The trial override is applied last, so levels 5–10 stay locked in the trial
                    // whatever the save data says.
                    if (TrialManager.isTrial)
                    {
                        if (i > 4)
                        {
                            this.locks[i].isUnlocked = false;
                        }
                    }
                }

                // Input runs before updateKubes, so the column starts moving toward a newly
                // selected level in the same update.
                this.updateInput(game1, mainMenu);
                this.updateKubes();
            }

            private void updateInput(Game1 game1, MainMenu mainMenu)
            {
                switch (SystemInfo.state)
                {
                    case SystemInfo.State.pc:
                        this.updateInput_Keyboard(game1, mainMenu, game1.input);
                        break;

                    case SystemInfo.State.wp7:
                        break;

                    case SystemInfo.State.xbox:
                        this.updateInput_Xbox(game1, mainMenu, game1.input);
                        break;
                }
            }

            private void updateInput_Keyboard(Game1 game1, MainMenu mainMenu, Input input)
            {
                // Escape returns to character select without calling enter(), so the previously
                // highlighted kube is still selected there.
                if (input.pressKey(Keys.Escape) == true)
                {
                    mainMenu.state = MainMenu.State.selectChar;
                }
                else if (input.pressKey(Keys.Up) == true || input.pressKey(Keys.W) == true)
                {
                    if (this.selectedChar > 0) this.selectedChar--;
                }
                else if (input.pressKey(Keys.Down) == true || input.pressKey(Keys.S) == true)
                {
                    if (this.selectedChar < this.kubes.Count - 1) this.selectedChar++;
                }
                else if (input.pressKey(Keys.Enter) || input.pressKey(Keys.Space))
                {
                    // In the trial, level 5 opens the purchase prompt instead of checking the
                    // lock; this matches the trial lock drawn on that row.
                    if (this.selectedChar == 5 && TrialManager.isTrial == true)
                    {
                        game1.attemptPurchase();
                    }
                    else if (this.locks[selectedChar].isUnlocked == true)
                    {
                        // The level index is cast straight to ArcadeMode.Level, so the list order
                        // must match that enum's order.
                        game1.arcadeMode.beginNewMatch((ArcadeMode.Level)this.selectedChar);
                    }
                }
            }
            /// <summary>
            /// Gamepad version with B, the D-pad or pressUp/pressDown on pad 0, and A, using the
            /// same trial and lock rules.
            /// </summary>
            private void updateInput_Xbox(Game1 game1, MainMenu mainMenu, Input input)
            {
                if(input.pressButton(Buttons.B))
                {
                    mainMenu.state = MainMenu.State.selectChar;
                }
                else if(input.pressButton(Buttons.DPadUp) || input.pressUp(0))
                {
                    if (this.selectedChar > 0) this.selectedChar--;
                }
                else if (input.pressButton(Buttons.DPadDown) || input.pressDown(0))
                {
                    if (this.selectedChar < this.kubes.Count - 1) this.selectedChar++;
                }
                else if (input.pressButton(Buttons.A))
                {
                    if (this.selectedChar == 5 && TrialManager.isTrial == true)
                    {
                        game1.attemptPurchase();
                    }
                    else if (this.locks[selectedChar].isUnlocked == true)
                    {
                        game1.arcadeMode.beginNewMatch((ArcadeMode.Level)this.selectedChar);
                    }
                }
            }

            /// <summary>
            /// On each update it resizes and fades the kubes, slides the selected one toward
            /// targetPosition.Y, and re-stacks the rest outward from it. Finally it aligns each
            /// label with its kube.
            /// </summary>
            private void updateKubes()
            {
                for (int i = 0; i < kubes.Count; i++)
                {
                    #region the selected char
                    if (i == this.selectedChar)
                    {
                        float tempFloat = kubes[i].scale;
                        // The selected kube grows to 1.2× privateScale at one unit per unit of
                        // Time.seconds; its alpha climbs at 510 per unit (255 × 2). The others
                        // return to privateScale and alpha 120 at the same rates.
                        GlobalMethods.increaseTo(ref tempFloat, kubes[i].privateScale * 1.2f, Time.seconds);
                        kubes[i].scale = tempFloat;

                        tempFloat = kubes[i].alpha;
                        GlobalMethods.increaseTo(ref tempFloat, 255, 255 * Time.seconds * 2);
                        kubes[i].alpha = tempFloat;
                    }
                    else
                    {
                        float tempFloat = kubes[i].scale;
                        GlobalMethods.decreaseTo(ref tempFloat, kubes[i].privateScale, Time.seconds);
                        kubes[i].scale = tempFloat;

                        tempFloat = kubes[i].alpha;
                        GlobalMethods.decreaseTo(ref tempFloat, 120, 255 * Time.seconds * 2);
                        kubes[i].alpha = tempFloat;
                    }

                    if (i == this.selectedChar)
                    {
                        float tempFloat = kubes[i].position.Y;
                        // Moves toward the target from either side at one screen height per unit
                        // of Time.seconds; a kube already on the target stays put.
                        if (kubes[i].position.Y < this.targetPosition.Y)
                        {
                            GlobalMethods.increaseTo(ref tempFloat, this.targetPosition.Y,
                                Time.seconds * ScreenDimensions.height);
                        }
                        else if (kubes[i].position.Y > this.targetPosition.Y)
                        {
                            GlobalMethods.decreaseTo(ref tempFloat, this.targetPosition.Y,
                                Time.seconds * ScreenDimensions.height);
                        }
                        this.kubes[i].position = GlobalMethods.getV2(this.kubes[i].position.X, tempFloat);
                        this.kubes[i].animator.enterAnimation(4);
                    }
                    else
                    {
                        this.kubes[i].animator.enterAnimation(3);
                    }
                    #endregion
                }

                #region Kubes above
                // Walks upward from the kube just above the selection, so each kube is placed
                // against a neighbour already moved in this update. end puts its bottom 2 px above
                // the next kube's top: e.g. next top 300, scaledHeight 60, draw centre 30 → end
                // 268.
                for (int i = this.selectedChar - 1; i >= 0; i--)
                {
                    float pos = this.kubes[i].position.Y;
                    float end = this.kubes[i + 1].DrawTop() - this.kubes[i].scaledHeight + this.kubes[i].scaledDrawCenter.Y - 2;

                    if (pos < end)
                    {
                        GlobalMethods.increaseTo(ref pos, end, ScreenDimensions.height * Time.seconds);
                        this.kubes[i].position = GlobalMethods.getV2(this.kubes[i].position.X, pos);
                    }
                    else
                    {
                        GlobalMethods.decreaseTo(ref pos, end, ScreenDimensions.height * Time.seconds);
                        this.kubes[i].position = GlobalMethods.getV2(this.kubes[i].position.X, pos);
                    }
                }
                #endregion
                #region Kubes below
                // The same idea downward: end puts each kube's top 2 px below the previous kube's
                // bottom, e.g. previous bottom 400 and draw centre 30 → end 432.
                for (int i = this.selectedChar + 1; i < this.kubes.Count; i++)
                {
                    float pos = this.kubes[i].position.Y;
                    float end = this.kubes[i - 1].DrawBottom() + this.kubes[i].scaledDrawCenter.Y + 2;

                    if (pos < end)
                    {
                        GlobalMethods.increaseTo(ref pos, end, ScreenDimensions.height * Time.seconds);
                        this.kubes[i].position = GlobalMethods.getV2(this.kubes[i].position.X, pos);
                    }
                    else
                    {
                        GlobalMethods.decreaseTo(ref pos, end, ScreenDimensions.height * Time.seconds);
                        this.kubes[i].position = GlobalMethods.getV2(this.kubes[i].position.X, pos);
                    }
                }
                #endregion

                // Keeps each label vertically centred on its kube as the column scrolls; X stays
                // as set in load.
                for (int i = 0; i < this.difficultyString.Count; i++)
                {
                    difficultyString[i].updatePosition(GlobalMethods.getV2(difficultyString[i].position.X, kubes[i].position.Y - difficultyString[i].getHeight() / 2));
                }
            }
            /// <summary>
            /// Only the selected label is drawn. In the trial, row 5 gets the trial lock graphic in
            /// place of its normal lock.
            /// </summary>
            public void draw(SpriteBatch spriteBatch)
            {
                for (int i = 0; i < this.kubes.Count; i++)
                {
                    this.kubes[i].drawFromCenter(spriteBatch, kubes[i].texture);
                    if (i == this.selectedChar) this.difficultyString[i].draw(spriteBatch,Game1.dreamFont);
                    if (i == 5 && TrialManager.isTrial)
                    {
                        this.locks[i].drawTrialLock(spriteBatch);
                    }
                    else
                    {
                        this.locks[i].draw(spriteBatch);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Logo sprite. It is loaded once, recentred by enter(), and slid to the top of the screen
        /// by moveUp while ShowTitle is in titleMove.
        /// </summary>
        public class Title : Sprite
        {
            private Texture2D texture;

            public void load(ContentManager content)
            {
                this.texture = content.Load<Texture2D>("Title\\KubeBallTitle");
                this.animator = new Animator();
                // A single animation cell covering the whole texture.
                this.animator.addCell(this.texture.Width, this.texture.Height);
                // Starts centred, so the first title visit has somewhere to slide from.
                this.enter();
            }
            public void unload()
            {
                this.texture.Dispose();
                this.texture = null;
            }

            public void enter()
            {
                this.initialize(ScreenDimensions.center, Color.White, 0, 255, 1, SpriteEffects.None);
            }

            /// <summary>
            /// Returns false while still moving. The stop line is 10% of screen height plus half
            /// the scaled height. Each call moves up by Time.seconds / 4 of the screen height. When
            /// a step passes the line, the next call snaps onto it and returns true. E.g. a 3 px
            /// step and a line at 172: from 174 → 171 (false), then 172 (true).
            /// </summary>
            public bool moveUp()
            {
                if (this.position.Y > ScreenDimensions.height * 0.1f + this.scaledHeight / 2)
                {
                    this.position = GlobalMethods.getV2(this.position.X,
                    this.position.Y - Time.seconds / 4 * ScreenDimensions.height);
                }
                else
                {
                    this.position = GlobalMethods.getV2(this.position.X,
                        ScreenDimensions.height * 0.1f + this.scaledHeight / 2);
                    return true;
                }
                return false;
            }

            public void draw(SpriteBatch spriteBatch)
            {
                base.draw(spriteBatch, this.texture);
            }
        }

        /// <summary>
        /// Player one's kube picker for versus. It uses the same row as SelectCharacter, but
        /// selection also needs the kube index to be within the highest level beaten. Confirming
        /// hands over to player two's picker.
        /// </summary>
        public class MultiplayerSelectCharacter_One
        {
            public int selectedChar;
            public List<Kube> kubes;
            public List<SString> text;
            public List<SString> name;
            public List<Lock> locks;
            public SString title;

            public void enter()
            {
                this.selectedChar = 0;
            }
            public void load(ContentManager content)
            {
                this.kubes = new List<Kube>();
                this.locks = new List<Lock>();
                for (int i = 0; i < 12; i++)
                {
                    this.kubes.Add(new Kube());
                    this.kubes[i].load(content, (Kube.KubeType)i);
                    if (i == 0) //initial offset
                    {
                        this.kubes[i].position = GlobalMethods.getV2(80 + this.kubes[i].scaledDrawCenter.X,
                            ScreenDimensions.height * 0.5f);
                    }
                    else //just left to right
                    {
                        this.kubes[i].position = GlobalMethods.getV2(this.kubes[i - 1].Right() + this.kubes[i].scaledDrawCenter.X,
                            this.kubes[i - 1].position.Y);
                    }

                    this.kubes[i].initialize(this.kubes[i].position, Color.White, 0, 120, this.kubes[i].privateScale, SpriteEffects.None);
                    this.locks.Add(new Lock(kubes[i].position, 0.5f));
                }
                this.text = new List<SString>();
                for (int i = 0; i < this.kubes.Count; i++)
                {
                    text.Add(new SString());
                    text[i].INIT(KubeDescriptions.desc[i], Color.White, new Vector2(ScreenDimensions.width * 0.1f, ScreenDimensions.height * 0.68f), 0.4f);
                }

                this.name = new List<SString>();
                for (int i = 0; i < this.kubes.Count; i++)
                {
                    name.Add(new SString());
                    name[i].INIT(KubeDescriptions.names[i], KubeDescriptions.colorOne[i],
                        new Vector2(ScreenDimensions.width * 0.1f, ScreenDimensions.height * 0.59f), 0.4f);
                }
                title = new SString();
                title.INIT("PLAYER 1", Color.White,
                    GlobalMethods.getV2(ScreenDimensions.width * 0.1f, ScreenDimensions.height * 0.1f), 0.4f);
            }
            public void unload()
            {
                for (int i = 0; i < this.kubes.Count; i++)
                {
                    this.kubes[i].unload();
                }
            }

            /// <summary>
            /// Input and animation run before the locks are refreshed here, so confirm checks the
            /// lock state computed on the previous update.
            /// </summary>
            public void update(MainMenu mainMenu, Game1 game1)
            {
                this.updateInput(mainMenu, game1, game1.input);
                this.updateKubes();

                for (int i = 0; i < this.locks.Count; i++)
                {
                    this.locks[i].position = this.kubes[i].position;
                    this.locks[i].position.Y -= 120f;
                    this.locks[i].isUnlocked = XmlSaveReader.saveData.levelUnlocked[i];
                    // Unlock-all opens every lock, but the trial check below relocks indices above
                    // 4, and the ancient cheat then reopens index 11.
                    if (XmlSaveReader.unlockAllCheat)
                    {
                        this.locks[i].isUnlocked = true;
                    }
                    if (TrialManager.isTrial)
                    {
                        if (i > 4)
                        {
                            this.locks[i].isUnlocked = false;
                        }
                    }
                }
                // Applied after the trial override, so index 11 is open under this cheat even in
                // the trial.
                if (Game1.ancientCheatCode) this.locks[11].isUnlocked = true;
            }

            private void updateInput(MainMenu mainMenu, Game1 game1, Input input)
            {
                switch (SystemInfo.state)
                {
                    case SystemInfo.State.pc:
                        this.updateKeyboard(mainMenu, game1, input);
                        break;

                    case SystemInfo.State.wp7:
                        break;

                    case SystemInfo.State.xbox:
                        this.updateXbox(mainMenu, game1, input);
                        break;
                }
            }

            /// <summary>
            /// Escape goes back to the play screen, not the versus ball-speed screen. Left/A and
            /// Right/D move and stop at both ends.
            /// </summary>
            private void updateKeyboard(MainMenu mainMenu, Game1 game1, Input input)
            {
                if (input.pressKey(Keys.Escape))
                {
                    mainMenu.state = MainMenu.State.playScreen;
                    mainMenu.playScreen.enter();
                }
                else if (input.pressKey(Keys.Left) || input.pressKey(Keys.A))
                {
                    if (this.selectedChar > 0) this.selectedChar--;
                }
                else if (input.pressKey(Keys.Right) || input.pressKey(Keys.D))
                {
                    if (this.selectedChar < this.kubes.Count - 1) this.selectedChar++;
                }
                else if (input.pressKey(Keys.Enter) || input.pressKey(Keys.Space))
                {
                    // Confirm first needs an open lock. Under the ancient cheat, index 11 passes
                    // straight through. Otherwise the index must not exceed
                    // XmlSaveReader.highestLevelBeat() unless unlock-all is on. E.g. with highest
                    // beaten 3, kubes 0–3 can be chosen.
                    if (locks[selectedChar].isUnlocked)

                    {
                        #region ancient cheat code
                        if (Game1.ancientCheatCode && this.selectedChar == 11)
                        {
                            this.moveOn(mainMenu, game1);
                            // The return skips the highest-level check below.
                            return;
                        }
                        #endregion

                        if (selectedChar <= XmlSaveReader.highestLevelBeat() || XmlSaveReader.unlockAllCheat == true) this.moveOn(mainMenu, game1);
                    }
                }
            }
            /// <summary>
            /// Gamepad copy of updateKeyboard: B backs out, the D-pad or pressLeft/pressRight on
            /// pad 0 moves, and A confirms under the same rules.
            /// </summary>
            private void updateXbox(MainMenu mainMenu, Game1 game1, Input input)
            {
                if (input.pressButton(Buttons.B))
                {
                    mainMenu.state = MainMenu.State.playScreen;
                    mainMenu.playScreen.enter();
                }
                else if (input.pressButton(Buttons.DPadLeft) || input.pressLeft(0))
                {
                    if (this.selectedChar > 0) this.selectedChar--;
                }
                else if (input.pressButton(Buttons.DPadRight) || input.pressRight(0))
                {
                    if (this.selectedChar < this.kubes.Count - 1) this.selectedChar++;
                }
                else if (input.pressButton(Buttons.A))
                {
                    if (locks[selectedChar].isUnlocked)

                    {
                        #region ancient cheat code
                        if (Game1.ancientCheatCode && this.selectedChar == 11)
                        {
                            this.moveOn(mainMenu, game1);
                            return;
                        }
                        #endregion

                        #region different release type controls
                        if (selectedChar <= XmlSaveReader.highestLevelBeat() || XmlSaveReader.unlockAllCheat == true) this.moveOn(mainMenu, game1);
                        #endregion
                    }
                }
            }
            /// <summary>
            /// Opens player two's picker in its press-start phase and records player one's kube
            /// type for MultiplayerMode.
            /// </summary>
            private void moveOn(MainMenu mainMenu, Game1 game1)
            {
                mainMenu.state = MainMenu.State.multiCharSelectTwo;
                mainMenu.selectCharTwo.enter();
                MultiplayerMode.playerOneType = (Kube.KubeType)this.selectedChar;
            }

            /// <summary>
            /// The same row animation and left-to-right re-layout as SelectCharacter.updateKubes.
            /// </summary>
            public void updateKubes()
            {
                for (int i = 0; i < this.kubes.Count; i++)
                {
                    float tempFloat;
                    if (i == this.selectedChar)
                    {
                        this.kubes[i].animator.enterAnimation(4);

                        #region scale and alpha
                        tempFloat = this.kubes[i].scale;
                        GlobalMethods.increaseTo(ref tempFloat, this.kubes[i].privateScale * 1.1f, 0.5f * Time.seconds);
                        this.kubes[i].scale = tempFloat;

                        tempFloat = this.kubes[i].alpha;
                        GlobalMethods.increaseTo(ref tempFloat, 255, 1020 * Time.seconds);
                        this.kubes[i].alpha = tempFloat;
                        #endregion
                    }
                    else
                    {
                        this.kubes[i].animator.enterAnimation(3);

                        #region scale and alpha
                        tempFloat = this.kubes[i].scale;
                        GlobalMethods.decreaseTo(ref tempFloat, 0.9f * this.kubes[i].privateScale, 0.5f * Time.seconds);
                        this.kubes[i].scale = tempFloat;

                        tempFloat = this.kubes[i].alpha;
                        GlobalMethods.decreaseTo(ref tempFloat, 120, 480 * Time.seconds);
                        this.kubes[i].alpha = tempFloat;
                        #endregion
                    }

                    #region position
                    if (i == 0) //initial offset
                    {
                        this.kubes[i].position = GlobalMethods.getV2(80 + this.kubes[i].scaledDrawCenter.X,
                            ScreenDimensions.height * 0.5f);
                    }
                    else //just left to right
                    {
                        this.kubes[i].position = GlobalMethods.getV2(this.kubes[i - 1].DrawRight() + this.kubes[i].scaledDrawCenter.X,
                            this.kubes[i - 1].position.Y);
                    }
                    #endregion
                }
            }
            /// <summary>
            /// Locks are drawn whatever the unlock-all cheat says; update has already marked them
            /// open in that case.
            /// </summary>
            public void draw(SpriteBatch spritebatch)
            {
                for (int i = 0; i < this.kubes.Count; i++)
                {
                    kubes[i].drawFromCenter(spritebatch, kubes[i].texture);
                    if (i == this.selectedChar)
                    {
                        name[i].draw(spritebatch, Game1.dreamFont);
                        text[i].draw(spritebatch, Game1.dreamFont);
                    }
                    locks[i].draw(spritebatch);
                }
                this.title.draw(spritebatch, Game1.dreamFont);
            }
        }

        /// <summary>
        /// Player two's picker. It first waits for a start press, which on xbox binds a second
        /// controller. It then works like player one's picker, with gamepad input from controller
        /// slot 1. Confirming starts the versus match.
        /// </summary>
        public class MultiplayerSelectCharacter_Two
        {
            /// <summary>
            /// Stays in pressStart until a start press is seen, then switches to chooseCharacter.
            /// </summary>
            private enum StartState
            {
                pressStart,
                chooseCharacter
            }
            public int selectedChar;
            public List<Kube> kubes;
            public List<SString> text;
            public List<SString> name;
            public List<Lock> locks;
            public SString title;

            private StartState state;


            /// <summary>
            /// Returns to the press-start phase and re-INITs the title text, so each visit needs a
            /// new start press; the title object comes from load.
            /// </summary>
            public void enter()
            {
                this.selectedChar = 0;
                this.state = StartState.pressStart;
                this.title.INIT("PRESS START", Color.Red,
                    GlobalMethods.getV2(ScreenDimensions.width * 0.1f, ScreenDimensions.height * 0.1f), 0.4f);
            }
            public void load(ContentManager content)
            {
                this.kubes = new List<Kube>();
                this.locks = new List<Lock>();
                for (int i = 0; i < 12; i++)
                {
                    this.kubes.Add(new Kube());
                    this.kubes[i].load(content, (Kube.KubeType)i);
                    if (i == 0) //initial offset
                    {
                        this.kubes[i].position = GlobalMethods.getV2(80 + this.kubes[i].scaledDrawCenter.X,
                            ScreenDimensions.height * 0.5f);
                    }
                    else //just left to right
                    {
                        this.kubes[i].position = GlobalMethods.getV2(this.kubes[i - 1].Right() + this.kubes[i].scaledDrawCenter.X,
                            this.kubes[i - 1].position.Y);
                    }

                    this.kubes[i].initialize(this.kubes[i].position, Color.White, 0, 120, this.kubes[i].privateScale, SpriteEffects.None);
                    this.locks.Add(new Lock(this.kubes[i].position, 0.5f));
                }
                this.text = new List<SString>();
                for (int i = 0; i < this.kubes.Count; i++)
                {
                    text.Add(new SString());
                    text[i].INIT(KubeDescriptions.desc[i], Color.White, new Vector2(ScreenDimensions.width * 0.1f, ScreenDimensions.height * 0.68f), 0.4f);
                }

                this.name = new List<SString>();
                for (int i = 0; i < this.kubes.Count; i++)
                {
                    name.Add(new SString());
                    name[i].INIT(KubeDescriptions.names[i], KubeDescriptions.colorOne[i],
                        new Vector2(ScreenDimensions.width * 0.1f, ScreenDimensions.height * 0.59f), 0.4f);
                }
                title = new SString();
                title.INIT("PRESS START", Color.Red,
                    GlobalMethods.getV2(ScreenDimensions.width * 0.1f, ScreenDimensions.height * 0.1f), 0.4f);
            }
            public void unload()
            {
                for (int i = 0; i < this.kubes.Count; i++)
                {
                    this.kubes[i].unload();
                }
            }

            /// <summary>
            /// exit() is checked first in both phases, so backing out to player one's picker works
            /// before and after the start press.
            /// </summary>
            public void update(MainMenu mainMenu, Game1 game1)
            {
                if (this.exit(game1.input))
                {
                    mainMenu.state = MainMenu.State.multiCharSelectOne;
                    mainMenu.selectCharOne.enter();
                }
                else
                {
                    switch (this.state)
                    {
                        case StartState.pressStart:
                            // On the update where the start press is seen, only the phase and
                            // title change. Character input begins on the next update, so the same
                            // press does not also confirm a kube.
                            if (this.pressStart(game1) == true)
                            {
                                this.state = StartState.chooseCharacter;
                                this.title.INIT("PLAYER 2", Color.White,
                                GlobalMethods.getV2(ScreenDimensions.width * 0.1f, ScreenDimensions.height * 0.1f), 0.4f);
                            }
                            break;
                        case StartState.chooseCharacter:
                            this.updateInput(mainMenu, game1, game1.input);
                            break;
                    }
                }
                // Animation and lock refresh run in both phases, so the row stays live behind the
                // press-start prompt.
                this.updateKubes();

                for (int i = 0; i < this.locks.Count; i++)
                {
                    this.locks[i].position = this.kubes[i].position;
                    this.locks[i].position.Y -= 120f;
                    this.locks[i].isUnlocked = XmlSaveReader.saveData.levelUnlocked[i];
                    if (XmlSaveReader.unlockAllCheat)
                    {
                        this.locks[i].isUnlocked = true;
                    }
                    if (TrialManager.isTrial)
                    {
                        if (i > 4)
                        {
                            this.locks[i].isUnlocked = false;
                        }
                    }
                }
                if (Game1.ancientCheatCode) this.locks[11].isUnlocked = true;
            }

            private void updateInput(MainMenu mainMenu, Game1 game1, Input input)
            {
                switch (SystemInfo.state)
                {
                    case SystemInfo.State.pc:
                        this.updateKeyboard(mainMenu, game1, input);
                        break;

                    case SystemInfo.State.wp7:
                        break;

                    case SystemInfo.State.xbox:
                        this.updateXbox(mainMenu, game1, input);
                        break;
                }
            }
            /// <summary>
            /// Keyboard rules as for player one: Escape returns to player one's picker, Left/A and
            /// Right/D move, and confirm uses the same lock and highest-level checks.
            /// </summary>
            private void updateKeyboard(MainMenu mainMenu, Game1 game1, Input input)
            {
                if (input.pressKey(Keys.Escape))
                {
                    mainMenu.state = MainMenu.State.multiCharSelectOne;
                    mainMenu.selectCharOne.enter();
                }
                else if (input.pressKey(Keys.Left) || input.pressKey(Keys.A))
                {
                    if (this.selectedChar > 0) this.selectedChar--;
                }
                else if (input.pressKey(Keys.Right) || input.pressKey(Keys.D))
                {
                    if (this.selectedChar < this.kubes.Count - 1) this.selectedChar++;
                }
                else if (input.pressKey(Keys.Enter) || input.pressKey(Keys.Space))
                {
                    if (locks[selectedChar].isUnlocked)

                    {
                        #region ancient cheat code
                        if (Game1.ancientCheatCode && this.selectedChar == 11)
                        {
                            this.moveOn(mainMenu, game1);
                            return;
                        }
                        #endregion

                        if (selectedChar <= XmlSaveReader.highestLevelBeat() || XmlSaveReader.unlockAllCheat == true) this.moveOn(mainMenu, game1);
                    }
                }
            }
            /// <summary>
            /// Navigation and confirm read controller slot 1, the one bound in pressStart. B on
            /// either slot 0 or 1 returns to player one's picker.
            /// </summary>
            private void updateXbox(MainMenu mainMenu, Game1 game1, Input input)
            {
                if (input.pressButton(Buttons.B, 1) || input.pressButton(Buttons.B, 0))
                {
                    mainMenu.state = MainMenu.State.multiCharSelectOne;
                    mainMenu.selectCharOne.enter();
                }
                else if (input.pressButton(Buttons.DPadLeft, 1) || input.pressLeft(1))
                {
                    if (this.selectedChar > 0) this.selectedChar--;
                }
                else if (input.pressButton(Buttons.DPadRight, 1) || input.pressRight(1))
                {
                    if (this.selectedChar < this.kubes.Count - 1) this.selectedChar++;
                }
                else if (input.pressButton(Buttons.A, 1))
                {
                    if (locks[selectedChar].isUnlocked)

                    {
                        #region ancient cheat code
                        if (Game1.ancientCheatCode && this.selectedChar == 11)
                        {
                            this.moveOn(mainMenu, game1);
                            return;
                        }
                        #endregion

                        #region different release type controls
                        if (selectedChar <= XmlSaveReader.highestLevelBeat() || XmlSaveReader.unlockAllCheat == true) this.moveOn(mainMenu, game1);
                        #endregion
                    }
                }
            }
            /// <summary>
            /// True for Escape on pc or B on controller slot 1 on xbox; on wp7 it returns false.
            /// </summary>
            private bool exit(Input input)
            {
                switch(SystemInfo.state)
                {
                    case SystemInfo.State.pc:
                        if (input.pressKey(Keys.Escape)) return true;
                        break;

                    case SystemInfo.State.wp7:
                        break;

                    case SystemInfo.State.xbox:
                        if (input.pressButton(Buttons.B, 1)) return true;
                        break;
                }
                return false;
            }
            /// <summary>
            /// On xbox it scans pads One to Four, skips player one's pad, and binds the first other
            /// pad holding Start as controller[1]. GamePad.GetState reads the current state, so
            /// Start only needs to be down at that moment. On pc Enter is enough and no controller
            /// is bound.
            /// </summary>
            private bool pressStart(Game1 game1)
            {
                switch (SystemInfo.state)
                {
                    case SystemInfo.State.pc:
                        if (game1.input.pressKey(Keys.Enter)) return true;
                        break;

                    case SystemInfo.State.wp7:
                        break;

                    case SystemInfo.State.xbox:
                        for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                        {
                            GamePadState state = GamePad.GetState(i);
                            if (i == game1.input.controller[0].index) continue;
                            else if (state.IsButtonDown(Buttons.Start) == true)
                            {
                                game1.input.controller[1].INIT(i);
                                return true;
                            }
                        }
                        break;
                }
                return false;
            }
            /// <summary>
            /// Starts the versus match, resets the tally, and stores player two's kube type in
            /// MultiplayerMode.
            /// </summary>
            private void moveOn(MainMenu mainMenu, Game1 game1)
            {
                game1.multiplayerMode.beginNewMatch();
                game1.multiplayerMode.tallyManager.reset();
                MultiplayerMode.playerTwoType = (Kube.KubeType)this.selectedChar;
            }

            public void updateKubes()
            {
                for (int i = 0; i < this.kubes.Count; i++)
                {
                    float tempFloat;
                    if (i == this.selectedChar)
                    {
                        this.kubes[i].animator.enterAnimation(4);

                        #region scale and alpha
                        tempFloat = this.kubes[i].scale;
                        GlobalMethods.increaseTo(ref tempFloat, this.kubes[i].privateScale * 1.1f, 0.5f * Time.seconds);
                        this.kubes[i].scale = tempFloat;

                        tempFloat = this.kubes[i].alpha;
                        GlobalMethods.increaseTo(ref tempFloat, 255, 1020 * Time.seconds);
                        this.kubes[i].alpha = tempFloat;
                        #endregion
                    }
                    else
                    {
                        this.kubes[i].animator.enterAnimation(3);

                        #region scale and alpha
                        tempFloat = this.kubes[i].scale;
                        GlobalMethods.decreaseTo(ref tempFloat, 0.9f * this.kubes[i].privateScale, 0.5f * Time.seconds);
                        this.kubes[i].scale = tempFloat;

                        tempFloat = this.kubes[i].alpha;
                        GlobalMethods.decreaseTo(ref tempFloat, 120, 480 * Time.seconds);
                        this.kubes[i].alpha = tempFloat;
                        #endregion
                    }

                    #region position
                    if (i == 0) //initial offset
                    {
                        this.kubes[i].position = GlobalMethods.getV2(80 + this.kubes[i].scaledDrawCenter.X,
                            ScreenDimensions.height * 0.5f);
                    }
                    else //just left to right
                    {
                        this.kubes[i].position = GlobalMethods.getV2(this.kubes[i - 1].DrawRight() + this.kubes[i].scaledDrawCenter.X,
                            this.kubes[i - 1].position.Y);
                    }
                    #endregion
                }
            }
            /// <summary>
            /// Same as player one's draw; the title shows the press-start prompt or the player-two
            /// label depending on the phase.
            /// </summary>
            public void draw(SpriteBatch spritebatch)
            {
                for (int i = 0; i < this.kubes.Count; i++)
                {
                    kubes[i].drawFromCenter(spritebatch, kubes[i].texture);
                    if (i == this.selectedChar)
                    {
                        name[i].draw(spritebatch, Game1.dreamFont);
                        text[i].draw(spritebatch, Game1.dreamFont);
                    }
                    locks[i].draw(spritebatch);
                }
                this.title.draw(spritebatch, Game1.dreamFont);
            }
        }

        #region Tutorial
        /// <summary>
        /// Three-page tutorial. state picks the page: its background fills the screen, its heading
        /// is highlighted, and its two description lines are shown.
        /// </summary>
        public class Tutorials
        {
            /// <summary>
            /// Used as the page index into backgrounds, text and the first dimension of
            /// description.
            /// </summary>
            private enum State
            {
                one,
                two,
                three
            }

            /// <summary>
            /// Indexed [page, line]: two lines per page, the second placed under the first in the
            /// constructor.
            /// </summary>
            private SString[,] description;

            private List<SString> text;

            private MainMenu.Tutorials.State state;

            private Texture2D[] backgrounds;

            
            public Tutorials()
            {
                this.backgrounds = new Texture2D[3];

                this.state = Tutorials.State.one;

                this.text = new List<SString>();

                this.description = new SString[3, 2];

                this.text.Add(new SString());
                this.text.Add(new SString());
                this.text.Add(new SString());

                // All three headings start at (130, 80); the second and third are stacked 10 px
                // under the previous one at the end of the constructor.
                this.text[0].INIT("MOVEMENT", Color.White, GlobalMethods.getV2(130, 80), 0.4f);
                this.text[1].INIT("HOW TO WIN", Color.White, GlobalMethods.getV2(130, 80), 0.4f);
                this.text[2].INIT("POWER BALLs", Color.White, GlobalMethods.getV2(130, 80), 0.4f);

                for (int i = 0; i < 3; i++)
                {
                    for (int j = 0; j < 2; j++)
                    {
                        this.description[i, j] = new SString();
                    }
                }

                this.description[0, 0].INIT("MOVE UP AND DOWN", Color.White, GlobalMethods.getV2(150, 500), 0.42f);
                this.description[0, 1].INIT("TO CONTROL PADDLE", Color.White, GlobalMethods.getV2(150, 500), 0.42f);

                this.description[1, 0].INIT("KNOCK THE BALL OUT OF", Color.White, GlobalMethods.getV2(150, 500), 0.42f);
                this.description[1, 1].INIT("BOUNDS 3 TIMES TO WIN", Color.White, GlobalMethods.getV2(150, 500), 0.42f);

                this.description[2, 0].INIT("GET POWER BALLS", Color.White, GlobalMethods.getV2(150, 500), 0.42f);
                this.description[2, 1].INIT("TO USE SPECIALS", Color.White, GlobalMethods.getV2(150, 500), 0.42f);

                for (int i = 0; i < 3; i++)
                {
                    for (int j = 1; j < 2; j++)
                    {
                        this.description[i, j].updatePosition(GlobalMethods.getV2(this.description[i, j - 1].position.X,
                            this.description[i, j - 1].bottom() + 10));
                    }
                }

                this.text[1].updatePosition(GlobalMethods.getV2(this.text[0].position.X, this.text[0].bottom() + 10));
                this.text[2].updatePosition(GlobalMethods.getV2(this.text[1].position.X, this.text[1].bottom() + 10));
            }

            /// <summary>
            /// Reopens at the first page on each visit.
            /// </summary>
            public void enter()
            {
                this.state = Tutorials.State.one;
            }

            public void load(ContentManager content)
            {
                this.backgrounds[0] = content.Load<Texture2D>("Tutorial\\tutorialMovement");
                this.backgrounds[1] = content.Load<Texture2D>("Tutorial\\tutorialWinning");
                this.backgrounds[2] = content.Load<Texture2D>("Tutorial\\tutorialPowerUp");
            }
            /// <summary>
            /// Disposes and clears each background; load must run again before draw indexes them.
            /// </summary>
            public void unload()
            {
                for (int i = 0; i < this.backgrounds.Length; i++)
                {
                    this.backgrounds[i].Dispose();
                    this.backgrounds[i] = null;
                }
            }

            /// <summary>
            /// There is no wp7 case here, so that platform gets no input. Headings are recoloured
            /// on each update to mark the current page.
            /// </summary>
            public void update(Game1 game1, MainMenu mainMenu)
            {
                switch (SystemInfo.state)
                {
                    case SystemInfo.State.pc:
                        this.inputPC(game1, mainMenu, game1.input);
                        break;

                    case SystemInfo.State.xbox:
                        this.inputXbox(game1, mainMenu, game1.input);
                        break;
                }
                for (int i = 0; i < this.text.Count; i++)
                {
                    if ((int)this.state == i) this.text[i].updateColor(Colors.ninjaBlue());
                    else this.text[i].updateColor(Color.White);
                }
            }
            /// <summary>
            /// Down/Up step through the pages, clamped to 0 … backgrounds.Length - 1, that is 0–2.
            /// Escape returns to the play screen.
            /// </summary>
            private void inputPC(Game1 game1, MainMenu mainMenu, Input input)
            {
                if (input.pressKey(Keys.Down) == true)
                {
                    if ((int)this.state < this.backgrounds.Length - 1) this.state++;
                }
                else if (input.pressKey(Keys.Up) == true)
                {
                    if ((int)this.state > 0) this.state--;
                }
                else if (input.pressKey(Keys.Escape) == true)
                {
                    mainMenu.state = MainMenu.State.playScreen;
                    mainMenu.playScreen.enter();
                }
            }
            /// <summary>
            /// Gamepad 0 version: the D-pad or pressDown/pressUp changes page and B returns to the
            /// play screen.
            /// </summary>
            private void inputXbox(Game1 game1, MainMenu mainMenu, Input input)
            {
                if (input.pressButton(Buttons.DPadDown, 0) || input.pressDown(0))
                {
                    if ((int)this.state < this.backgrounds.Length - 1) this.state++;
                }
                else if (input.pressButton(Buttons.DPadUp, 0) || input.pressUp(0))
                {
                    if ((int)this.state > 0) this.state--;
                }
                else if (input.pressButton(Buttons.B))
                {
                    mainMenu.state = MainMenu.State.playScreen;
                    mainMenu.playScreen.enter();
                }
            }

            public void draw(SpriteBatch spriteBatch)
            {
                // The background for the current page is stretched over ScreenDimensions.fullRect.
                spriteBatch.Draw(this.backgrounds[(int)this.state], ScreenDimensions.fullRect, Color.White);

                for (int i = 0; i < this.text.Count; i++)
                {
                    this.text[i].draw(spriteBatch, Game1.dreamFont);
                }

                // The two description lines for the current page.
                for (int i = 0; i < 2; i++)
                {
                    this.description[((int)this.state), i].draw(spriteBatch, Game1.dreamFont);
                }
            }
        }
        #endregion

        #region Extras

        /// <summary>
        /// Credits and share screen: static text lines plus a Y action that opens the Guide to
        /// message friends on Xbox Live.
        /// </summary>
        public class Extras
        {
            private List<SString> text;

            public Extras()
            {
                this.text = new List<SString>();
                this.text.Add(new SString());
                this.text.Add(new SString());
                this.text.Add(new SString());
                this.text.Add(new SString());
                this.text.Add(new SString());
                this.text.Add(new SString());
                this.text.Add(new SString());

                this.text[0].INIT("WWW.QUAVETRO.COM", Color.White, GlobalMethods.getV2(130, 80), 0.4f);
                this.text[1].INIT(this.text[0].findCharacter(SString.SpecialCharacter.atSign) + "QUAVETRO",
                    Colors.ninjaBlue(), GlobalMethods.getV2(130, 80), 0.4f);
                this.text[2].INIT("MUSIC BY " , Color.White, GlobalMethods.getV2(130, 150), 0.4f);
                this.text[3].INIT("SOUNDSMITH", Colors.purple(), GlobalMethods.getV2(130, 150), 0.4f);
                this.text[4].INIT("COMPOSER" +this.text[0].findCharacter(SString.SpecialCharacter.atSign) + "MAIL.EXAMPLE",
                    Colors.ninjaOrange(), GlobalMethods.getV2(130, 80), 0.4f);
                this.text[5].INIT("PRESS " + this.text[0].findCharacter(SString.SpecialCharacter.yButton) + 
                    " TO TELL FRIENDS", Color.White, GlobalMethods.getV2(130, 80), 0.4f);
                this.text[6].INIT("ABOUT THIS GAME", Color.White, GlobalMethods.getV2(130, 80), 0.4f);

                // Stacks lines under index 0 with a 10 px gap, plus 60 px more before indices 2
                // and 5. Index 3 is first put on index 2's spot, so index 4 stacks under that
                // line. After the loop index 3 moves just right of index 2's text, so the two
                // share one line.
                for (int i = 1; i < this.text.Count; i++)
                {
                    int extraOffset = 0;
                    if (i == 2 || i == 5) extraOffset = 60;
                    this.text[i].updatePosition(GlobalMethods.getV2(this.text[i - 1].position.X, this.text[i - 1].bottom() + 10 + extraOffset));
                    if(i == 3) this.text[i].updatePosition(GlobalMethods.getV2(this.text[i-1].position.X, this.text[i-1].position.Y));
                }
                this.text[3].updatePosition(GlobalMethods.getV2(this.text[2].position.X + this.text[2].getWidth(), this.text[2].position.Y));
            }

            /// <summary>
            /// Dispatches by platform; there is no wp7 branch.
            /// </summary>
            public void update(Game1 game1, MainMenu mainMenu)
            {
                switch (SystemInfo.state)
                {
                    case SystemInfo.State.pc:
                        this.inputPC(game1, mainMenu, game1.input);
                        break;

                    case SystemInfo.State.xbox:
                        this.inputXbox(game1, mainMenu, game1.input);
                        break;
                }
            }
            /// <summary>
            /// Y opens the friend-message flow. With no signed-in gamers a warning box is shown. If
            /// the gamer at player one's index is on Live, the compose-message UI opens addressed
            /// to their friends; otherwise the same warning is shown. Exceptions in this block are
            /// swallowed. Escape returns to the title.
            /// </summary>
            private void inputPC(Game1 game1, MainMenu mainMenu, Input input)
            {
                if (input.pressKey(Keys.Y) == true)
                {
                    try
                {
                    // Checks for null as well as an empty collection before the collection is
                    // indexed below.
                    if (Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers == null || Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers.Count == 0)
                    {
                        List<String> buttons = new List<String>();
                        buttons.Add("Okay");
                        // Passes no callback or state, so the box's result is not read.
                        Guide.BeginShowMessageBox(
                                        "Not Signed in to Live",
                                        "Please sign in to Xbox Live to send messages to friends.",
                                        buttons,
                                        0,
                                        MessageBoxIcon.Warning,
                                        null, null);
                    }
                    else if (Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[input.controller[0].index].IsSignedInToLive)
                    {
                        // Uses player one's controller index both to address the compose UI and to
                        // pick whose friends list is passed.
                        Guide.ShowComposeMessage(input.controller[0].index, "Check out 'Kube Ball' on the Xbox, great game!",
                            Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[input.controller[0].index].GetFriends());
                    }
                    else
                    {
                        List<String> buttons = new List<String>();
                        buttons.Add("Okay");
                        Guide.BeginShowMessageBox(
                                        "Not Signed in to Live",
                                        "Please sign in to Xbox Live to send messages to friends.",
                                        buttons,
                                        0,
                                        MessageBoxIcon.Warning,
                                        null, null);
                    }
                }
                catch { }
                }
                else if (input.pressKey(Keys.Escape) == true) mainMenu.state = MainMenu.State.showTitle;
            }
            /// <summary>
            /// The same flow on gamepad 0 with Y, and B to go back to the title.
            /// </summary>
            private void inputXbox(Game1 game1, MainMenu mainMenu, Input input)
            {
                if (input.pressButton(Buttons.Y, 0) == true)
                {
                    try
                {
                    if (Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers == null || Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers.Count == 0)
                    {
                        List<String> buttons = new List<String>();
                        buttons.Add("Okay");
                        Guide.BeginShowMessageBox(
                                        "Not Signed in to Live",
                                        "Please sign in to Xbox Live to send messages to friends.",
                                        buttons,
                                        0,
                                        MessageBoxIcon.Warning,
                                        null, null);
                    }
                    else if (Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[input.controller[0].index].IsSignedInToLive)
                    {
                        Guide.ShowComposeMessage(input.controller[0].index, "Check out 'Kube Ball' on the Xbox, great game!",
                            Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[input.controller[0].index].GetFriends());
                    }
                    else
                    {
                        List<String> buttons = new List<String>();
                        buttons.Add("Okay");
                        Guide.BeginShowMessageBox(
                                        "Not Signed in to Live",
                                        "Please sign in to Xbox Live to send messages to friends.",
                                        buttons,
                                        0,
                                        MessageBoxIcon.Warning,
                                        null, null);
                    }
                }
                catch { }
                }
                else if(input.pressButton(Buttons.B, 0) == true) 
                {
                    mainMenu.state = MainMenu.State.showTitle;
                }
            }

            public void draw(SpriteBatch spriteBatch)
            {
                for (int i = 0; i < this.text.Count; i++)
                {
                    this.text[i].draw(spriteBatch, Game1.dreamFont);
                }
            }
        }

        #endregion

        #region CheatCodes

        /// <summary>
        /// Cheat-code screen. Confirm opens the Guide keyboard, or a trial notice in the trial.
        /// getResults matches the typed text against five fixed codes and sets static flags read
        /// elsewhere. X clears those flags.
        /// </summary>
        public class CheatCodes
        {
            private SString twitterTag;
            private SString information;
            private SString directionsOne;
            private SString directionsTwo;

            /// <summary>
            /// information sits at (130, 200), with the tag 20 px right of it and 10 px below. The
            /// two direction lines start at (130, 400), the second 10 px under the first.
            /// </summary>
            public CheatCodes()
            {
                this.information = new SString();
                this.information.INIT("CHEAT CODES ON TWITTER",
                    Color.White, new Vector2(130, 200), 0.4f);
                this.twitterTag = new SString();
                this.twitterTag.INIT(this.twitterTag.findCharacter(SString.SpecialCharacter.atSign) + "QUAVETRO",
                    Colors.ninjaBlue(), new Vector2(130, 200), 0.5f);
                this.twitterTag.updatePosition(GlobalMethods.getV2(this.information.position.X + 20, this.information.bottom() + 10));

                this.directionsOne = new SString();
                this.directionsOne.INIT("PRESS " + this.directionsOne.findCharacter(SString.SpecialCharacter.aButton) +
                    " TO ENTER A CHEAT CODE", Color.White, new Vector2(130, 400), 0.4f);

                this.directionsTwo = new SString();
                this.directionsTwo.INIT("PRESS " + this.directionsTwo.findCharacter(SString.SpecialCharacter.xButton) +
                    " TO REMOVE ALL CHEATS.", Color.White, new Vector2(130, 200), 0.4f);
                this.directionsTwo.updatePosition(GlobalMethods.getV2(this.directionsOne.position.X, this.directionsOne.bottom() + 10));
            }

            /// <summary>
            /// Clears the five flags getResults can set and plays a sound as confirmation; no trial
            /// check guards it.
            /// </summary>
            public void removeAllCheats()
            {
                XmlSaveReader.unlockAllCheat = false;
                PowerBallManager.cheatCode = false;
                FlameTail.cheatCode = false;
                FlameTail.cheatCodeGreen = false;
                Game1.ancientCheatCode = false;
                Music.cannonFire.play();
            }

            /// <summary>
            /// The try/catch swallows any exception thrown while handling input, including those
            /// from the Guide calls.
            /// </summary>
            public void update(Game1 game1, MainMenu mainMenu)
            {
                try
                {
                    switch (SystemInfo.state)
                    {
                        case SystemInfo.State.pc:
                            this.inputPC(game1, mainMenu);
                            break;

                        case SystemInfo.State.xbox:
                            this.inputXbox(game1, mainMenu);
                            break;
                    }
                }
                catch(Exception)
                {
                }
            }
            private void inputPC(Game1 game1, MainMenu mainMenu)
            {
                if (game1.input.pressKey(Keys.Enter) || game1.input.pressKey(Keys.Space))
                {
                    // In the trial a message box replaces the keyboard input.
                    if (TrialManager.isTrial)
                    {
                        this.displayTrialScreen();
                    }
                    else
                    {
                        // Opens the on-screen keyboard for player one's controller; getResults is
                        // passed as the AsyncCallback that finishes the request.
                        Guide.BeginShowKeyboardInput(game1.input.controller[0].index, "THE CHEATS!",
                            "Enter cheat code, check @QuaveTro on Twitter for codes",
                            "@QuaveTro on Twitter for codes", new AsyncCallback(this.getResults), null);
                    }
                }
                else if (game1.input.pressKey(Keys.Escape))
                {
                    // Escape returns to the title; this screen has no enter() to reset.
                    mainMenu.state = MainMenu.State.showTitle;
                }
                else if (game1.input.pressKey(Keys.X))
                {
                    this.removeAllCheats();
                }
            }
            private void inputXbox(Game1 game1, MainMenu mainMenu)
            {
                if (game1.input.pressButton(Buttons.A, 0))
                {
                    if (TrialManager.isTrial)
                    {
                        this.displayTrialScreen();
                    }
                    else
                    {
                        try
                        {
                            Guide.BeginShowKeyboardInput(game1.input.controller[0].index, "THE CHEATS!",
                                "Enter cheat code, check @QuaveTro on Twitter for codes",
                                     "@QuaveTro on Twitter for codes", new AsyncCallback(this.getResults), null);
                        }
                        catch { }
                    }
                }
                else if (game1.input.pressButton(Buttons.B, 0))
                {
                    mainMenu.state = MainMenu.State.showTitle;
                }
                else if (game1.input.pressButton(Buttons.X, 0))
                {
                    this.removeAllCheats();
                }
            }
            private void displayTrialScreen()
            {
                try
                {
                    List<String> buttons = new List<String>();
                    buttons.Add("Got it");
                    Guide.BeginShowMessageBox("Trial Mode",
                        "Cheat codes are not available in the trial game.\n\n Press 'Back' to purchase at any time.",
                        buttons, 0, MessageBoxIcon.None, null, null);
                }
                catch { }
            }

            /// <summary>
            /// Completes the keyboard input and compares the text with each code in turn through
            /// GlobalMethods.stringsMatch. The first match sets its flag and plays the celebrate
            /// sound; unmatched text changes nothing. The two flame codes clear each other's flag,
            /// so at most one tail effect is on. Any exception here is swallowed.
            /// </summary>
            private void getResults(IAsyncResult _result)
            {
                try
                {
                    string result = Guide.EndShowKeyboardInput(_result);
                    if (GlobalMethods.stringsMatch(result, "QuaveTro") == true)
                    {
                        XmlSaveReader.unlockAllCheat = true;
                        Music.celebrate.play();
                    }
                    else if (GlobalMethods.stringsMatch(result, "PingPong") == true)
                    {
                        PowerBallManager.cheatCode = true;
                        Music.celebrate.play();
                    }
                    else if (GlobalMethods.stringsMatch(result, "BlackFire") == true)
                    {
                        FlameTail.cheatCode = true;
                        FlameTail.cheatCodeGreen = false;
                        Music.celebrate.play();
                    }
                    else if (GlobalMethods.stringsMatch(result, "GreenFire") == true)
                    {
                        FlameTail.cheatCodeGreen = true;
                        FlameTail.cheatCode = false;
                        Music.celebrate.play();
                    }
                    else if (GlobalMethods.stringsMatch(result, "Ancient") == true)
                    {
                        Game1.ancientCheatCode = true;
                        Music.celebrate.play();

                    }
                }
                catch
                {
                }
            }

            /// <summary>
            /// Draws the four fixed lines positioned in the constructor.
            /// </summary>
            public void draw(SpriteBatch spriteBatch)
            {
                this.information.draw(spriteBatch, Game1.dreamFont);
                this.twitterTag.draw(spriteBatch, Game1.dreamFont);
                this.directionsOne.draw(spriteBatch, Game1.dreamFont);
                this.directionsTwo.draw(spriteBatch, Game1.dreamFont);
            }
        }

        #endregion

        #region OverallDifficulty

        /// <summary>
        /// Single-player ball-speed picker: writes one of three static Ball speed flags and
        /// continues to character select.
        /// </summary>
        public class OverallDifficultyScreen
        {
            private enum TextEnum
            {
                slow,
                normal,
                fast
            }

            private SString title;
            private List<SString> text;

            private OverallDifficultyScreen.TextEnum textEnum;

            /// <summary>
            /// The entries stack down from the exact screen centre with no gap; the title sits at
            /// 10% across and 10% down.
            /// </summary>
            public OverallDifficultyScreen()
            {
                this.title = new SString();
                this.title.INIT("BALL SPEED", Color.White,
                    GlobalMethods.getV2(ScreenDimensions.width * 0.1f, ScreenDimensions.height * 0.1f), 0.5f);

                this.text = new List<SString>();
                for (int i = 0; i < 3; i++) this.text.Add(new SString());

                this.text[0].INIT("SLOW", Color.White, ScreenDimensions.center, 0.5f);
                this.text[1].INIT("NORMAL", Color.White, ScreenDimensions.center, 0.5f);
                this.text[2].INIT("FAST", Color.White, ScreenDimensions.center, 0.5f);

                for (int i = 0; i < this.text.Count; i++)
                {
                    if (i == 0)
                    {
                        this.text[i].updatePosition(GlobalMethods.getV2(ScreenDimensions.center.X - (text[i].getWidth() / 2),
                            ScreenDimensions.center.Y - (text[i].getHeight() / 2)));
                    }
                    else
                    {
                        this.text[i].updatePosition(GlobalMethods.getV2(ScreenDimensions.center.X - (text[i].getWidth() / 2),
                            (int)text[i - 1].bottom()));
                    }
                }

                this.textEnum = OverallDifficultyScreen.TextEnum.normal;
            }

            /// <summary>
            /// The cursor resets to NORMAL rather than to the first entry.
            /// </summary>
            public void enter()
            {
                this.textEnum = OverallDifficultyScreen.TextEnum.normal;
            }

            /// <summary>
            /// Reads input, then colours the entry at textEnum red and the rest white.
            /// </summary>
            public void update(MainMenu mainMenu, Game1 game1)
            {
                this.updateInput(mainMenu, game1.input);

                for (int i = 0; i < this.text.Count; i++)
                {
                    if (i == (int)this.textEnum) this.text[i].updateColor(Color.Red);
                    else this.text[i].updateColor(Color.White);
                }
            }

            private void updateInput(MainMenu mainMenu, Input input)
            {
                switch (SystemInfo.state)
                {
                    case SystemInfo.State.pc:
                        updateKeyboard(mainMenu, input);
                        break;

                    case SystemInfo.State.wp7:
                        break;

                    case SystemInfo.State.xbox:
                        updateXbox(mainMenu, input);
                        break;
                }
            }

            private void updateKeyboard(MainMenu mainMenu, Input input)
            {
                if (input.pressKey(Keys.Escape) == true)
                {
                    mainMenu.state = MainMenu.State.playScreen;
                    mainMenu.playScreen.enter();
                }
                else if (input.pressKey(Keys.W) == true || input.pressKey(Keys.Up) == true)
                {
                    if (this.textEnum > 0) this.textEnum--;
                }
                else if (input.pressKey(Keys.S) == true || input.pressKey(Keys.Down) == true)
                {
                    if (this.textEnum < OverallDifficultyScreen.TextEnum.fast) this.textEnum++;
                }
                else if (input.pressKey(Keys.Space) == true || input.pressKey(Keys.Enter) == true)
                {
                    // Exactly one of Ball.gameEasyMode, gameNormalMode and gameHardMode ends up
                    // true, so code reading them sees a single speed.
                    switch (this.textEnum)
                    {
                        case OverallDifficultyScreen.TextEnum.slow:
                            Ball.gameEasyMode = true;
                            Ball.gameNormalMode = false;
                            Ball.gameHardMode = false;
                            break;

                        case OverallDifficultyScreen.TextEnum.normal:
                            Ball.gameEasyMode = false;
                            Ball.gameNormalMode = true;
                            Ball.gameHardMode = false;
                            break;

                        case OverallDifficultyScreen.TextEnum.fast:
                            Ball.gameEasyMode = false;
                            Ball.gameNormalMode = false;
                            Ball.gameHardMode = true;
                            break;
                    }
                    // Character select is reset to its first kube on the way in.
                    mainMenu.state = MainMenu.State.selectChar;
                    mainMenu.selectChar.enter();
                }
            }
            /// <summary>
            /// Gamepad version: B goes back to the play screen, the D-pad or pressUp/pressDown
            /// moves, and A applies the same speed flags.
            /// </summary>
            private void updateXbox(MainMenu mainMenu, Input input)
            {
                if(input.pressButton(Buttons.B))
                {
                    mainMenu.state = MainMenu.State.playScreen;
                    mainMenu.playScreen.enter();
                }
                else if(input.pressButton(Buttons.DPadUp) || input.pressUp(0))
                {
                    if (this.textEnum > 0) this.textEnum--;
                }
                else if (input.pressButton(Buttons.DPadDown) || input.pressDown(0))
                {
                    if (this.textEnum < OverallDifficultyScreen.TextEnum.fast) this.textEnum++;
                }
                else if (input.pressButton(Buttons.A))
                {
                    switch (this.textEnum)
                    {
                        case OverallDifficultyScreen.TextEnum.slow:
                            Ball.gameEasyMode = true;
                            Ball.gameNormalMode = false;
                            Ball.gameHardMode = false;
                            break;

                        case OverallDifficultyScreen.TextEnum.normal:
                            Ball.gameEasyMode = false;
                            Ball.gameNormalMode = true;
                            Ball.gameHardMode = false;
                            break;

                        case OverallDifficultyScreen.TextEnum.fast:
                            Ball.gameEasyMode = false;
                            Ball.gameNormalMode = false;
                            Ball.gameHardMode = true;
                            break;
                    }
                    mainMenu.state = MainMenu.State.selectChar;
                    mainMenu.selectChar.enter();
                }
            }

            public void draw(SpriteBatch spriteBatch)
            {
                this.title.draw(spriteBatch, Game1.dreamFont);
                for (int i = 0; i < this.text.Count; i++)
                {
                    this.text[i].draw(spriteBatch, Game1.dreamFont);
                }
            }
        }

        #endregion

        #region OverallDifficultyMultiplayer

        /// <summary>
        /// Versus copy of OverallDifficultyScreen; it sets the same Ball flags but continues to
        /// player one's character picker.
        /// </summary>
        public class OverallDifficultyScreenMultiplayer
        {
            private enum TextEnum
            {
                slow,
                normal,
                fast
            }

            private SString title;
            private List<SString> text;

            private OverallDifficultyScreenMultiplayer.TextEnum textEnum;

            public OverallDifficultyScreenMultiplayer()
            {
                this.title = new SString();
                this.title.INIT("BALL SPEED", Color.White,
                    GlobalMethods.getV2(ScreenDimensions.width * 0.1f, ScreenDimensions.height * 0.1f), 0.5f);

                this.text = new List<SString>();
                for (int i = 0; i < 3; i++) this.text.Add(new SString());

                this.text[0].INIT("SLOW", Color.White, ScreenDimensions.center, 0.5f);
                this.text[1].INIT("NORMAL", Color.White, ScreenDimensions.center, 0.5f);
                this.text[2].INIT("FAST", Color.White, ScreenDimensions.center, 0.5f);

                for (int i = 0; i < this.text.Count; i++)
                {
                    if (i == 0)
                    {
                        this.text[i].updatePosition(GlobalMethods.getV2(ScreenDimensions.center.X - (text[i].getWidth() / 2),
                            ScreenDimensions.center.Y - (text[i].getHeight() / 2)));
                    }
                    else
                    {
                        this.text[i].updatePosition(GlobalMethods.getV2(ScreenDimensions.center.X - (text[i].getWidth() / 2),
                            (int)text[i - 1].bottom()));
                    }
                }

                this.textEnum = OverallDifficultyScreenMultiplayer.TextEnum.normal;
            }

            public void enter()
            {
                this.textEnum = OverallDifficultyScreenMultiplayer.TextEnum.normal;
            }

            public void update(MainMenu mainMenu, Game1 game1)
            {
                this.updateInput(mainMenu, game1.input);

                for (int i = 0; i < this.text.Count; i++)
                {
                    if (i == (int)this.textEnum) this.text[i].updateColor(Color.Red);
                    else this.text[i].updateColor(Color.White);
                }
            }

            private void updateInput(MainMenu mainMenu, Input input)
            {
                switch (SystemInfo.state)
                {
                    case SystemInfo.State.pc:
                        updateKeyboard(mainMenu, input);
                        break;

                    case SystemInfo.State.wp7:
                        break;

                    case SystemInfo.State.xbox:
                        updateXbox(mainMenu, input);
                        break;
                }
            }

            private void updateKeyboard(MainMenu mainMenu, Input input)
            {
                if (input.pressKey(Keys.Escape) == true)
                {
                    mainMenu.state = MainMenu.State.playScreen;
                    mainMenu.playScreen.enter();
                }
                else if (input.pressKey(Keys.W) == true || input.pressKey(Keys.Up) == true)
                {
                    if (this.textEnum > 0) this.textEnum--;
                }
                else if (input.pressKey(Keys.S) == true || input.pressKey(Keys.Down) == true)
                {
                    if (this.textEnum < TextEnum.fast) this.textEnum++;
                }
                else if (input.pressKey(Keys.Space) == true || input.pressKey(Keys.Enter) == true)
                {
                    switch (this.textEnum)
                    {
                        case OverallDifficultyScreenMultiplayer.TextEnum.slow:
                            Ball.gameEasyMode = true;
                            Ball.gameNormalMode = false;
                            Ball.gameHardMode = false;
                            break;

                        case OverallDifficultyScreenMultiplayer.TextEnum.normal:
                            Ball.gameEasyMode = false;
                            Ball.gameNormalMode = true;
                            Ball.gameHardMode = false;
                            break;

                        case OverallDifficultyScreenMultiplayer.TextEnum.fast:
                            Ball.gameEasyMode = false;
                            Ball.gameNormalMode = false;
                            Ball.gameHardMode = true;
                            break;
                    }
                    // enter() puts player one's cursor back on the first kube.
                    mainMenu.state = MainMenu.State.multiCharSelectOne;
                    mainMenu.selectCharOne.enter();
                }
            }
            /// <summary>
            /// Gamepad version with the same back, move and confirm routes as updateKeyboard.
            /// </summary>
            private void updateXbox(MainMenu mainMenu, Input input)
            {
                if(input.pressButton(Buttons.B))
                {
                    mainMenu.state = MainMenu.State.playScreen;
                    mainMenu.playScreen.enter();
                }
                else if(input.pressButton(Buttons.DPadUp) || input.pressUp(0))
                {
                    if (this.textEnum > 0) this.textEnum--;
                }
                else if(input.pressButton(Buttons.DPadDown) || input.pressDown(0))
                {
                    if (this.textEnum < OverallDifficultyScreenMultiplayer.TextEnum.fast) this.textEnum++;
                }
                else if (input.pressButton(Buttons.A))
                {
                    switch (this.textEnum)
                    {
                        case OverallDifficultyScreenMultiplayer.TextEnum.slow:
                            Ball.gameEasyMode = true;
                            Ball.gameNormalMode = false;
                            Ball.gameHardMode = false;
                            break;

                        case OverallDifficultyScreenMultiplayer.TextEnum.normal:
                            Ball.gameEasyMode = false;
                            Ball.gameNormalMode = true;
                            Ball.gameHardMode = false;
                            break;

                        case OverallDifficultyScreenMultiplayer.TextEnum.fast:
                            Ball.gameEasyMode = false;
                            Ball.gameNormalMode = false;
                            Ball.gameHardMode = true;
                            break;
                    }
                    mainMenu.state = MainMenu.State.multiCharSelectOne;
                    mainMenu.selectCharOne.enter();
                }
            }

            public void draw(SpriteBatch spriteBatch)
            {
                this.title.draw(spriteBatch, Game1.dreamFont);
                for (int i = 0; i < this.text.Count; i++)
                {
                    this.text[i].draw(spriteBatch, Game1.dreamFont);
                }
            }
        }

        #endregion

        #region OnlineScreen

        /// <summary>
        /// Online choice: find, create, or create private match. The session type comes from the
        /// static netType, set by SystemLinkOrPlayer before enter(). With SystemLink the private
        /// option is hidden and skipped by the cursor.
        /// </summary>
        public class OnlineScreen
        {
            /// <summary>
            /// The selected entry, 0–2; with SystemLink it is held to 0–1 by the Down handling.
            /// </summary>
            private int index;
            public List<SString> text;
            /// <summary>
            /// Static so SystemLinkOrPlayer can set it before this screen's enter(); read by input,
            /// draw and each new OnlineMatch.
            /// </summary>
            public static NetworkSessionType netType;

            public OnlineScreen()
            {
                this.text = new List<SString>();
                this.text.Add(new SString());
                this.text.Add(new SString());
                this.text.Add(new SString());

                this.text[0].INIT("FIND MATCH", Color.White, ScreenDimensions.center, 0.5f);
                this.text[1].INIT("CREATE MATCH", Color.White, ScreenDimensions.center, 0.5f);
                this.text[2].INIT("CREATE PRIVATE MATCH", Color.White, ScreenDimensions.center, 0.5f);

                for (int i = 0; i < this.text.Count; i++)
                {
                    if (i == 0)
                    {
                        this.text[i].updatePosition(GlobalMethods.getV2(ScreenDimensions.center.X - (text[i].getWidth() / 2),
                            ScreenDimensions.center.Y - (text[i].getHeight() / 2) - 80));
                    }
                    else
                    {
                        this.text[i].updatePosition(GlobalMethods.getV2(ScreenDimensions.center.X - (text[i].getWidth() / 2),
                            (int)text[i - 1].bottom()));
                    }
                }
            }

            public void enter()
            {
                this.index = 0;
            }

            /// <summary>
            /// Whitens every entry, then recolours the one at index orange.
            /// </summary>
            public void update(Game1 game1, MainMenu mainMenu)
            {
                this.updateInput(game1, mainMenu, game1.input);

                for (int i = 0; i < this.text.Count; i++) this.text[i].updateColor(Color.White);
                this.text[this.index].updateColor(Colors.ninjaOrange());
            }

            private void updateInput(Game1 game1, MainMenu mainMenu, Input input)
            {
                switch (SystemInfo.state)
                {
                    case SystemInfo.State.pc:
                        this.inputKeyboard(game1, mainMenu, game1.input);
                        break;

                    case SystemInfo.State.xbox:
                        this.inputXbox(game1, mainMenu, game1.input);
                        break;
                }
            }
            private void inputKeyboard(Game1 game1, MainMenu mainMenu, Input input)
            {
                if (input.pressKey(Keys.Escape) == true)
                {
                    mainMenu.state = MainMenu.State.sysOrPlayer;
                    mainMenu.systemPlayer.enter();
                }
                else if (input.pressKey(Keys.W) || input.pressKey(Keys.Up))
                {
                    if (this.index > 0) this.index--;
                }
                else if (input.pressKey(Keys.S) || input.pressKey(Keys.Down))
                {
                    if (this.index < this.text.Count - 1) this.index++;
                    // With SystemLink, reaching the last entry steps back one. E.g. index 1, Down
                    // → 2 → not below 2 → back to 1; from index 0, Down lands on 1 and stays.
                    if (OnlineScreen.netType == NetworkSessionType.SystemLink) if (!(this.index < this.text.Count - 1)) this.index--;
                }
                else if (input.pressKey(Keys.Enter) == true || input.pressKey(Keys.Space))
                {
                    // Leaves the menu for the online game state on confirm, then builds the
                    // OnlineMatch for the chosen entry. Its two flags are (false, false), (true,
                    // false) and (true, true) for entries 0, 1 and 2.
                    GameStateManager.state = GameStateManager.GameState.online;
                    if (this.index == 0)
                    {
                        game1.onlineMatch = new OnlineMatch(game1, false, false, OnlineScreen.netType);
                    }
                    else if (this.index == 1)
                    {
                        game1.onlineMatch = new OnlineMatch(game1, true, false, OnlineScreen.netType);
                    }
                    else if (this.index == 2)
                    {
                        game1.onlineMatch = new OnlineMatch(game1, true, true, OnlineScreen.netType);
                    }
                }
            }
            /// <summary>
            /// Gamepad 0 copy of inputKeyboard, with B to go back and A to confirm.
            /// </summary>
            private void inputXbox(Game1 game1, MainMenu mainMenu, Input input)
            {
                if (input.pressButton(Buttons.B, 0))
                {
                    mainMenu.state = MainMenu.State.sysOrPlayer;
                    mainMenu.systemPlayer.enter();
                }
                else if (input.pressUp(0) || input.pressButton(Buttons.DPadUp, 0))
                {
                    if (this.index > 0) this.index--;
                }
                else if (input.pressDown(0) || input.pressButton(Buttons.DPadDown, 0))
                {
                    if (this.index < this.text.Count - 1) this.index++;
                    if (OnlineScreen.netType == NetworkSessionType.SystemLink) if (!(this.index < this.text.Count - 1)) this.index--;
                }
                else if (input.pressButton(Buttons.A, 0))
                {
                    GameStateManager.state = GameStateManager.GameState.online;
                    if (this.index == 0)
                    {
                        game1.onlineMatch = new OnlineMatch(game1, false, false, OnlineScreen.netType);
                    }
                    else if (this.index == 1)
                    {
                        game1.onlineMatch = new OnlineMatch(game1, true, false, OnlineScreen.netType);
                    }
                    else if (this.index == 2)
                    {
                        game1.onlineMatch = new OnlineMatch(game1, true, true, OnlineScreen.netType);
                    }
                }
            }

            public void draw(SpriteBatch spriteBatch)
            {
                for (int i = 0; i < this.text.Count; i++)
                {
                    // The last entry is not drawn for system link, matching the cursor limit in
                    // input.
                    if (i == this.text.Count - 1 && OnlineScreen.netType == NetworkSessionType.SystemLink) continue;
                    this.text[i].draw(spriteBatch, Game1.dreamFont);
                }
            }
        }

        #endregion

        #region SystemLinkOrPlayer

        /// <summary>
        /// Choice between Xbox Live and system link. It sets OnlineScreen.netType and opens
        /// OnlineScreen; in the trial a lock is drawn beside each entry.
        /// </summary>
        public class SystemLinkOrPlayer
        {
            public List<SString> text;
            private List<Lock> locks; //just for trial version

            private int index;

            public SystemLinkOrPlayer()
            {
                this.text = new List<SString>();
                this.text.Add(new SString());
                this.text.Add(new SString());

                this.locks = new List<Lock>();

                this.text[0].INIT("XBOX LIVE", Color.White, ScreenDimensions.center, 0.5f);
                this.text[1].INIT("SYSTEM LINK", Color.White, ScreenDimensions.center, 0.5f);

                for (int i = 0; i < this.text.Count; i++)
                {
                    if (i == 0)
                    {
                        this.text[i].updatePosition(GlobalMethods.getV2(ScreenDimensions.center.X - (text[i].getWidth() / 2),
                            ScreenDimensions.center.Y - (text[i].getHeight() / 2) - 80));
                    }
                    else
                    {
                        this.text[i].updatePosition(GlobalMethods.getV2(ScreenDimensions.center.X - (text[i].getWidth() / 2),
                            (int)text[i - 1].bottom()));
                    }
                }
            }

            /// <summary>
            /// Clears and rebuilds the locks on each visit. RemoveAt(i) followed by i-- keeps i at
            /// 0 until the list is empty. With two locks: remove → one left, i back to 0, remove →
            /// none.
            /// </summary>
            public void enter()
            {
                this.index = 0;

                for (int i = 0; i < this.locks.Count; i++)
                {
                    this.locks.RemoveAt(i);
                    i--;
                }
                for (int i = 0; i < this.text.Count; i++)
                {
                    this.locks.Add(new Lock(this.text[i].position, 0.5f));
                    // Each lock sits left of its entry, moved by twice its center.X.
                    this.locks[i].position.X -= this.locks[i].center.X * 2;
                }
            }

            /// <summary>
            /// Reads input, then colours the entry at index orange and the rest white.
            /// </summary>
            public void update(Game1 game1, MainMenu mainMenu)
            {
                this.updateInput(game1, mainMenu, game1.input);

                for (int i = 0; i < this.text.Count; i++) this.text[i].updateColor(Color.White);
                this.text[this.index].updateColor(Colors.ninjaOrange());
            }

            private void updateInput(Game1 game1, MainMenu mainMenu, Input input)
            {
                switch (SystemInfo.state)
                {
                    case SystemInfo.State.pc:
                        this.inputKeyboard(game1, mainMenu, game1.input);
                        break;

                    case SystemInfo.State.xbox:
                        this.inputXbox(game1, mainMenu, game1.input);
                        break;
                }
            }
            /// <summary>
            /// Escape returns to the play screen. Confirm sets netType before calling
            /// onlineScreen.enter(), so OnlineScreen reads the new type on its first update.
            /// </summary>
            private void inputKeyboard(Game1 game1, MainMenu mainMenu, Input input)
            {
                if (input.pressKey(Keys.Escape) == true)
                {
                    mainMenu.state = MainMenu.State.playScreen;
                    mainMenu.playScreen.enter();
                }
                else if (input.pressKey(Keys.W) || input.pressKey(Keys.Up))
                {
                    if (this.index > 0) this.index--;
                }
                else if (input.pressKey(Keys.S) || input.pressKey(Keys.Down))
                {
                    if (this.index < this.text.Count - 1) this.index++;
                }
                else if (input.pressKey(Keys.Enter) == true || input.pressKey(Keys.Space))
                {
                    if (this.index == 0)
                    {
                        mainMenu.state = MainMenu.State.online;
                        MainMenu.OnlineScreen.netType = NetworkSessionType.PlayerMatch;
                        mainMenu.onlineScreen.enter();
                    }
                    else if (this.index == 1)
                    {
                        mainMenu.state = MainMenu.State.online;
                        MainMenu.OnlineScreen.netType = NetworkSessionType.SystemLink;
                        mainMenu.onlineScreen.enter();
                    }
                }
            }
            /// <summary>
            /// In the trial, A shows a notice instead of opening either online mode; otherwise it
            /// routes the same way as the keyboard.
            /// </summary>
            private void inputXbox(Game1 game1, MainMenu mainMenu, Input input)
            {
                if (input.pressButton(Buttons.B, 0))
                {
                    mainMenu.state = MainMenu.State.playScreen;
                    mainMenu.playScreen.enter();
                }
                else if (input.pressUp(0) || input.pressButton(Buttons.DPadUp, 0))
                {
                    if (this.index > 0) this.index--;
                }
                else if (input.pressDown(0) || input.pressButton(Buttons.DPadDown, 0))
                {
                    if (this.index < this.text.Count - 1) this.index++;
                }
                else if (input.pressButton(Buttons.A, 0))
                {
                    if (TrialManager.isTrial)
                    {
                        this.displayTrialScreen();
                    }
                    else if (this.index == 0)
                    {
                        mainMenu.state = MainMenu.State.online;
                        MainMenu.OnlineScreen.netType = NetworkSessionType.PlayerMatch;
                        mainMenu.onlineScreen.enter();
                    }
                    else if (this.index == 1)
                    {
                        mainMenu.state = MainMenu.State.online;
                        MainMenu.OnlineScreen.netType = NetworkSessionType.SystemLink;
                        mainMenu.onlineScreen.enter();
                    }
                }
            }

            /// <summary>
            /// A message box with no callback; any exception from the Guide is swallowed.
            /// </summary>
            private void displayTrialScreen()
            {
                try
                {
                    List<String> buttons = new List<String>();
                    buttons.Add("Got it");
                    Guide.BeginShowMessageBox("Trial Mode",
                        "You cannot play online in the trial game. \n\n Press 'Back' to purchase at any time.",
                        buttons, 0, MessageBoxIcon.None, null, null);
                }
                catch { }
            }

            public void draw(SpriteBatch spriteBatch)
            {
                for (int i = 0; i < this.text.Count; i++)
                {
                    this.text[i].draw(spriteBatch, Game1.dreamFont);
                    // locks holds one entry per text line only after enter() has run, so this
                    // index relies on enter() being called first.
                    if (TrialManager.isTrial) this.locks[i].drawTrialLock(spriteBatch);
                }
            }
        }

        #endregion

        #region OptionsManager

        /// <summary>
        /// Options screen with five rows: music, sound, vibration, memory device, return. Each of
        /// the first three rows drives a scaler. The scaler writes straight into the live setting
        /// (MediaPlayer.Volume, Music.soundVolume, Vibration.strength) while a direction is held.
        /// </summary>
        private class OptionManager
        {
            /// <summary>
            /// Cursor position; its order equals the text row order, so (int)phase highlights the
            /// row.
            /// </summary>
            public enum Phase
            {
                music,
                sound,
                vibration,
                chooseDevice,
                exit
            }

            private List<SString> text;

            private MainMenu.OptionManager.Phase phase;

            private VibrationScaler vibrationScaler;
            private MusicScaler musicScaler;
            private SoundScaler soundScaler;

            public OptionManager()
            {
                this.phase = OptionManager.Phase.music;

                this.text = new List<SString>();
                for (int i = 0; i < 5; i++)
                {
                    this.text.Add(new SString());
                }
                this.text[0].INIT("MUSIC", Color.White, ScreenDimensions.center, 0.5f);
                this.text[1].INIT("SOUND", Color.White, ScreenDimensions.center, 0.5f);
                this.text[2].INIT("VIBRATION", Color.White, ScreenDimensions.center, 0.5f);
                this.text[3].INIT("CHOOSE MEMORY DEVICE", Color.White, ScreenDimensions.center, 0.5f);
                this.text[4].INIT("RETURN", Color.White, ScreenDimensions.center, 0.5f);

                // Rows are right-aligned, with their right edges 50 px left of the screen's
                // middle. They start at Y 200 and stack with no gap. Row 3, the memory-device
                // label, is centred instead. E.g. width 1280 and a 100 px label → X 490.
                for (int i = 0; i < this.text.Count; i++)
                {
                    if (i == 0)
                    {
                        this.text[i].updatePosition(GlobalMethods.getV2
                            ((ScreenDimensions.width / 2) - text[i].getWidth() - 50, 200));
                    }
                    else
                    {
                        this.text[i].updatePosition(GlobalMethods.getV2((ScreenDimensions.width / 2) - text[i].getWidth() - 50,
                            (int)text[i - 1].bottom()));
                        if (i == 3)
                        {
                            this.text[i].updatePosition(GlobalMethods.getV2((ScreenDimensions.width / 2) - text[i].getWidth() / 2,
                                text[i].position.Y));
                        }
                    }
                }

                // Each scaler starts 50 px right of its label's right edge, at the label's
                // vertical middle, with boxes at scale 0.2 small and 0.4 large.
                this.musicScaler = new MusicScaler(GlobalMethods.getV2(this.text[0].position.X + this.text[0].getWidth() + 50,
                    this.text[0].position.Y + this.text[0].getHeight() / 2), 0.2f, 0.4f);
                this.soundScaler = new SoundScaler(GlobalMethods.getV2(this.text[1].position.X + this.text[1].getWidth() + 50,
                    this.text[1].position.Y + this.text[1].getHeight() / 2), 0.2f, 0.4f);
                this.vibrationScaler = new VibrationScaler(GlobalMethods.getV2(this.text[2].position.X + this.text[2].getWidth() + 50,
                    this.text[2].position.Y + this.text[2].getHeight() / 2), 0.2f, 0.4f);
            }

            /// <summary>
            /// Cursor back to MUSIC; the scalers re-read the live values in case they changed since
            /// construction.
            /// </summary>
            public void enter()
            {
                this.phase = OptionManager.Phase.music;
                this.musicScaler.enter();
                this.soundScaler.enter();
                this.vibrationScaler.enter();
            }

            /// <summary>
            /// The row at phase turns orange, and so does the scaler on that row; on rows 3 and 4
            /// all scalers stay white.
            /// </summary>
            public void update(Game1 game1, MainMenu mainMenu)
            {
                this.updateInput(game1, mainMenu);

                for (int i = 0; i < this.text.Count; i++)
                {
                    if ((int)this.phase == i)
                    {
                        this.text[i].updateColor(Color.Orange);
                    }
                    else
                    {
                        this.text[i].updateColor(Color.White);
                    }

                    this.musicScaler.updateColor(Color.White);
                    this.soundScaler.updateColor(Color.White);
                    this.vibrationScaler.updateColor(Color.White);
                    switch(this.phase)
                    {
                        case Phase.music:
                            musicScaler.updateColor(Color.Orange);
                            break;

                        case Phase.sound:
                            soundScaler.updateColor(Color.Orange);
                            break;

                        case Phase.vibration:
                            vibrationScaler.updateColor(Color.Orange);
                            break;
                    }
                }
            }

            private void updateInput(Game1 game1, MainMenu mainMenu)
            {
                switch (SystemInfo.state)
                {
                    case SystemInfo.State.pc:
                        this.updateInput_Keyboard(game1, game1.input, mainMenu);
                        break;

                    case SystemInfo.State.wp7:
                        break;

                    case SystemInfo.State.xbox:
                        this.updateInput_Xbox(game1, game1.input, mainMenu);
                        break;
                }
            }

            /// <summary>
            /// Up/Down step phase and clamp at music and exit; only the arrow keys work here.
            /// Right/Left use IsKeyDown rather than pressKey, so the value changes by 0.02 on each
            /// update while the key is held. Going from 0 to 1 takes 50 updates.
            /// </summary>
            private void updateInput_Keyboard(Game1 game1, Input input, MainMenu mainMenu)
            {
                if (input.pressKey(Keys.Escape))
                {
                    mainMenu.state = MainMenu.State.showTitle;
                }
                else if (input.pressKey(Keys.Up))
                {
                    if (this.phase > 0) this.phase--;
                }
                else if (input.pressKey(Keys.Down))
                {
                    if (this.phase < OptionManager.Phase.exit) this.phase++;
                }
                else if (input.keys.IsKeyDown(Keys.Right))
                {
                    switch (this.phase)
                    {
                        case OptionManager.Phase.music:
                            this.musicScaler.increase();
                            break;

                        case OptionManager.Phase.sound:
                            this.soundScaler.increase();
                            break;

                        case OptionManager.Phase.vibration:
                            this.vibrationScaler.increase();
                            break;
                    }
                }
                else if (input.keys.IsKeyDown(Keys.Left))
                {
                    switch (this.phase)
                    {
                        case OptionManager.Phase.music:
                            this.musicScaler.decrease();
                            break;

                        case OptionManager.Phase.sound:
                            this.soundScaler.decrease();
                            break;

                        case OptionManager.Phase.vibration:
                            this.vibrationScaler.decrease();
                            break;
                    }
                }
                else if (input.pressKey(Keys.Enter) || input.pressKey(Keys.Space))
                {
                    // Confirm only acts on the device and return rows; the scaler rows respond to
                    // left and right instead.
                    switch (this.phase)
                    {
                        case OptionManager.Phase.music:
                            break;
                        case OptionManager.Phase.sound:
                            break;
                        case OptionManager.Phase.vibration:
                            break;
                        case OptionManager.Phase.chooseDevice:
                            // Asks XmlSaveReader to pick a storage device for player one's
                            // controller.
                            XmlSaveReader.findStorageDevice(game1.input.controller[0].index);
                            break;
                        case OptionManager.Phase.exit:
                            mainMenu.state = MainMenu.State.showTitle;
                            break;
                    }
                }
            }
            /// <summary>
            /// Start or B leave. holdRight/holdLeft or a held D-pad changes the scaler on each
            /// update, like IsKeyDown on pc.
            /// </summary>
            private void updateInput_Xbox(Game1 game1, Input input, MainMenu mainMenu)
            {
                if (input.pressButton(Buttons.Start, 0) || input.pressButton(Buttons.B, 0))
                {
                    mainMenu.state = MainMenu.State.showTitle;
                }
                else if (input.pressButton(Buttons.DPadUp, 0) || input.pressUp(0))
                {
                    if (this.phase > 0) this.phase--;
                }
                else if (input.pressButton(Buttons.DPadDown, 0) || input.pressDown(0))
                {
                    if (this.phase < OptionManager.Phase.exit) this.phase++;
                }
                else if (input.holdRight(0) || input.holdButton(Buttons.DPadRight, 0))
                {
                    switch (this.phase)
                    {
                        case OptionManager.Phase.music:
                            this.musicScaler.increase();
                            break;

                        case OptionManager.Phase.sound:
                            this.soundScaler.increase();
                            break;

                        case OptionManager.Phase.vibration:
                            this.vibrationScaler.increase();
                            break;
                    }
                }
                else if (input.holdLeft(0) || input.holdButton(Buttons.DPadLeft, 0))
                {
                    switch (this.phase)
                    {
                        case OptionManager.Phase.music:
                            this.musicScaler.decrease();
                            break;

                        case OptionManager.Phase.sound:
                            this.soundScaler.decrease();
                            break;

                        case OptionManager.Phase.vibration:
                            this.vibrationScaler.decrease();
                            break;
                    }
                }
                else if (input.pressButton(Buttons.A, 0))
                {
                    switch (this.phase)
                    {
                        case OptionManager.Phase.music:
                            break;
                        case OptionManager.Phase.sound:
                            break;
                        case OptionManager.Phase.vibration:
                            break;
                        case OptionManager.Phase.chooseDevice:
                            XmlSaveReader.findStorageDevice(game1.input.controller[0].index);
                            break;
                        case OptionManager.Phase.exit:
                            mainMenu.state = MainMenu.State.showTitle;
                            break;
                    }
                }
            }

            /// <summary>
            /// Draws all rows, then the three gauges.
            /// </summary>
            public void draw(SpriteBatch spriteBatch)
            {
                for (int i = 0; i < this.text.Count; i++)
                {
                    this.text[i].draw(spriteBatch, Game1.dreamFont);
                }
                this.vibrationScaler.draw(spriteBatch);
                this.musicScaler.draw(spriteBatch);
                this.soundScaler.draw(spriteBatch);
            }

            /// <summary>
            /// Five-box gauge for Vibration.strength in 0–1, in steps of 0.02. increase and
            /// decrease clamp and write the global at once.
            /// </summary>
            private class VibrationScaler
            {
                public float increment;
                public float current;
                public float max;
                private List<Box> boxes;

                public VibrationScaler(Vector2 startPos, float _smallScale, float _bigScale)
                {
                    this.increment = 0.02f;
                    // The start value comes from the live setting; enter() refreshes it.
                    this.current = Vibration.strength;
                    this.max = 1.0f;

                    this.boxes = new List<Box>();
                    for (int i = 0; i < 5; i++)
                    {
                        this.boxes.Add(new Box(startPos, _smallScale, _bigScale));
                        // Boxes are spaced (int)(100 × bigScale) + 5 px apart: 45 px with bigScale
                        // 0.4.
                        startPos.X += (int)(100 * _bigScale) + 5;
                    }
                    this.scaleBoxes();
                }
                public void enter()
                {
                    this.current = Vibration.strength;
                    this.scaleBoxes();
                }
                public void increase()
                {
                    this.current += this.increment;
                    if (this.current > this.max) this.current = this.max; //clamps at max
                    Vibration.strength = this.current;
                    this.scaleBoxes();
                }
                public void decrease()
                {
                    this.current -= this.increment;
                    if (this.current < 0) this.current = 0; //clamps at 0
                    Vibration.strength = this.current;
                    this.scaleBoxes();
                }
                public void updateColor(Color _color)
                {
                    for (int i = 0; i < this.boxes.Count; i++)
                    {
                        this.boxes[i].changeColor(_color);
                    }
                }
                /// <summary>
                /// Box i is large while i × (max / box count) is below the current strength. With 5
                /// boxes the thresholds are 0, 0.2, 0.4, 0.6 and 0.8: strength 0.5 → three large
                /// boxes, 0 → none, 1.0 → all five.
                /// </summary>
                private void scaleBoxes()
                {
                    for (int i = 0; i < this.boxes.Count; i++)
                    {
                        if (i * (this.max / this.boxes.Count) < Vibration.strength)
                        {
                            this.boxes[i].changeSize(true);
                        }
                        else
                        {
                            this.boxes[i].changeSize(false);
                        }
                    }
                }
                public void draw(SpriteBatch spriteBatch)
                {
                    for (int i = 0; i < this.boxes.Count; i++)
                    {
                        this.boxes[i].draw(spriteBatch);
                    }
                }
            }
            /// <summary>
            /// Ten-box gauge for Music.soundVolume with the same 0.02 step and 0–1 clamp.
            /// </summary>
            private class SoundScaler
            {
                public float increment;
                public float current;
                public float max;
                private List<Box> boxes;

                public SoundScaler(Vector2 startPos, float _smallScale, float _bigScale)
                {
                    this.increment = 0.02f;
                    this.current = Music.soundVolume;
                    this.max = 1.0f;

                    this.boxes = new List<Box>();
                    for (int i = 0; i < 10; i++)
                    {
                        this.boxes.Add(new Box(startPos, _smallScale, _bigScale));
                        startPos.X += (int)(100 * _bigScale) + 5;
                    }
                    this.scaleBoxes();
                }
                public void enter()
                {
                    this.current = Music.soundVolume;
                    this.scaleBoxes();
                }
                public void increase()
                {
                    this.current += this.increment;
                    if (this.current > this.max) this.current = this.max; //clamps at max
                    Music.soundVolume = this.current;
                    this.scaleBoxes();
                }
                public void decrease()
                {
                    this.current -= this.increment;
                    if (this.current < 0) this.current = 0; //clamps at 0
                    Music.soundVolume = this.current;
                    this.scaleBoxes();
                }
                public void updateColor(Color _color)
                {
                    for (int i = 0; i < this.boxes.Count; i++)
                    {
                        this.boxes[i].changeColor(_color);
                    }
                }
                private void scaleBoxes()
                {
                    for (int i = 0; i < this.boxes.Count; i++)
                    {
                        // Thresholds run 0, 0.1 … 0.9: a volume of 0.35 makes boxes 0–3 large, and
                        // 1.0 makes all ten large.
                        if (i * (this.max / this.boxes.Count) < Music.soundVolume)
                        {
                            this.boxes[i].changeSize(true);
                        }
                        else
                        {
                            this.boxes[i].changeSize(false);
                        }
                    }
                }
                public void draw(SpriteBatch spriteBatch)
                {
                    for (int i = 0; i < this.boxes.Count; i++)
                    {
                        this.boxes[i].draw(spriteBatch);
                    }
                }
            }
            /// <summary>
            /// Ten-box gauge bound to MediaPlayer.Volume, the XNA media player volume on a 0–1
            /// scale.
            /// </summary>
            private class MusicScaler
            {
                public float increment;
                public float current;
                public float max;
                private List<Box> boxes;

                public MusicScaler(Vector2 startPos, float _smallScale, float _bigScale)
                {
                    this.increment = 0.02f;
                    this.current = MediaPlayer.Volume;
                    this.max = 1.0f;

                    this.boxes = new List<Box>();
                    for (int i = 0; i < 10; i++)
                    {
                        this.boxes.Add(new Box(startPos, _smallScale, _bigScale));
                        startPos.X += (int)(100 * _bigScale) + 5;
                    }
                    this.scaleBoxes();
                }
                public void enter()
                {
                    this.current = MediaPlayer.Volume;
                    this.scaleBoxes();
                }
                public void increase()
                {
                    // Clamped before the assignment, so MediaPlayer.Volume receives values only in
                    // 0–1.
                    this.current += this.increment;
                    if (this.current > this.max) this.current = this.max; //clamps at max
                    MediaPlayer.Volume = this.current;
                    this.scaleBoxes();
                }
                public void decrease()
                {
                    this.current -= this.increment;
                    if (this.current < 0) this.current = 0; //clamps at 0
                    MediaPlayer.Volume = this.current;
                    this.scaleBoxes();
                }
                public void updateColor(Color _color)
                {
                    for (int i = 0; i < this.boxes.Count; i++)
                    {
                        this.boxes[i].changeColor(_color);
                    }
                }
                private void scaleBoxes()
                {
                    for (int i = 0; i < this.boxes.Count; i++)
                    {
                        if (i * (this.max / this.boxes.Count) < MediaPlayer.Volume)
                        {
                            this.boxes[i].changeSize(true);
                        }
                        else
                        {
                            this.boxes[i].changeSize(false);
                        }
                    }
                }
                public void draw(SpriteBatch spriteBatch)
                {
                    for (int i = 0; i < this.boxes.Count; i++)
                    {
                        this.boxes[i].draw(spriteBatch);
                    }
                }
            }

            /// <summary>
            /// Integer version of the gauges, with caller-chosen box count, step, max and start
            /// value.
            /// </summary>
            private class Scaler
            {
                public int increment; //eg: increases by 10 every time.
                private int current;
                private int max;
                private List<Box> boxes;

                public Scaler(int numBoxes, int _increment, int _max, int _current, Vector2 startPos, float _smallScale, float _bigScale)
                {
                    this.increment = _increment;
                    this.current = _current;
                    this.max = _max;

                    this.boxes = new List<Box>();
                    for (int i = 0; i < numBoxes; i++)
                    {
                        this.boxes.Add(new Box(startPos, _smallScale, _bigScale));
                        startPos.X += (int)(100 * _bigScale) + 5;
                    }
                    this.scaleBoxes();
                }

                public void updateColor(Color _color)
                {
                    for (int i = 0; i < this.boxes.Count; i++)
                    {
                        this.boxes[i].changeColor(_color);
                    }
                }
                private void scaleBoxes()
                {
                    for (int i = 0; i < this.boxes.Count; i++)
                    {
                        // The threshold uses integer division: max 100 over 10 boxes gives steps
                        // of 10, so current 35 makes boxes 0–3 large.
                        if (i * (this.max / this.boxes.Count) < this.current)
                        {
                            this.boxes[i].changeSize(true);
                        }
                        else
                        {
                            this.boxes[i].changeSize(false);
                        }
                    }
                }
                public void draw(SpriteBatch spriteBatch)
                {
                    for (int i = 0; i < this.boxes.Count; i++)
                    {
                        this.boxes[i].draw(spriteBatch);
                    }
                }
            }
            /// <summary>
            /// One gauge cell drawn from Game1.squareBox at one of two scales.
            /// </summary>
            private class Box
            {
                private bool isLarge;
                private Color color;
                private Vector2 position;
                private Vector2 center;
                private float scale;
                private float smallScale;
                private float bigScale;

                public Box(Vector2 _position, float _smallScale, float _bigScale)
                {
                    this.isLarge = false; //launches as small; 
                    this.color = Color.White;
                    this.position = _position;
                    this.smallScale = _smallScale;
                    this.bigScale = _bigScale;
                    this.scale = this.smallScale;

                    // The origin is (50, 50), so position is the box's middle for a 100 px
                    // texture, the width the scalers' 100 × bigScale spacing uses.
                    this.center = new Vector2(50, 50);
                }

                /// <summary>
                /// true selects bigScale and false smallScale; the scalers call this for every box
                /// on each change.
                /// </summary>
                public void changeSize(bool flag)
                {
                    this.isLarge = flag;
                    if (this.isLarge)
                    {
                        this.scale = this.bigScale;
                    }
                    else
                    {
                        this.scale = this.smallScale;
                    }
                }
                public void changeColor(Color _color)
                {
                    this.color = _color;
                }

                /// <summary>
                /// A black copy 10% larger is drawn first and the coloured box on top, giving a
                /// dark border.
                /// </summary>
                public void draw(SpriteBatch spriteBatch)
                {
                    spriteBatch.Draw(Game1.squareBox, this.position, null, Color.Black, 0.0f, this.center, this.scale * 1.1f, SpriteEffects.None, 0.0f);
                    spriteBatch.Draw(Game1.squareBox, this.position, null, this.color, 0.0f, this.center, this.scale, SpriteEffects.None, 0.0f);
                }
            }
        }

        #endregion

        #region DefaultStuff

        /// <summary>
        /// Screen selector for MainMenu.update and draw; screens move between these by assigning
        /// mainMenu.state.
        /// </summary>
        public enum State
        {
            showTitle,
            mainMenu,
            playScreen,
            singleBallDifficultyScreen,
            optionsScreen,
            selectChar,
            selectDifficulty,
            multiDifficulty,
            multiCharSelectOne,
            multiCharSelectTwo,
            cheatCodes,
            tutorials,
            extras,
            online,
            sysOrPlayer
        }
        #endregion
    }
}
