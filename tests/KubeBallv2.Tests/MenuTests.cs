/*
 * Drives the title menu and its sub-menus with pad 0 and checks the states, flags and locks they
 * set. The constructor sends Console output to a StringWriter, where the Guide's lines are read
 * back; Dispose restores it and Console.In, which the cheat test replaces. Each test builds its
 * own GameDriver in start, with an optional save opening the first levels before the title menu is
 * reached. Navigation goes through choose, which counts entries from the top of the list whatever
 * entry was last picked.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace KubeBallv2.Tests
{
    /// <summary>
    /// The menus, driven from the title menu with pad 0; what the Guide shows is read from the
    /// console.
    /// </summary>
    public class MenuTests : IDisposable
    {
        /// <summary>
        /// The real console streams, kept so Dispose can put them back for the next test.
        /// </summary>
        readonly TextWriter console = Console.Out;
        readonly TextReader keyboard = Console.In;
        readonly StringWriter guide = new StringWriter();
        GameDriver driver;

        MainMenu menu
        {
            get { return driver.game.mainMenu; }
        }

        public MenuTests()
        {
            Console.SetOut(guide);
        }

        public void Dispose()
        {
            // Still null when the GameDriver constructor threw, leaving no game to dispose.
            if (driver != null)
                driver.Dispose();
            Console.SetOut(console);
            Console.SetIn(keyboard);
        }

        /// <summary>
        /// Starts the game to the title menu, with a save of the first levels open when asked.
        /// </summary>
        void start(int openLevels = 0)
        {
            driver = new GameDriver();
            if (openLevels > 0)
                driver.writeSave(open(13, openLevels));
            driver.toTitleMenu();
        }

        static bool[] open(int count, int openCount)
        {
            // For example open(13, 5) is five trues followed by eight falses.
            return Enumerable.Range(0, count).Select(i => i < openCount).ToArray();
        }

        /// <summary>
        /// Waits while the title menu is not yet taking input (its title still moving).
        /// </summary>
        void ready()
        {
            // Returns at once on any screen other than showTitle.
            driver.until(() => menu.state != MainMenu.State.showTitle || GameDriver.field(menu.showTitle, "phase").ToString() == "active");
        }

        /// <summary>
        /// Picks the entry by its index from the top of the list (at most five entries).
        /// </summary>
        void choose(int index)
        {
            ready();
            // Four presses up bring the cursor from the lowest of five entries to the top, so the
            // presses down that follow count from the first entry.
            for (int i = 0; i < 4; i++)
                driver.press(Buttons.DPadUp);
            for (int i = 0; i < index; i++)
                driver.press(Buttons.DPadDown);
            driver.press(Buttons.A);
        }

        void press(Buttons button, int times)
        {
            for (int i = 0; i < times; i++)
                driver.press(button);
        }

        void levelLocks(bool[] expected)
        {
            // Each lock's isUnlocked, in list order, against the expected flags.
            Assert.Equal(expected, menu.selectDifficulty.locks.Select(l => l.isUnlocked));
        }

        /// <summary>
        /// The ball speed flags: slow, normal, fast.
        /// </summary>
        static bool[] speed()
        {
            return new[] { Ball.gameEasyMode, Ball.gameNormalMode, Ball.gameHardMode };
        }

        [Fact]
        public void titleMenuOpensItsScreensAndBGoesBackToPressStart()
        {
            start();
            // Title menu entries 0 to 3 in order; entry 4 is exit, tried in the last test.
            MainMenu.State[] screens = { MainMenu.State.playScreen, MainMenu.State.cheatCodes, MainMenu.State.extras, MainMenu.State.optionsScreen };
            for (int i = 0; i < screens.Length; i++)
            {
                choose(i);
                Assert.Equal(screens[i], menu.state);
                driver.press(Buttons.B);
                Assert.Equal(MainMenu.State.showTitle, menu.state);
            }
            ready();
            // B on the title menu itself leaves for the splash screen and its PRESS START.
            driver.press(Buttons.B);
            driver.until(() => driver.on(GameStateManager.GameState.splash));
            Assert.Equal("showPressStart", driver.splashState());
        }

        [Fact]
        public void playMenuOpensSingleVersusOnlineAndTutorial()
        {
            start();
            choose(0);
            // Play menu entries 0 to 3: single, versus, online and tutorials.
            MainMenu.State[] screens = { MainMenu.State.singleBallDifficultyScreen, MainMenu.State.multiDifficulty, MainMenu.State.sysOrPlayer, MainMenu.State.tutorials };
            for (int i = 0; i < screens.Length; i++)
            {
                choose(i);
                Assert.Equal(screens[i], menu.state);
                driver.press(Buttons.B);
                Assert.Equal(MainMenu.State.playScreen, menu.state);
            }
        }

        [Fact]
        public void ballSpeedSetsOneModeForSingleAndVersus()
        {
            start();
            choose(0);
            choose(0);
            for (int i = 0; i < 3; i++)
            {
                // Entries 0 to 2 of the speed screen; each must set its own flag and clear the
                // other two.
                choose(i);
                Assert.Equal(MainMenu.State.selectChar, menu.state);
                Assert.Equal(new[] { i == 0, i == 1, i == 2 }, speed());
                driver.press(Buttons.B);
            }
            // Back out to the play menu, then versus at the first speed, which must set the slow
            // flag alone.
            driver.press(Buttons.B);
            choose(1);
            choose(0);
            Assert.Equal(MainMenu.State.multiCharSelectOne, menu.state);
            Assert.Equal(new[] { true, false, false }, speed());
        }

        [Fact]
        public void characterSelectLocksFollowTheSaveAndTheTrial()
        {
            start(openLevels: 8);
            choose(0);
            choose(0);
            choose(1);
            // The save opens eight levels, yet only five of twelve characters open: the trial caps
            // them.
            Assert.Equal(open(12, 5), menu.selectChar.locks.Select(l => l.isUnlocked));
            // Five steps right land on index 5, the first locked character, so A leaves the screen
            // as it was.
            press(Buttons.DPadRight, 5);
            driver.press(Buttons.A);
            Assert.Equal(MainMenu.State.selectChar, menu.state);
            // Index 4 is open and accepted, and the lightning kube is taken as the player's.
            driver.press(Buttons.DPadLeft);
            driver.press(Buttons.A);
            Assert.Equal(MainMenu.State.selectDifficulty, menu.state);
            Assert.Equal(Kube.KubeType.lightning, ArcadeMode.playerType);
        }

        [Fact]
        public void levelSelectLocksFollowTheSaveAndTheTrialAndLevelFiveOffersThePurchase()
        {
            start(openLevels: 8);
            choose(0);
            choose(0);
            choose(1);
            driver.press(Buttons.A);
            // Eleven level entries, five open in the trial.
            levelLocks(open(11, 5));
            press(Buttons.DPadDown, 5);
            // A on the first locked level sends the marketplace offer to the Guide, and the game
            // stays a trial.
            driver.press(Buttons.A);
            Assert.Contains("[Guide] marketplace", guide.ToString());
            Assert.True(TrialManager.isTrial);
            Assert.Equal(MainMenu.State.selectDifficulty, menu.state);
            // The purchase the marketplace stand-in cannot make: the game is read as paid from
            // the next frame.
            Guide.setPaidForTest(true);
            // Two frames let the game read the paid state before the locks are checked again.
            driver.frames(2);
            levelLocks(open(11, 9));
            // From index 5, four more steps reach index 9, still locked, so the game stays on the
            // menu; one up to index 8 starts the atom level.
            press(Buttons.DPadDown, 4);
            driver.press(Buttons.A);
            Assert.Equal(GameStateManager.GameState.mainMenu, GameStateManager.state);
            driver.press(Buttons.DPadUp);
            driver.press(Buttons.A);
            Assert.Equal(GameStateManager.GameState.arcadeMode, GameStateManager.state);
            Assert.Equal(ArcadeMode.Level.atom, ArcadeMode.level);
        }

        [Fact]
        public void tutorialsTurnThreePagesAndBGoesBack()
        {
            start();
            choose(0);
            choose(3);
            object tutorials = GameDriver.field(menu, "tutorials");
            // Page three is listed twice: down on the last page stays there.
            string[] pages = { "one", "two", "three", "three" };
            for (int i = 0; i < pages.Length; i++)
            {
                Assert.Equal(pages[i], GameDriver.field(tutorials, "state").ToString());
                driver.press(Buttons.DPadDown);
            }
            // Two presses up turn back from page three to page one.
            driver.press(Buttons.DPadUp);
            driver.press(Buttons.DPadUp);
            Assert.Equal("one", GameDriver.field(tutorials, "state").ToString());
            driver.press(Buttons.B);
            Assert.Equal(MainMenu.State.playScreen, menu.state);
        }

        [Fact]
        public void extrasComposeAMessageToFriendsAndBGoesBack()
        {
            start();
            choose(2);
            // Y writes the composed message to the console through the Guide.
            driver.press(Buttons.Y);
            Assert.Contains("[Guide] message from One: Check out 'Kube Ball'", guide.ToString());
            driver.press(Buttons.B);
            Assert.Equal(MainMenu.State.showTitle, menu.state);
        }

        [Fact]
        public void cheatCodesAreRefusedInTrialAndOnceBoughtTakeEffectAndClear()
        {
            // Queued before start, so the line is there when the cheat entry reads typed input.
            Console.SetIn(new StringReader("PingPong\n"));
            start();
            choose(1);
            // First try in the trial: refused with a message, and the cheat line is never shown.
            driver.press(Buttons.A);
            Assert.Contains("Cheat codes are not available in the trial game", guide.ToString());
            Assert.DoesNotContain("THE CHEATS!", guide.ToString());
            // Bought: the game is read as paid from the next frame.
            Guide.setPaidForTest(true);
            // Paid now, the same A reads the queued line, and the cheat flag must turn on within
            // five seconds.
            driver.press(Buttons.A);
            driver.until(() => PowerBallManager.cheatCode, 5);
            // X clears the cheat again.
            driver.press(Buttons.X);
            Assert.False(PowerBallManager.cheatCode);
        }

        [Fact]
        public void optionsChangeTheSettingsReadTheSaveAgainAndReturn()
        {
            start();
            choose(3);
            // Left held for three frames on the first row, music volume, must bring it below full.
            driver.press(Buttons.DPadLeft, 0, 3);
            Assert.True(MediaPlayer.Volume < 1f);
            driver.press(Buttons.DPadDown);
            driver.press(Buttons.DPadRight, 0, 3);
            Assert.True(Music.soundVolume > 0.75f);
            driver.press(Buttons.DPadDown);
            driver.press(Buttons.DPadLeft, 0, 3);
            Assert.True(Vibration.strength < 1f);
            // A new save on disk while the options are open, to show when it is read.
            driver.writeSave(open(13, 6));
            driver.press(Buttons.DPadDown);
            // Without a save at start, the game holds two open levels until the reload entry is
            // taken.
            Assert.Equal(open(13, 2), XmlSaveReader.saveData.levelUnlocked);
            // A on this row reads the save file again, picking up the six open levels.
            driver.press(Buttons.A);
            Assert.Equal(open(13, 6), XmlSaveReader.saveData.levelUnlocked);
            driver.press(Buttons.DPadDown);
            // The last row returns to the title menu.
            driver.press(Buttons.A);
            Assert.Equal(MainMenu.State.showTitle, menu.state);
        }

        [Fact]
        public void backInTrialOffersThePurchaseAndTheMenuPulsesThePrompt()
        {
            start();
            // Waits up to three seconds for the purchase prompt to appear; one frame later its
            // alpha must have changed.
            driver.until(() => PurchaseInstruction.alpha > 0, 3);
            float alpha = PurchaseInstruction.alpha;
            driver.frame();
            Assert.NotEqual(alpha, PurchaseInstruction.alpha);
            // Back on the title menu in a trial opens the marketplace, and the game stays a trial.
            driver.press(Buttons.Back);
            Assert.Contains("[Guide] marketplace for One", guide.ToString());
            Assert.True(TrialManager.isTrial);
        }

        [Fact]
        public void exitOnTheTitleMenuEndsTheRun()
        {
            start();
            // Entry 4, the last on the title menu, is exit.
            choose(4);
            // The platform's run loop, under Game.Run, ends once this count is above zero.
            Assert.True((int)GameDriver.field(GameDriver.field(driver.game, "Platform"), "_isExiting") > 0);
        }
    }
}
