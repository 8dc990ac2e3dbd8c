/*
 * Plays two-pad versus matches through the menus and checks scoring, the tally and two power-ball
 * specials. toVersusMatch brings both players into a normal-difficulty match with the kinetic
 * kube. losePoint sends the ball out past one side and waits for the next round, and
 * catchPowerBall forces a chosen power ball onto a paddle. The tests then set the ball, the
 * paddles and the second pad's stick directly and read the match's state.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using KubeBallv2.Specials;
using Xunit;

namespace KubeBallv2.Tests
{
    public class VersusTests
    {
        /// <summary>
        /// PLAY, VERSUS, NORMAL, player one's kinetic kube, then player two presses Start on the
        /// second pad and takes the kinetic kube too.
        /// </summary>
        static void toVersusMatch(GameDriver driver)
        {
            driver.toTitleMenu();
            driver.press(Buttons.A);
            driver.press(Buttons.DPadDown);
            driver.press(Buttons.A);
            Assert.Equal(MainMenu.State.multiDifficulty, driver.game.mainMenu.state);
            driver.press(Buttons.A);
            Assert.Equal(MainMenu.State.multiCharSelectOne, driver.game.mainMenu.state);
            driver.press(Buttons.A);
            Assert.Equal(MainMenu.State.multiCharSelectTwo, driver.game.mainMenu.state);
            // Start on the second pad, index 1, joins player two; the assert below checks that
            // this pad maps to PlayerIndex.Two.
            driver.press(Buttons.Start, 1);
            driver.press(Buttons.A, 1);
            driver.until(() => driver.on(GameStateManager.GameState.multiplayerMode));
            Assert.Equal(PlayerIndex.Two, driver.game.input.controller[1].index);
            driver.until(() => driver.game.multiplayerMode.state == MultiplayerMode.State.showGame);
        }

        /// <summary>
        /// Sends the ball out past the given side's paddle and waits for the next round or the
        /// end of the match.
        /// </summary>
        static void losePoint(GameDriver driver, int side)
        {
            MultiplayerMode mode = driver.game.multiplayerMode;
            driver.until(() => mode.state == MultiplayerMode.State.showGame);
            // Side 0 puts the ball at x -400, beyond the left edge, and side 1 puts it at 1680,
            // beyond the right.
            mode.match.ball[0].position = new Vector2(side == 0 ? -400 : 1680, 360);
            // Waits for the round to leave showGame first, so the next wait does not return at
            // once on the showGame it started in.
            driver.until(() => mode.state != MultiplayerMode.State.showGame);
            driver.until(() => mode.state == MultiplayerMode.State.showGame || mode.state == MultiplayerMode.State.tally);
        }

        /// <summary>
        /// Puts the power ball of the given type into play and onto the given side's paddle.
        /// </summary>
        static void catchPowerBall(GameDriver driver, Match match, PowerBall.BallType type, int side)
        {
            // The ball runs up and down the middle, so no point ends the match meanwhile.
            match.ball[0].position = new Vector2(640, 360);
            match.ball[0].direction = new Vector2(0, 1);
            // FindLastIndex picks the last power ball of that type in the list and makes it
            // current.
            match.powerBallManager.currentBall = match.powerBallManager.powerBall.FindLastIndex(ball => ball.ballType == type);
            driver.until(() => match.powerBallManager.powerBall[match.powerBallManager.currentBall].state == PowerBall.State.alive);
            // Placed on the paddle, it must have been caught two frames later, and so be finished.
            match.powerBallManager.powerBall[match.powerBallManager.currentBall].position = match.paddle[side].position;
            driver.frames(2);
            Assert.Equal(PowerBall.State.finished, match.powerBallManager.powerBall[match.powerBallManager.currentBall].state);
        }

        [Fact]
        public void versusPlaysToThreeAndTalliesWinnersForARematch()
        {
            using (GameDriver driver = new GameDriver(padCount: 2))
            {
                toVersusMatch(driver);
                MultiplayerMode mode = driver.game.multiplayerMode;
                // Start on the second pad does not pause; the first pad's Start does.
                driver.press(Buttons.Start, 1);
                Assert.Equal(MultiplayerMode.State.showGame, mode.state);
                driver.press(Buttons.Start);
                Assert.Equal(MultiplayerMode.State.paused, mode.state);
                // A resumes play, which losePoint's wait for showGame needs.
                driver.press(Buttons.A);
                // Right loses, then left, then right, so left leads 2 to 1 and play goes on; a
                // third right loss gives left three and ends in the tally.
                losePoint(driver, 1);
                losePoint(driver, 0);
                losePoint(driver, 1);
                Assert.Equal(MultiplayerMode.State.showGame, mode.state);
                losePoint(driver, 1);
                driver.until(() => mode.state == MultiplayerMode.State.tally);
                // The five seconds of fireworks launch a wave every 0.15 s to the end.
                Assert.Contains(mode.match.firework.wave, wave => wave.isAlive && wave.particles.Any(particle => particle.alpha > 230));
                // The left player's win is counted once.
                Assert.Equal(1, GameDriver.field(mode.tallyManager, "leftWins"));
                driver.press(Buttons.A);
                driver.until(() => mode.state == MultiplayerMode.State.showGame);
                // A rematch keeps the tally.
                Assert.Equal(1, GameDriver.field(mode.tallyManager, "leftWins"));
            }
        }

        [Fact]
        public void lightningReversesTheOpponentsStickUntilItIsOver()
        {
            using (GameDriver driver = new GameDriver(padCount: 2))
            {
                toVersusMatch(driver);
                Match match = driver.game.multiplayerMode.match;
                catchPowerBall(driver, match, PowerBall.BallType.lightning, 0);
                Paddle paddle = match.paddle[1];
                float before = paddle.position.Y;
                // The second pad is pushed up for ten frames.
                driver.stick(1, 0, 1);
                driver.frames(10);
                driver.stick(1, 0, 0);
                Assert.True(paddle.position.Y > before, "pushing up moves the reversed paddle down");
                // Waits up to ten seconds for the special to end.
                driver.until(() => match.lightningSpecial.state == LightningSpecial.State.waiting, 10);
                before = paddle.position.Y;
                driver.stick(1, 0, 1);
                driver.frames(10);
                driver.stick(1, 0, 0);
                Assert.True(paddle.position.Y < before, "after the special, up moves up");
                // Power balls are active again after the special.
                driver.until(() => match.powerBallManager.state == PowerBallManager.State.active);
            }
        }

        [Fact]
        public void magicSendsAnIllusionThatNeverScores()
        {
            using (GameDriver driver = new GameDriver(padCount: 2))
            {
                toVersusMatch(driver);
                MultiplayerMode mode = driver.game.multiplayerMode;
                Match match = mode.match;
                catchPowerBall(driver, match, PowerBall.BallType.magic, 0);
                // Catching magic arms it rather than acting at once.
                Assert.Equal(MagicSpecial.State.armed, match.magicSpecial.state);
                Ball ball = match.ball[0];
                // Just right of paddle 0 and moving left into it, so it is struck within two
                // frames.
                ball.position = match.paddle[0].position + new Vector2(40, -20);
                ball.direction = new Vector2(-1, 0);
                driver.frames(2);
                // The hit releases the illusion: the real ball goes right, the illusion another
                // way, and match.ball still holds only the real ball.
                Assert.Equal(MagicSpecial.State.illusion, match.magicSpecial.state);
                Assert.True(ball.direction.X > 0);
                Assert.NotEqual(ball.direction, match.magicSpecial.illusion.direction);
                Assert.Single(match.ball);
                // The real ball is sent up and down the middle, so only the illusion could reach a
                // side.
                ball.position = new Vector2(640, 360);
                ball.direction = new Vector2(0, 1);
                driver.until(() => match.magicSpecial.state == MagicSpecial.State.waiting, 10);
                // No point was scored while the illusion ran.
                Assert.Equal(MultiplayerMode.State.showGame, mode.state);
                driver.until(() => match.powerBallManager.state == PowerBallManager.State.active);
            }
        }
    }
}
