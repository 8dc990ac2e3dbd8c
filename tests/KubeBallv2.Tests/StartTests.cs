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
    }
}
