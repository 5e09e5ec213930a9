using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using GameEngine.Utils;
using GameStateManagement;
using MainComponents;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Screens;
using Xunit;

namespace Tests
{
    /// <summary>
    /// NetManager against the in-process leaderboard stand-in, reached through LEADERBOARD_URL, and
    /// the leaderboard screens of the running game (TestGame).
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

        private static string Entry(string userid, string name, int scoretime)
        {
            return new LeaderboadData { userid = userid, name = name, scoretime = scoretime, maxlevel = 3, platform = "test" }.ToPost("<hash>");
        }

        [Fact]
        public async Task PostsFromTwoUsersComeBackBestFirst()
        {
            int port = FreePort();
            LeaderboardServer.Server server = new LeaderboardServer.Server();
            server.Start(port);
            Environment.SetEnvironmentVariable("LEADERBOARD_URL", $"http://127.0.0.1:{port}/");
            try
            {
                NetManager net = new NetManager();
                await net.PostMessage(Entry("id-a", "Ann", 100));
                await net.PostMessage(Entry("id-b", "Bob", 900));
                // The latest post of a user replaces the earlier one.
                string reply = await net.PostMessage(Entry("id-a", "Ann", 950));

                // Parsed exactly as LeaderboardScreen.ParseLeaderBoard does it.
                var list = System.Text.Json.JsonSerializer.Deserialize<List<MainComponents.LeaderboadData>>(reply);
                Assert.Equal(new[] { "id-a", "id-b" }, list.Select(e => e.userid));
                Assert.Equal(new[] { 950, 900 }, list.Select(e => e.scoretime));
                Assert.Equal("Bob", list[1].name);
                Assert.Equal(3, list[1].maxlevel);
            }
            finally
            {
                server.Stop();
                Environment.SetEnvironmentVariable("LEADERBOARD_URL", null);
            }
        }

        [Fact]
        public async Task PostWithoutServerThrows()
        {
            Environment.SetEnvironmentVariable("LEADERBOARD_URL", $"http://127.0.0.1:{FreePort()}/");
            await Assert.ThrowsAsync<System.Net.Http.HttpRequestException>(() => new NetManager().PostMessage(Entry("id-a", "Ann", 1)));

            Environment.SetEnvironmentVariable("LEADERBOARD_URL", null);
            await Assert.ThrowsAsync<InvalidOperationException>(() => new NetManager().PostMessage(Entry("id-a", "Ann", 1)));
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
                InputState esc = new InputState();
                typeof(InputState).GetProperty(nameof(InputState.PreviousKeyboardStates)).SetValue(esc, new KeyboardState(Keys.Escape));
                TestGame.Run(m => board.HandleInput(new GameTime(), esc));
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
