using System;
using System.IO;
using System.Reflection;
using GameStateManagement;
using Input;
using MainComponents;
using Managers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Screens;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The level editor as its outside window drives it: LevelEditorLoaderScreen's API, with mouse
    /// states fed to the editor's input on the game's thread.
    /// </summary>
    public class EditorTests
    {
        // Not a campaign level: saving writes Content/Level/099.xml in the working directory.
        private const int Level = 99;

        private static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(150));

        private static HandleMouseInputEditor Editor(LevelEditorLoaderScreen loader)
        {
            return (HandleMouseInputEditor)loader.GameScreen.GetInput();
        }

        /// <summary>
        /// A new editor screen fades in before it takes input.
        /// </summary>
        private static void Show(LevelEditorLoaderScreen loader)
        {
            loader.GameScreen.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(3)), false, false);
        }

        /// <summary>
        /// A left click with the pointer on the top of the cell, as InputState reads the mouse.
        /// </summary>
        private static void Click(LevelEditorLoaderScreen loader, Cell cell)
        {
            HandleMouseInputEditor editor = Editor(loader);
            BoundingBox box = editor.GameWorld.BackgroudBoundingBox[cell.Y][cell.X];
            Vector3 top = new Vector3((box.Min.X + box.Max.X) / 2, box.Max.Y, (box.Min.Z + box.Max.Z) / 2);
            Vector3 at = GraphicManager.Device.Viewport.Project(top, editor.MyCamera.Projection, editor.MyCamera.View, Matrix.Identity);
            var pressed = new MouseState((int)at.X, (int)at.Y, 0, ButtonState.Pressed, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
            var released = new MouseState((int)at.X, (int)at.Y, 0, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
            loader.HandleInput(Frame, Mouse(released, pressed));
            loader.HandleInput(Frame, Mouse(pressed, released));
        }

        private static InputState Mouse(MouseState previous, MouseState current)
        {
            var input = new InputState();
            typeof(InputState).GetProperty(nameof(InputState.PreviousMouseState)).SetValue(input, previous);
            typeof(InputState).GetProperty(nameof(InputState.CurrentMouseState)).SetValue(input, current);
            typeof(InputState).GetField("_mouse_position", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(input, new Vector2(current.X, current.Y));
            return input;
        }

        [Fact]
        public void ClickedWallAndRespawnLocationAreSavedAndLoadedBack()
        {
            string file = Settings.FullLevelPath(Level);
            TestGame.Run(_ =>
            {
                try
                {
                    var loader = new LevelEditorLoaderScreen();
                    loader.NewGameFiledLevel(4, 6);
                    loader.SetActiveObject(ActiveObject.Wall);
                    Show(loader);
                    var cell = new Cell(4, 2);
                    Click(loader, cell);
                    Assert.Equal(cell, Editor(loader).CurrentCell);
                    Assert.Equal(ObjectType.Wall, Editor(loader).GameWorld.GetObject(cell)?.Type);
                    // A respawn location of difficulty 2, as the editor window's panel sets it.
                    var respawn = new Cell(1, 2);
                    Editor(loader).SetEditorState(new LevelEditorState { RespawnDifficultyLevel = 2 });
                    loader.SetActiveObject(ActiveObject.RespawnLocation);
                    Click(loader, respawn);

                    loader.SaveGameFiledLevel(Level);
                    string saved = File.ReadAllText(file);
                    Assert.Contains("Type=\"Wall\" X=\"4\" Y=\"2\"", saved);
                    Assert.Matches("Type=\"RespawnLocation\" X=\"1\" Y=\"2\" [^>]*DifficultyLevel=\"2\"", saved);

                    loader.NewGameFiledLevel(4, 6);
                    Assert.Null(Editor(loader).GameWorld.GetObject(cell));
                    loader.LoadGameFiledLevel(Level);
                    Assert.Equal(ObjectType.Wall, Editor(loader).GameWorld.GetObject(cell)?.Type);
                    Assert.Equal(2, ((ObstacleRespawnLocation)Editor(loader).GameWorld.GetObject(respawn)).DifficultyLevel);
                }
                finally
                {
                    File.Delete(file);
                    Settings.Editor = false;
                }
            });
        }

        /// <summary>
        /// A spawn location on a new level brings the hero, and no checkpoint is left to check:
        /// the campaign would call that won and open its victory screen.
        /// </summary>
        [Fact]
        public void LevelWithAHeroAndNoCheckpointStaysInTheEditor()
        {
            TestGame.Run(_ =>
            {
                try
                {
                    var loader = new LevelEditorLoaderScreen();
                    loader.NewGameFiledLevel(4, 6);
                    loader.SetActiveObject(ActiveObject.SpawnLocation);
                    Show(loader);
                    Click(loader, new Cell(1, 1));
                    for (int i = 0; i < 20; i++)
                        loader.Update(Frame, false, false);

                    Assert.NotNull(Editor(loader).GameWorld.GetCharacter(1));
                    Assert.Equal(ScreenState.Active, loader.GameScreen.ScreenState);
                }
                finally
                {
                    Settings.Editor = false;
                }
            });
        }
    }
}
