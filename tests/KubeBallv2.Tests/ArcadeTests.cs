/*
 * Drives the whole game through a GameDriver to check the arcade ladder end to end. Menus are
 * walked with pad presses, and points are forced by moving the ball past a paddle instead of
 * playing them out. Private state such as the score, the round, the pop-up list and the AI
 * settings is read by name through GameDriver.field, so renaming those fields breaks these checks
 * only at run time. Some tests push raw SDL events to fake a focus loss or a pulled pad, and one
 * calls Game.Update by reflection to run a hundred seconds of game time at once. Console output is
 * captured to read the guide's messages, and statics the game keeps are put back in finally
 * blocks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using DreamLibrary2;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace KubeBallv2.Tests
{
    /// <summary>
    /// The arcade ladder: a match against the CPU kube of the level chosen, its pause and retry
    /// menus, the win that saves and unlocks, and the rules these rest on.
    /// </summary>
    public class ArcadeTests
    {
        /// <summary>
        /// Native calls into the SDL2 library the game runs on, used to put window and device
        /// events into its event queue as the desktop would.
        /// </summary>
        const string sdl = "libSDL2-2.0.so.0";
        [DllImport(sdl)] static extern int SDL_PushEvent(byte[] sdlEvent);
        [DllImport(sdl)] static extern uint SDL_GetWindowID(IntPtr window);
        [DllImport(sdl)] static extern int SDL_JoystickGetDeviceInstanceID(int deviceIndex);
        /// <summary>
        /// Event type codes from SDL's event list; pushEvent writes them into the first four bytes
        /// of an event.
        /// </summary>
        const uint sdlWindowEvent = 0x200, sdlJoyDeviceAdded = 0x605, sdlJoyDeviceRemoved = 0x606, sdlControllerDeviceRemoved = 0x654;

        [Fact]
        public void matchShowsVsRoundAndScoreAndIsDecidedAtThree()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.toTitleMenu();
                ArcadeMode arcade = toArcadeMatch(driver, 0);
                // The list holds distinct states in the order seen, so the equality also proves
                // that no other state, such as paused, came in between.
                Assert.Equal(new[] { ArcadeMode.State.loading, ArcadeMode.State.showRound, ArcadeMode.State.showScore, ArcadeMode.State.showGame },
                    statesUntil(driver, ArcadeMode.State.showGame));
                // Round 1 with no points yet; roundAndScore gives the player's score first.
                Assert.Equal("1 0-0", roundAndScore(arcade));

                // A CPU point starts round 2 through showRound and showScore again, but without
                // loading.
                point(driver, false);
                Assert.Equal(new[] { ArcadeMode.State.showRound, ArcadeMode.State.showScore, ArcadeMode.State.showGame },
                    statesUntil(driver, ArcadeMode.State.showGame));
                Assert.Equal("2 0-1", roundAndScore(arcade));
                point(driver, true);
                point(driver, true);
                // The round counts points played, so after 0-1 and two player points the fourth
                // round is shown.
                Assert.Equal("4 2-1", roundAndScore(arcade));
                point(driver, true);
                // The third player point ends the match in fireworks and does not advance the
                // round, which still reads 4.
                Assert.Equal(ArcadeMode.State.fireworks, arcade.state);
                Assert.Equal("4 3-1", roundAndScore(arcade));
            }
        }

        [Fact]
        public void startPausesTheMatchAndItsMenuSetsSoundVibrationAndSpeedResumesAndExits()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.toTitleMenu();
                ArcadeMode arcade = toArcadeMatch(driver, 0);
                driver.until(() => arcade.state == ArcadeMode.State.showGame);
                // The sound level before the menu is kept, because the check below needs only that
                // it rises from there.
                float sound = Music.soundVolume;

                driver.press(Buttons.Start);
                Assert.Equal(ArcadeMode.State.paused, arcade.state);
                // The pause menu's first item resumes play, and each press down moves to the next
                // item, in the order MUSIC, SOUND, VIBRATION, BALL SPEED given in the messages.
                driver.press(Buttons.DPadDown);
                // The checks test only which way each setting moved, not by how much.
                driver.press(Buttons.DPadLeft, 0, 10);
                Assert.True(MediaPlayer.Volume < 1, "MUSIC left lowers the music");
                driver.press(Buttons.DPadDown);
                driver.press(Buttons.DPadRight, 0, 5);
                Assert.True(Music.soundVolume > sound, "SOUND right raises the sounds");
                driver.press(Buttons.DPadDown);
                driver.press(Buttons.DPadLeft, 0, 10);
                Assert.True(Vibration.strength < 1, "VIBRATION left weakens the rumble");
                driver.press(Buttons.DPadDown);
                driver.press(Buttons.DPadRight, 0, 15);
                // Both flags are checked, because the speed is held in separate static flags that
                // must not both be set.
                Assert.True(Ball.gameHardMode && !Ball.gameNormalMode, "BALL SPEED right makes the ball fast");
                // Four presses up return from BALL SPEED to the first item, which A uses to resume
                // play.
                for (int i = 0; i < 4; i++)
                    driver.press(Buttons.DPadUp);
                driver.press(Buttons.A);
                Assert.Equal(ArcadeMode.State.showGame, arcade.state);

                // Losing the window focus pauses the match by itself; the two frames let the game
                // handle the queued event.
                windowFocus(driver, false);
                driver.frames(2);
                Assert.Equal(ArcadeMode.State.paused, arcade.state);
                windowFocus(driver, true);
                // B resumes play as well as the first menu item.
                driver.press(Buttons.B);
                Assert.Equal(ArcadeMode.State.showGame, arcade.state);

                // The pad is pulled out, as SDL reports it, then put back.
                int pad = SDL_JoystickGetDeviceInstanceID(0);
                // SDL gives a removal the pad's instance ID, while an added event carries a device
                // index, hence the 0 below for the first device.
                pushEvent(sdlControllerDeviceRemoved, pad);
                pushEvent(sdlJoyDeviceRemoved, pad);
                driver.frames(2);
                Assert.Equal(ArcadeMode.State.paused, arcade.state);
                pushEvent(sdlJoyDeviceAdded, 0);
                driver.frames(2);
                // Five presses down pass the four settings to the item below them, which leaves
                // the match for the main menu.
                for (int i = 0; i < 5; i++)
                    driver.press(Buttons.DPadDown);
                driver.press(Buttons.A);
                driver.until(() => driver.on(GameStateManager.GameState.mainMenu));
            }
        }

        [Fact]
        public void winSavesTheNextKubeWithThePopUpAndLoadsTheNextLevelUntilTheTrialEnds()
        {
            using (GameDriver driver = new GameDriver())
            {
                // Levels 0 to 2 are already unlocked, so winning level 3 must save 0 to 3 and show
                // that level's pop-up.
                driver.writeSave(through(2));
                // The guide writes its messages to the console, so the console is captured to find
                // the marketplace prompt.
                StringWriter guide = captureConsole();
                try
                {
                    driver.toTitleMenu();
                    toArcadeMatch(driver, 3);
                    winAndUnlock(driver, 3);
                    // After the win, the next level, 4, loads by itself together with its CPU
                    // kube, which is kube[1].
                    driver.until(() => driver.on(GameStateManager.GameState.arcadeMode));
                    Assert.Equal(ArcadeMode.Level.lightning, ArcadeMode.level);
                    Assert.Equal(Kube.KubeType.lightning, driver.game.arcadeMode.match.kube[1].kubeType);

                    // The driver is made without paid, so the trial ends after level 4. The game
                    // goes back to level select with selectedChar at 5, and the guide shows the
                    // marketplace.
                    winAndUnlock(driver, 4);
                    driver.until(() => driver.on(GameStateManager.GameState.mainMenu));
                    Assert.Equal(MainMenu.State.selectDifficulty, driver.game.mainMenu.state);
                    Assert.Equal(5, GameDriver.field(driver.game.mainMenu.selectDifficulty, "selectedChar"));
                    Assert.Contains("[Guide] marketplace", guide.ToString());
                }
                finally
                {
                    // The console is restored in finally so that a failed check does not leave
                    // later tests writing into this capture.
                    restoreConsole();
                }
            }
        }

        [Fact]
        public void lossShowsYouLostWhereRetryReplaysTheLevelAndExitLeaves()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.toTitleMenu();
                ArcadeMode arcade = toArcadeMatch(driver, 1);
                // Three CPU points lose the match, which ends in the retry menu instead of
                // fireworks.
                for (int i = 0; i < 3; i++)
                    point(driver, false);
                Assert.Equal(ArcadeMode.State.retry, arcade.state);

                // Retry is the first item. It reloads the same level, fire, from round 1 at 0-0.
                driver.press(Buttons.A);
                driver.until(() => driver.on(GameStateManager.GameState.arcadeMode));
                Assert.Equal(ArcadeMode.State.loading, arcade.state);
                Assert.Equal(ArcadeMode.Level.fire, ArcadeMode.level);
                Assert.Equal("1 0-0", roundAndScore(arcade));

                for (int i = 0; i < 3; i++)
                    point(driver, false);
                Assert.Equal(ArcadeMode.State.retry, arcade.state);
                // The item under retry exits to the title, not to level select.
                driver.press(Buttons.DPadDown);
                driver.press(Buttons.A);
                driver.until(() => driver.on(GameStateManager.GameState.mainMenu));
                Assert.Equal(MainMenu.State.showTitle, driver.game.mainMenu.state);
            }
        }

        [Fact]
        public void presenceIsSetEveryHundredSecondsAndThePopUpFreezesPlayButNotOnline()
        {
            using (GameDriver driver = new GameDriver(paid: true))
            {
                driver.toTitleMenu();
                // True only when every signed-in gamer has some presence set, and also true when
                // no gamer is signed in.
                Func<bool> presenceSet = () => Gamer.SignedInGamers.All(gamer => gamer.Presence.PresenceMode != GamerPresenceMode.None);
                // Each pass clears the presence and runs up to 101 s of game time. The second pass
                // must take about 100 s, which shows that the presence is set again on that period
                // and not only once.
                for (int i = 0; i < 2; i++)
                {
                    foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                        gamer.Presence.PresenceMode = GamerPresenceMode.None;
                    double seconds = runGameTime(driver, 101, presenceSet);
                    Assert.True(presenceSet(), "presence set within 100 s");
                    // Worked example: a step is 10,000,000 / 60 = 166,666 ticks, so 6000 steps
                    // make 99.9996 s, inside the 99.9 to 100.1 range.
                    if (i > 0)
                        Assert.InRange(seconds, 99.9, 100.1);
                }

                MainMenu menu = driver.game.mainMenu;
                // The overlay's own list is read live, so later checks see it change as pop-ups
                // come and go.
                IList popUps = (IList)GameDriver.field(driver.game.unlockedOverlay, "list");
                driver.game.unlockedOverlay.unlockCharacter(3);
                // While a pop-up shows, A leaves the title menu where it is; only after the list
                // empties does A reach the play screen.
                driver.press(Buttons.A);
                Assert.Equal(MainMenu.State.showTitle, menu.state);
                Assert.Single(popUps);
                driver.until(() => popUps.Count == 0);
                driver.press(Buttons.A);
                Assert.Equal(MainMenu.State.playScreen, menu.state);

                // A session port of this test's own, so that no other copy of the game finds it.
                Environment.SetEnvironmentVariable("KUBEBALL_NET_PORT", "31377");
                try
                {
                    // This press path must reach the online state, and the check right after it
                    // fails if the menu order changes.
                    driver.press(Buttons.DPadDown);
                    driver.press(Buttons.DPadDown);
                    driver.press(Buttons.A);
                    driver.press(Buttons.A);
                    driver.press(Buttons.DPadDown);
                    driver.press(Buttons.A);
                    Assert.Equal(GameStateManager.GameState.online, GameStateManager.state);
                    // Pop-ups added while online must not freeze it: the game stays online, B
                    // still leaves, and the pop-ups remain queued afterwards.
                    driver.game.unlockedOverlay.unlockCharacter(10);
                    driver.game.unlockedOverlay.unlockCharacter(11);
                    driver.until(() => driver.on(GameStateManager.GameState.online));
                    driver.press(Buttons.B);
                    Assert.Equal(GameStateManager.GameState.mainMenu, GameStateManager.state);
                    Assert.NotEmpty(popUps);
                }
                finally
                {
                    // Setting null removes the variable, so other tests use the default port.
                    Environment.SetEnvironmentVariable("KUBEBALL_NET_PORT", null);
                }
            }
        }

        [Fact]
        public void highestLevelBeatReadsTheSaveAndSavingLevelTenUnlocksElevenToo()
        {
            using (GameDriver driver = new GameDriver())
            {
                // A save with levels 0 to 9 unlocked, so highestLevelBeat reads 9 from it.
                driver.writeSave(through(9));
                driver.toTitleMenu();
                Assert.Equal(9, XmlSaveReader.highestLevelBeat());

                // Saving level 10 also unlocks 11. The disk then holds levels 0 to 11, and one
                // pop-up is queued for each new level, 10 and then 11.
                XmlSaveReader.xbox_save(driver.game, 10);
                Assert.Equal(11, XmlSaveReader.highestLevelBeat());
                bool[] onDisk = savedLevels(driver);
                Assert.Equal(through(11), onDisk);
                Assert.Equal(new[] { 10, 11 }, popUpSeeds(driver));
            }
        }

        [Fact]
        public void ballSpeedIsCappedByDifficultyAndByFireSpeedAgainstIceAndGum()
        {
            using (GameDriver driver = new GameDriver())
            {
                // Setting speed applies the cap, so each check sets a value and reads back what
                // the setter kept.
                Ball ball = new Ball();
                float width = ScreenDimensions.width;
                // Cap factors for easy, normal and hard, in the order of the mode loop.
                float[] factors = { 0.8f, 0.92f, 1f };
                try
                {
                    for (int mode = 0; mode < 3; mode++)
                    {
                        Ball.gameEasyMode = mode == 0;
                        Ball.gameNormalMode = mode == 1;
                        Ball.gameHardMode = mode == 2;
                        // The lower cap for ice and gum applies only in arcade mode, against the
                        // CPU kube held in ArcadeMode.cpuType.
                        GameStateManager.state = GameStateManager.GameState.arcadeMode;
                        foreach (Kube.KubeType cpu in Enum.GetValues(typeof(Kube.KubeType)))
                        {
                            ArcadeMode.cpuType = cpu;
                            ball.speed = width * 10;
                            bool easyCpu = cpu == Kube.KubeType.ice || cpu == Kube.KubeType.gum;
                            // Example: easy against ice caps at 0.85 × 0.8 = 0.68 screen widths,
                            // while hard against any other kube caps at 0.95. Precision 2 compares
                            // to two decimals.
                            Assert.Equal(width * (easyCpu ? 0.85f : 0.95f) * factors[mode], ball.speed, 2);
                            // Half a width is below the lowest cap of 0.68, so it must pass
                            // unchanged.
                            ball.speed = width * 0.5f;
                            Assert.Equal(width * 0.5f, ball.speed, 2);
                        }
                        // Outside arcade mode the CPU type is ignored, so ice gets the full 0.95
                        // cap.
                        GameStateManager.state = GameStateManager.GameState.multiplayerMode;
                        ArcadeMode.cpuType = Kube.KubeType.ice;
                        ball.speed = width * 10;
                        Assert.Equal(width * 0.95f * factors[mode], ball.speed, 2);
                    }
                }
                finally
                {
                    // The modes are static, so normal mode is put back for later tests.
                    Ball.gameEasyMode = false;
                    Ball.gameNormalMode = true;
                    Ball.gameHardMode = false;
                }
            }
        }

        [Fact]
        public void cpuDifficultyGuaranteesMoreHitsOnEachHarderLevelAndLaterRound()
        {
            using (GameDriver driver = new GameDriver())
            {
                Paddle.ArtificialIntelligence ai = new Paddle.ArtificialIntelligence();
                // Calls setDifficulty 200 times and returns the lowest and highest values of the
                // named private field, because these may differ from call to call.
                Func<Kube.KubeType, int, string, int[]> range = (kube, round, name) =>
                {
                    int[] values = new int[200];
                    for (int i = 0; i < values.Length; i++)
                    {
                        ai.setDifficulty(kube, round);
                        values[i] = (int)GameDriver.field(ai, name);
                    }
                    return new[] { values.Min(), values.Max() };
                };
                // The loop relies on kinetic to machine being consecutive enum values; machine is
                // reached only as kube + 1.
                for (Kube.KubeType kube = Kube.KubeType.kinetic; kube < Kube.KubeType.machine; kube++)
                {
                    // Each harder kube's fewest guaranteed hits must exceed the easier kube's
                    // most, so their ranges never overlap. For the ice-break chance, only the
                    // lowest value must not fall.
                    Assert.True(range(kube, 1, "guaranteedHits")[1] < range(kube + 1, 1, "guaranteedHits")[0], kube + 1 + " guarantees more hits than " + kube);
                    Assert.True(range(kube, 1, "iceBreakChance")[0] <= range(kube + 1, 1, "iceBreakChance")[0], kube + 1 + " breaks ice at least as often as " + kube);
                    // Round 3 must leave both ends of the guaranteed-hits range no lower than in
                    // round 1.
                    Assert.True(range(kube, 3, "guaranteedHits")[0] >= range(kube, 1, "guaranteedHits")[0], kube + " guarantees no fewer hits in round 3");
                    Assert.True(range(kube, 3, "guaranteedHits")[1] >= range(kube, 1, "guaranteedHits")[1], kube + " may guarantee more hits in round 3");
                }
            }
        }

        [Fact]
        public void pointNeedsTheWholeBallOutAndGoesOnceToTheOtherSide()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.toTitleMenu();
                ArcadeMode arcade = toArcadeMatch(driver, 0);
                Ball ball = arcade.match.ball[0];
                foreach (bool leftEdge in new[] { true, false })
                {
                    // A speed of 0 holds the ball where it is put, so only its position decides
                    // the point.
                    driver.until(() => arcade.state == ArcadeMode.State.showGame && ball.spawnState == Ball.SpawnState.spawned);
                    ball.speed = 0;
                    // Position minus DrawRight is the offset to the ball's right edge, so this
                    // puts that edge at x = 1, one pixel still on screen. On the right side, the
                    // left edge is put at width − 1 instead.
                    float x = leftEdge ? ball.position.X - ball.DrawRight() + 1 : ball.position.X - ball.DrawLeft() + ScreenDimensions.width - 1;
                    ball.position = new Vector2(x, ScreenDimensions.center.Y);
                    // Thirty frames with part of the ball still on screen must not score.
                    driver.frames(30);
                    Assert.Equal(ArcadeMode.State.showGame, arcade.state);
                    // Two pixels more take the whole ball off the screen, and a new round starts.
                    ball.position = new Vector2(x + (leftEdge ? -2 : 2), ScreenDimensions.center.Y);
                    driver.until(() => arcade.state == ArcadeMode.State.showRound);
                }
                // One point each: the left exit counts for the CPU and the right exit for the
                // player, so each exit was counted only once.
                Assert.Equal("3 1-1", roundAndScore(arcade));
            }
        }

        [Fact]
        public void ancientKubeRewindsTheBallOncePerRoundInsteadOfLosingThePoint()
        {
            using (GameDriver driver = new GameDriver(paid: true))
            {
                // Levels through 11 and a paid game make the ancient kube, eleven presses to the
                // right, selectable.
                driver.writeSave(through(11));
                driver.toTitleMenu();
                ArcadeMode arcade = toArcadeMatch(driver, 0, 11);
                Assert.Equal(Kube.KubeType.ancient, arcade.match.kube[0].kubeType);
                for (int round = 1; round <= 2; round++)
                {
                    driver.until(() => arcade.state == ArcadeMode.State.showGame);
                    Ball ball = arcade.match.ball[0];
                    ball.speed = 0;
                    driver.frames(75);
                    // Past the player's side this would be a CPU point. Instead the ball must
                    // start reversing within two frames and come back to the centre, with the
                    // score and the state untouched.
                    ball.position = new Vector2(-200, ScreenDimensions.center.Y);
                    driver.frames(2);
                    Assert.Equal(Ball.State.reversing, ball.state);
                    driver.until(() => ball.state == Ball.State.normal, 3);
                    Assert.Equal(ScreenDimensions.center, ball.position);
                    Assert.Equal(ArcadeMode.State.showGame, arcade.state);
                    Assert.Equal(round + " 0-" + (round - 1), roundAndScore(arcade));
                    // A real CPU point follows, which the next pass sees as round 2 at 0-1, and
                    // there the rewind works again.
                    point(driver, false);
                }
            }
        }

        [Fact]
        public void failedStorageDisablesSavingAndAWinGoesOnWithoutThePopUp()
        {
            // A temp file, not a folder, is given as the storage root, so the storage cannot be
            // opened and saving is disabled from the start.
            string rootIsAFile = Path.GetTempFileName();
            using (GameDriver driver = new GameDriver(storageFolder: rootIsAFile))
            {
                StringWriter guide = captureConsole();
                try
                {
                    driver.toTitleMenu();
                    // One warning comes at start-up; the win at level 2 must bring the second.
                    Assert.Single(savingDisabled(guide));
                    toArcadeMatch(driver, 2);
                    for (int i = 0; i < 3; i++)
                        point(driver, true);
                    // Without a save there is no pop-up, yet the game still moves on to the next
                    // level, gum.
                    driver.until(() => savingDisabled(guide).Count() == 2, 7);
                    Assert.Empty(popUpSeeds(driver));
                    driver.until(() => driver.on(GameStateManager.GameState.arcadeMode));
                    Assert.Equal(ArcadeMode.Level.gum, ArcadeMode.level);
                }
                finally
                {
                    restoreConsole();
                    File.Delete(rootIsAFile);
                }
            }
        }

        /// <summary>
        /// Lines of the captured console that warn that saving is disabled; their count tells how
        /// many times storage failed.
        /// </summary>
        static IEnumerable<string> savingDisabled(StringWriter guide)
        {
            return guide.ToString().Split('\n').Where(line => line.StartsWith("[Guide] Warning: Saving Disabled:"));
        }

        /// <summary>
        /// Wins the match now being played, 3-0, and checks the fireworks, the save on disk and the
        /// UNLOCKED pop-up of the level's kube.
        /// </summary>
        static void winAndUnlock(GameDriver driver, int level)
        {
            ArcadeMode arcade = driver.game.arcadeMode;
            for (int i = 0; i < 3; i++)
                point(driver, true);
            Assert.Equal(ArcadeMode.State.fireworks, arcade.state);
            // Waits for a pop-up to be queued, then checks that it is this level's alone and that
            // the save holds levels 0 to level.
            driver.until(() => popUpSeeds(driver).Any(), 7);
            Assert.Equal(new[] { level }, popUpSeeds(driver));
            Assert.Equal(through(level), savedLevels(driver));
        }

        static int[] popUpSeeds(GameDriver driver)
        {
            // The textureSeed of each queued pop-up, which the tests compare with level numbers.
            IList popUps = (IList)GameDriver.field(driver.game.unlockedOverlay, "list");
            return popUps.Cast<object>().Select(popUp => (int)GameDriver.field(popUp, "textureSeed")).ToArray();
        }

        /// <summary>
        /// Levels 0 to the given one unlocked, the rest locked.
        /// </summary>
        static bool[] through(int level)
        {
            // Thirteen levels, 0 to 12: through(2) gives three true and then ten false.
            return Enumerable.Range(0, 13).Select(i => i <= level).ToArray();
        }

        static bool[] savedLevels(GameDriver driver)
        {
            // Reads the save from the file, not from the game, so the checks see what was written.
            using (Stream stream = File.OpenRead(driver.savePath))
                return ((SaveData)new XmlSerializer(typeof(SaveData)).Deserialize(stream)).levelUnlocked;
        }

        /// <summary>
        /// The console writer set aside by captureConsole; only one is kept, so captures must not
        /// nest.
        /// </summary>
        static TextWriter console;

        static StringWriter captureConsole()
        {
            console = Console.Out;
            StringWriter writer = new StringWriter();
            Console.SetOut(writer);
            return writer;
        }

        static void restoreConsole()
        {
            Console.SetOut(console);
        }

        /// <summary>
        /// The round shown and the score, player first: "2 1-0".
        /// </summary>
        static string roundAndScore(ArcadeMode arcade)
        {
            // Private fields reached by name through scoreManager and roundManager; index 0 of the
            // score is the player.
            int[] score = (int[])GameDriver.field(arcade, "scoreManager", "score");
            return GameDriver.field(arcade, "roundManager", "round") + " " + score[0] + "-" + score[1];
        }

        static List<ArcadeMode.State> statesUntil(GameDriver driver, ArcadeMode.State last)
        {
            List<ArcadeMode.State> seen = new List<ArcadeMode.State>();
            driver.until(() =>
            {
                // Adds the state only when it differs from the last one recorded, so a state that
                // lasts over many checks is listed once.
                if (seen.Count == 0 || seen[seen.Count - 1] != driver.game.arcadeMode.state)
                    seen.Add(driver.game.arcadeMode.state);
                return driver.game.arcadeMode.state == last;
            });
            return seen;
        }

        /// <summary>
        /// From the title menu: PLAY, SINGLEPLAYER, NORMAL, the kube and the level, to the match
        /// loaded.
        /// </summary>
        static ArcadeMode toArcadeMatch(GameDriver driver, int level, int kube = 0)
        {
            MainMenu menu = driver.game.mainMenu;
            // The menu is driven only once the title's phase reads active.
            driver.until(() => GameDriver.field(menu.showTitle, "phase").ToString() == "active");
            driver.press(Buttons.A);
            driver.press(Buttons.A);
            driver.press(Buttons.A);
            for (int i = 0; i < kube; i++)
                driver.press(Buttons.DPadRight);
            driver.press(Buttons.A);
            Assert.Equal(MainMenu.State.selectDifficulty, menu.state);
            // Each press down moves one level down the list from level 0.
            for (int i = 0; i < level; i++)
                driver.press(Buttons.DPadDown);
            driver.press(Buttons.A);
            driver.until(() => driver.on(GameStateManager.GameState.arcadeMode));
            return driver.game.arcadeMode;
        }

        /// <summary>
        /// In play, puts the ball past the paddle of the side that loses the point and waits for
        /// the point to be settled.
        /// </summary>
        static void point(GameDriver driver, bool forPlayer)
        {
            ArcadeMode arcade = driver.game.arcadeMode;
            driver.until(() => arcade.state == ArcadeMode.State.showGame);
            // 200 px past the right edge is the player's point, and 200 px past the left edge is
            // the CPU's.
            arcade.match.ball[0].position = new Vector2(forPlayer ? ScreenDimensions.width + 200 : -200, ScreenDimensions.center.Y);
            // resolveRound is waited through as well, so the wait ends on the state after the
            // point, such as showRound, fireworks or retry.
            driver.until(() => arcade.state != ArcadeMode.State.showGame && arcade.state != ArcadeMode.State.resolveRound);
        }

        /// <summary>
        /// Runs the game's own Update at 60 frames a second of game time, without waiting for the
        /// clock or drawing, until the condition holds or the seconds are over; returns the game
        /// time run.
        /// </summary>
        static double runGameTime(GameDriver driver, double seconds, Func<bool> condition)
        {
            // Game.Update is protected, so it is called by reflection. This skips the game's
            // timing loop, which would wait for real time and draw.
            MethodInfo update = typeof(Game).GetMethod("Update", BindingFlags.NonPublic | BindingFlags.Instance);
            // 1/60 s in whole ticks: 10,000,000 / 60 = 166,666.
            TimeSpan step = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);
            TimeSpan time = TimeSpan.Zero;
            // The condition is checked before each step, so if it already holds the result is 0;
            // otherwise the loop stops at the first step that reaches the limit.
            while (time.TotalSeconds < seconds && !condition())
            {
                time += step;
                update.Invoke(driver.game, new object[] { new GameTime(time, step) });
            }
            return time.TotalSeconds;
        }

        static void pushEvent(uint type, int which, byte windowEvent = 0)
        {
            // SDL_Event is 56 bytes. The type goes at byte 0, the device or window ID at byte 8
            // and the window event code at byte 12, and the rest stays zero.
            byte[] sdlEvent = new byte[56];
            BitConverter.GetBytes(type).CopyTo(sdlEvent, 0);
            BitConverter.GetBytes(which).CopyTo(sdlEvent, 8);
            sdlEvent[12] = windowEvent;
            // SDL_PushEvent returns 1 when the event is queued and 0 when a filter drops it.
            Assert.Equal(1, SDL_PushEvent(sdlEvent));
        }

        /// <summary>
        /// The window gains or loses the focus, as the desktop tells SDL.
        /// </summary>
        static void windowFocus(GameDriver driver, bool focused)
        {
            // The window is named by SDL's ID for the game's window handle; the code is 12 when
            // focused and 13 when not.
            pushEvent(sdlWindowEvent, (int)SDL_GetWindowID(driver.game.Window.Handle), (byte)(focused ? 12 : 13));
        }
    }
}
