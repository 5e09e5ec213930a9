// Stand-in for the game's leaderboard server, written from this project's calls (NetManager,
// LeaderboardScreen, LeaderboadData.ToPost). It keeps entries in memory only and does not check
// the posted hash.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace LeaderboardServer
{
    /// <summary>
    /// HTTP listener on 127.0.0.1 that keeps one entry per userid (the latest post wins) and
    /// answers every post with all entries as a JSON array, highest scoretime first.
    /// </summary>
    public class Server
    {
        private readonly Dictionary<string, JsonObject> Entries = new Dictionary<string, JsonObject>();
        private HttpListener Listener;

        public void Start(int port)
        {
            Listener = new HttpListener();
            Listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            Listener.Start();
            _ = Task.Run(Serve);
        }

        public void Stop()
        {
            Listener.Close();
        }

        /// <summary>
        /// Stores one posted entry and returns the whole table as JSON; throws on a body that is
        /// not a JSON object with a userid and an integer scoretime.
        /// </summary>
        public string Post(string json)
        {
            JsonObject entry = JsonNode.Parse(json).AsObject();
            entry.Remove("hash");
            _ = (int)entry["scoretime"];

            lock (Entries)
            {
                Entries[(string)entry["userid"]] = entry;
                return JsonSerializer.Serialize(Entries.Values.OrderByDescending(e => (int)e["scoretime"]));
            }
        }

        private async Task Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await Listener.GetContextAsync();
                }
                catch (Exception)
                {
                    // Stop closed the listener.
                    return;
                }

                byte[] reply;
                try
                {
                    using StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8);
                    reply = Encoding.UTF8.GetBytes(Post(reader.ReadToEnd()));
                    context.Response.ContentType = "application/json";
                }
                catch (Exception e)
                {
                    context.Response.StatusCode = 400;
                    reply = Encoding.UTF8.GetBytes(e.Message);
                }

                context.Response.OutputStream.Write(reply);
                context.Response.Close();
            }
        }
    }

    public static class Program
    {
        /// <summary>
        /// Port from the first argument, else LEADERBOARD_PORT, else 8642; runs until killed.
        /// </summary>
        public static void Main(string[] args)
        {
            int port = int.Parse(args.FirstOrDefault() ?? Environment.GetEnvironmentVariable("LEADERBOARD_PORT") ?? "8642");
            new Server().Start(port);
            Console.WriteLine($"Leaderboard stand-in listening on http://127.0.0.1:{port}/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
