/*
 * Plays the last arcade level to its end in a paid game whose save opens all thirteen levels, then
 * checks that game over hands back to the main menu on Start.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace KubeBallv2.Tests
{
    public class GameOverTests
    {
        [Fact]
        public void beatingTheLastLevelShowsGameOverAndStartGoesBackToTheMenu()
        {
            using (GameDriver driver = new GameDriver(paid: true))
            {
                bool[] everyLevel = new bool[13];
                Array.Fill(everyLevel, true);
                driver.writeSave(everyLevel);
                driver.toTitleMenu();
                // Four presses of A from the title menu reach level select, which the assertion
                // below checks.
                driver.press(Buttons.A);
                driver.press(Buttons.A);
                driver.press(Buttons.A);
                driver.press(Buttons.A);
                Assert.Equal(MainMenu.State.selectDifficulty, driver.game.mainMenu.state);
                // Ten steps down from the first level land on the machine level.
                for (int i = 0; i < 10; i++)
                    driver.press(Buttons.DPadDown);
                driver.press(Buttons.A);
                driver.until(() => driver.on(GameStateManager.GameState.arcadeMode));
                Assert.Equal(ArcadeMode.Level.machine, ArcadeMode.level);
                ArcadeMode arcade = driver.game.arcadeMode;
                for (int point = 0; point < 3; point++)
                {
                    // Each point is ended by moving ball 0 to one fixed spot once play shows;
                    // waiting first for showGame keeps one move from counting for two points.
                    driver.until(() => arcade.state == ArcadeMode.State.showGame);
                    arcade.match.ball[0].position = new Vector2(1680, 360);
                    driver.until(() => arcade.state != ArcadeMode.State.showGame);
                }
                driver.until(() => driver.on(GameStateManager.GameState.gameOver), 30);
                driver.press(Buttons.Start);
                driver.until(() => driver.on(GameStateManager.GameState.mainMenu));
            }
        }
    }
}
