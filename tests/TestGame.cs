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
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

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
        private static Action Watch;

        /// <summary>
        /// The screens the game started with.
        /// </summary>
        public static GameScreen[] FirstScreens;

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
                while (Work.TryTake(out Action action))
                    action();
                Watch?.Invoke();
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
                ScreenManager manager = game?.Components.OfType<ScreenManager>().FirstOrDefault();
                if (manager?.SpriteBatch != null)
                {
                    FirstScreens = manager.GetScreens();
                    Instance = game;
                }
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
            Until(m => --count <= 0);
        }

        /// <summary>
        /// A fresh main menu, as the program starts with, in place of whatever screens are open.
        /// </summary>
        public static void MainMenu()
        {
            Run(m =>
            {
                foreach (GameScreen screen in m.GetScreens())
                    m.RemoveScreen(screen);
                m.AddScreen(new Screens.MainMenuScreen(), PlayerIndex.One);
            });
            Until(m => m.GetTopScreen() is Screens.MainMenuScreen menu && menu.ScreenState == ScreenState.Active);
        }

        /// <summary>
        /// Lets frames pass until the condition, checked on the game's thread after each frame's
        /// update, holds (at most a minute of them).
        /// </summary>
        public static void Until(Func<ScreenManager, bool> condition)
        {
            int left = 3600;
            bool met = false;
            Exception error = null;
            var done = new ManualResetEventSlim();
            Run(m => Watch = () =>
            {
                try { met = condition(m); }
                catch (Exception e) { error = e; }
                if (met || error != null || --left == 0)
                {
                    Watch = null;
                    done.Set();
                }
            });
            while (!done.Wait(100))
                if (!GameThread.IsAlive)
                    throw new InvalidOperationException("the game stopped", GameError);
            if (error != null)
                ExceptionDispatchInfo.Throw(error);
            Assert.True(met, "the game did not get there");
        }

        /// <summary>
        /// The player points at the named control of the screen and clicks it.
        /// </summary>
        public static void Click(GameScreen screen, string name)
        {
            Run(m =>
            {
                MyGUI.Control control = Find(screen, name);
                Raise(control, "onMouseEnter");
                typeof(MyGUI.Control).GetMethod("Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, null);
            });
        }

        /// <summary>
        /// The named control of the screen's GUI.
        /// </summary>
        public static MyGUI.Control Find(GameScreen screen, string name)
        {
            return Find((MyGUI.Form)typeof(GameScreen).GetField("GUIManager", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(screen), name);
        }

        private static MyGUI.Control Find(MyGUI.Form form, string name)
        {
            foreach (MyGUI.Control control in form.Controls)
            {
                MyGUI.Control found = control.Name == name ? control : control is MyGUI.Form inner ? Find(inner, name) : null;
                if (found != null)
                    return found;
            }
            return null;
        }

        private static void Raise(MyGUI.Control control, string name)
        {
            var handler = (MyGUI.EHandler)typeof(MyGUI.Control).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(control);
            handler?.Invoke(control);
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

        /// <summary>
        /// The input state of one frame in which the given keys came up.
        /// </summary>
        public static InputState Release(params Keys[] keys)
        {
            var input = new InputState();
            typeof(InputState).GetProperty(nameof(InputState.PreviousKeyboardStates)).SetValue(input, new KeyboardState(keys));
            return input;
        }
    }
}
