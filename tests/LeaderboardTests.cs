using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using GameEngine.Utils;
using MainComponents;
using Xunit;

namespace Tests
{
    /// <summary>
    /// NetManager against the in-process leaderboard stand-in, reached through LEADERBOARD_URL.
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
    }
}
