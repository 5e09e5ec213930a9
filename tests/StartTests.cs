using System.Linq;
using Screens;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void LauncherStartsTheMainMenuAndTheGameExitsCleanly()
        {
            TestGame.Frames(10);
            TestGame.Run(manager => Assert.IsType<MainMenuScreen>(manager.GetScreens().Last()));
            Assert.Null(TestGame.Exit());
        }
    }
}
