/*
 * Checks the start-up path and the save across starts. The first test follows the splash from logo
 * to movie to the title menu, checking the music and sounds loaded on the way. The second saves an
 * unlock, resets the static save data, and starts a new driver on the same storage folder to read
 * it back.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace KubeBallv2.Tests
{
    public class StartTests
    {
        [Fact]
        public void startReachesPressStartAndStartOpensTheTitleMenuAndTheSave()
        {
            using (GameDriver driver = new GameDriver())
            {
                Assert.Equal("showLogo", driver.splashState());
                Assert.Equal(Music.song, MediaPlayer.Queue.ActiveSong);
                Assert.True(MediaPlayer.IsRepeating);
                FieldInfo[] sounds = typeof(Music).GetFields().Where(field => field.FieldType == typeof(Music.Sound)).ToArray();
                // Exactly 17 of Music's static Sound fields hold a loaded sound effect.
                Assert.Equal(17, sounds.Count(field => ((Music.Sound)field.GetValue(null)).soundEffect != null));
                driver.until(() => driver.splashState() == "showMovie");
                object player = GameDriver.field(GameDriver.field(driver.game.splash, "movie"), "videoPlayer");
                Assert.Equal(MediaState.Playing, player.GetType().GetProperty("State").GetValue(player));
                driver.toTitleMenu();
                Assert.Equal(MainMenu.State.showTitle, driver.game.mainMenu.state);
                Assert.True(File.Exists(driver.savePath));
                // A driver made without paid starts in trial.
                Assert.True(TrialManager.isTrial);
            }
        }

        [Fact]
        public void anUnlockSavedByTheGameIsReadBackAtTheNextStart()
        {
            string storage;
            using (GameDriver driver = new GameDriver())
            {
                storage = driver.storage;
                driver.toTitleMenu();
                Assert.False(XmlSaveReader.saveData.levelUnlocked[5]);
                XmlSaveReader.xbox_save(driver.game, 5);
            }
            // Clears the static save data left by the first game, so the next start must load it
            // from storage.
            XmlSaveReader.initialize();
            using (GameDriver driver = new GameDriver(storageFolder: storage))
            {
                // Still locked until the title menu is reached, where the save is read.
                Assert.False(XmlSaveReader.saveData.levelUnlocked[5]);
                driver.toTitleMenu();
                Assert.True(XmlSaveReader.saveData.levelUnlocked[5]);
            }
        }
    }
}
