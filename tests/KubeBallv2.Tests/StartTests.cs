using System.IO;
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
                driver.toTitleMenu();
                Assert.Equal(MainMenu.State.showTitle, driver.game.mainMenu.state);
                Assert.True(File.Exists(Path.Combine(driver.storage, "LevelInfoKubeBall.xml", "LevelInfoKubeBall.xml")));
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
            XmlSaveReader.initialize();
            using (GameDriver driver = new GameDriver(storageFolder: storage))
            {
                Assert.False(XmlSaveReader.saveData.levelUnlocked[5]);
                driver.toTitleMenu();
                Assert.True(XmlSaveReader.saveData.levelUnlocked[5]);
            }
        }
    }
}
