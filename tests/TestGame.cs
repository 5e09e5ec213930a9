using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Tests
{
    /// <summary>
    /// The game as the program starts it: the launcher runs Activity1, which runs Game1, on a thread
    /// of its own. Tests hand it work that runs between its frames, on its thread (MonoGame draws
    /// from one thread only). Needs a display (Xvfb) and the built content.
    /// </summary>
    public static class TestGame
    {
        private static readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();
        private static Thread GameThread;
        private static Exception GameError;
        private static Game Instance;
        public static int Frame;

        [ModuleInitializer]
        internal static void KeepUserFilesApart()
        {
            // The user save file goes under the application data folder: a fresh one per test run.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateTempSubdirectory("lostbits").FullName);
        }

        private class Runner : GameComponent
        {
            public Runner(Game game) : base(game) { }

            public override void Update(GameTime gameTime)
            {
                Frame++;
                while (Work.TryTake(out Action action))
                    action();
            }
        }

        private static void Start()
        {
            if (GameThread != null)
                return;
            GameThread = new Thread(() =>
            {
                // MonoGame takes the first thread that touched it for the one that draws; on a
                // program's main thread that is the game's, here it is made so.
                typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Threading")
                    .GetField("_mainThreadId", BindingFlags.Static | BindingFlags.NonPublic)
                    .SetValue(null, Environment.CurrentManagedThreadId);
                try { Android.Launcher.Program.Main(); }
                catch (Exception e) { GameError = e; }
            });
            GameThread.Start();
            // The game is taken once its screen manager has loaded its content, so its first frames
            // have started.
            PropertyInfo instance = typeof(Game).GetProperty("Instance", BindingFlags.Static | BindingFlags.NonPublic);
            while (Instance == null && GameThread.IsAlive)
            {
                Thread.Sleep(50);
                var game = instance.GetValue(null) as Game;
                if (game?.Components.OfType<ScreenManager>().FirstOrDefault()?.SpriteBatch != null)
                    Instance = game;
            }
            if (Instance == null)
                throw new InvalidOperationException("the game did not start", GameError);
            Instance.Components.Add(new Runner(Instance));
        }

        /// <summary>
        /// Runs the action on the game's thread between two frames and waits for it.
        /// </summary>
        public static void Run(Action<ScreenManager> action)
        {
            Start();
            Exception error = null;
            var done = new ManualResetEventSlim();
            Work.Add(() =>
            {
                try { action(Instance.Components.OfType<ScreenManager>().Single()); }
                catch (Exception e) { error = e; }
                done.Set();
            });
            while (!done.Wait(100))
                if (!GameThread.IsAlive)
                    throw new InvalidOperationException("the game stopped", GameError);
            if (error != null)
                ExceptionDispatchInfo.Throw(error);
        }

        /// <summary>
        /// Lets the game run the given number of frames.
        /// </summary>
        public static void Frames(int count)
        {
            int end = -1;
            Run(m => end = Frame + count);
            while (Frame < end && GameThread.IsAlive)
                Thread.Sleep(5);
        }

        /// <summary>
        /// The input state of one frame in which the given keys went down.
        /// </summary>
        public static InputState Press(params Keys[] keys)
        {
            var input = new InputState();
            typeof(InputState).GetProperty(nameof(InputState.CurrentKeyboardStates)).SetValue(input, new KeyboardState(keys));
            return input;
        }
    }
}
