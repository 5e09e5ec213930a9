// Example host for the game's tools, doing the part of the callers that are outside the repo:
//   editor                    the level editor window's part: keys call LevelEditorLoaderScreen
//   bots LEVEL GENERATION     the bot trainer's part: BotBattleScreen in the working folder
//   icons                     the icon tool's part: RenderLevelIconsScreen
using System;
using GameStateManagement;
using MainComponents;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Screens;

namespace DevTools
{
    public class ToolGame : Game
    {
        public readonly ScreenManager ScreenManager;
        private readonly LevelEditorLoaderScreen Editor;
        private KeyboardState LastKeys;
        private int EditorLevel = 1;
        private string LoadError = "";

        public ToolGame(GameScreen screen)
        {
            // The same setup as the start (Game1), with the tool's screen first.
            new GraphicsDeviceManager(this).PreparingDeviceSettings += (sender, e) =>
                e.GraphicsDeviceInformation.PresentationParameters.RenderTargetUsage = RenderTargetUsage.PreserveContents;
            Content.RootDirectory = "Content";
            IsMouseVisible = true;
            TargetElapsedTime = TimeSpan.FromSeconds(1f / Settings.Fps);
            Services.AddService(typeof(IScreenFactory), new ScreenFactory());
            ScreenManager = new ScreenManager(this);
            Components.Add(ScreenManager);
            ScreenManager.AddScreen(screen, PlayerIndex.One);
            Editor = screen as LevelEditorLoaderScreen;
        }

        /// <summary>
        /// The editor window's part: 0-9 choose the object to place, Tab toggles select mode, N
        /// makes a new 8x16 level, S saves and L loads the level, PageUp/PageDown change its number.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            KeyboardState keys = Keyboard.GetState();
            if (Editor != null)
            {
                for (Keys k = Keys.D0; k <= Keys.D9; k++)
                    if (Pressed(keys, k))
                        Active = EditorObjects[k - Keys.D0];
                if (Pressed(keys, Keys.Tab)) SelectMode = !SelectMode;
                if (Pressed(keys, Keys.N)) Editor.NewGameFiledLevel(8, 16);
                if (Pressed(keys, Keys.S)) Editor.SaveGameFiledLevel(EditorLevel);
                if (Pressed(keys, Keys.L)) Load();
                if (Pressed(keys, Keys.PageUp)) Editor.SetGameLevel(++EditorLevel);
                if (Pressed(keys, Keys.PageDown) && EditorLevel > 1) Editor.SetGameLevel(--EditorLevel);
                // Each new or loaded level comes with fresh editor input: the window's choices are
                // handed on every frame, so they hold for whichever level is shown.
                Editor.SetActiveObject(Active);
                Editor.SetSelectObject(SelectMode);
                Window.Title = string.Format("editor: level {0}, {1}{2}{3}", EditorLevel, Active, SelectMode ? ", select" : "", LoadError);
            }
            LastKeys = keys;
            base.Update(gameTime);
        }

        /// <summary>
        /// A level number with no file: the editor goes on with the level it had, and the title
        /// tells why.
        /// </summary>
        private void Load()
        {
            try
            {
                Editor.LoadGameFiledLevel(EditorLevel);
                LoadError = "";
            }
            catch (FieldAccessException e)
            {
                // The loader sent the level it had off (ExitScreen) before the new one failed; it
                // comes back.
                Editor.GameScreen.SetScreenStateActive();
                Editor.GameScreen.StartWorldApperance();
                LoadError = " - " + e.Message;
            }
        }

        private static readonly ActiveObject[] EditorObjects =
        {
            ActiveObject.RemoveObject, ActiveObject.Wall, ActiveObject.Checkpoint, ActiveObject.SpawnLocation,
            ActiveObject.TowerOrdinary, ActiveObject.Killer, ActiveObject.Water, ActiveObject.Hole,
            ActiveObject.RespawnLocation, ActiveObject.Mover
        };
        private ActiveObject Active = ActiveObject.Wall;
        private bool SelectMode;

        private bool Pressed(KeyboardState keys, Keys key)
        {
            return keys.IsKeyDown(key) && LastKeys.IsKeyUp(key);
        }

        public static GameScreen CreateScreen(string[] args)
        {
            switch (args.Length > 0 ? args[0] : "")
            {
                case "editor":
                    return new LevelEditorLoaderScreen();
                case "bots":
                    return new BotBattleScreen(int.Parse(args[1]), int.Parse(args[2]));
                case "icons":
                    return new RenderLevelIconsScreen();
                default:
                    return null;
            }
        }

        public static int Main(string[] args)
        {
            GameScreen screen = CreateScreen(args);
            if (screen == null)
            {
                Console.Error.WriteLine("usage: DevTools editor | bots LEVEL GENERATION | icons");
                return 1;
            }
            using (var game = new ToolGame(screen))
                game.Run();
            return 0;
        }
    }
}
