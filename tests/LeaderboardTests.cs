using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using GameStateManagement;
using MainComponents;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Screens;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The leaderboard screens of the running game (TestGame) against the in-process leaderboard
    /// stand-in, reached through LEADERBOARD_URL.
    /// </summary>
    public class LeaderboardTests
    {
        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Opens the leaderboard over the main menu, as the menu's button does, waits for the name
        /// input it opens, writes the name into the input's name field and presses Enter on the "E"
        /// key, which has the focus.
        /// </summary>
        private static LeaderboardScreen Submit(string name)
        {
            LeaderboardScreen board = null;
            TestGame.Run(m => m.AddScreen(board = new LeaderboardScreen(m.GetScreens().OfType<MainMenuScreen>().Single(), true), null));
            LeaderboardInputScreen input = null;
            for (int i = 0; i < 100 && input?.ScreenState != ScreenState.Active; i++)
            {
                TestGame.Frames(5);
                TestGame.Run(m => input = m.GetScreens().OfType<LeaderboardInputScreen>().SingleOrDefault());
            }
            TestGame.Run(m =>
            {
                var form = (MyGUI.Form)typeof(MenuScreen).GetField("MainControls", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(input);
                form.Controls[0].Text = name;
                input.HandleInput(new GameTime(), TestGame.Press(Keys.Enter));
                input.HandleInput(new GameTime(), TestGame.Press());
            });
            return board;
        }

        [Fact]
        public void SubmittedNameIsMaskedSavedAndShownOnTheBoard()
        {
            int port = FreePort();
            LeaderboardServer.Server server = new LeaderboardServer.Server();
            server.Start(port);
            Environment.SetEnvironmentVariable("LEADERBOARD_URL", $"http://127.0.0.1:{port}/");
            try
            {
                // "Kurac" is listed with a capital; the on-screen keys type lower case only, and
                // a space.
                LeaderboardScreen board = Submit("bkurac x");
                Assert.Equal("b***** x", Settings.UserSettings.UserName);
                Assert.Equal("b***** x", SettingsUser.Load().UserName);

                // The board is drawn with the name's space as '_', in one column.
                TestGame.Until(m => board.ShowLeaderboard);
                var rows = (List<string>)typeof(LeaderboardScreen).GetField("LeaderboardRows", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(board);
                Assert.Contains(rows, r => r.StartsWith("1. b*****_x "));
                TestGame.Frames(5);

                // Esc, released, closes the board.
                TestGame.Run(m => board.HandleInput(new GameTime(), TestGame.Release(Keys.Escape)));
                TestGame.Until(m => !m.GetScreens().Contains(board));
            }
            finally
            {
                server.Stop();
                Environment.SetEnvironmentVariable("LEADERBOARD_URL", null);
            }
        }

        [Fact]
        public void DebugModeNamesSwitchDebugModeAndCloseWithoutSavingTheName()
        {
            string name = Settings.UserSettings.UserName;

            LeaderboardScreen board = Submit("debugmodeon");
            Assert.True(Settings.DebugModeIsOn);
            Assert.False(board.RequestLeaderbaord);
            TestGame.Until(m => !m.GetScreens().Contains(board));

            board = Submit("debugmodeoff");
            Assert.False(Settings.DebugModeIsOn);
            TestGame.Until(m => !m.GetScreens().Contains(board));
            Assert.Equal(name, Settings.UserSettings.UserName);
        }
    }
}
