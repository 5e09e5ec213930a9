using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Screens;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void LauncherStartsTheGameOnTheMainMenu()
        {
            TestGame.Frames(1);
            Assert.IsType<MainMenuScreen>(Assert.Single(TestGame.FirstScreens));
        }

        /// <summary>
        /// The start program in a process of its own, closed as a player closes it: Esc on the main
        /// menu (xdotool types it into the game's window).
        /// </summary>
        [Fact]
        public void EscOnTheMainMenuExitsTheGameCleanly()
        {
            var start = new ProcessStartInfo("dotnet", "LostBitsAndroid.dll") { WorkingDirectory = AppContext.BaseDirectory };
            // A user file of its own, apart from the one the tests' game writes.
            start.Environment["XDG_CONFIG_HOME"] = Directory.CreateTempSubdirectory("lostbits").FullName;
            using Process game = Process.Start(start);
            for (int i = 0; i < 60 && !game.WaitForExit(1000); i++)
                Process.Start("xdotool", $"search --pid {game.Id} windowfocus key Escape").WaitForExit();
            Assert.True(game.HasExited);
            Assert.Equal(0, game.ExitCode);
        }
    }
}
