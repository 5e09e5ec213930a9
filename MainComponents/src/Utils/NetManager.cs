// Replacement for the missing GameEngine.Utils.NetManager, written from this project's calls
// (LeaderboardScreen.GetLeaderboard).
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace GameEngine.Utils
{
    /// <summary>
    /// Posts JSON to the leaderboard server named by the LEADERBOARD_URL environment variable and
    /// returns the reply body. Throws when the variable is unset, the server cannot be reached or
    /// it answers with an error status.
    /// </summary>
    public class NetManager
    {
        private static readonly HttpClient Client = new HttpClient();

        public async Task<string> PostMessage(string message)
        {
            string url = Environment.GetEnvironmentVariable("LEADERBOARD_URL");
            if (url == null)
                throw new InvalidOperationException("LEADERBOARD_URL is not set");

            using HttpResponseMessage response = await Client.PostAsync(url, new StringContent(message, Encoding.UTF8, "application/json"));
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync();
        }
    }
}
