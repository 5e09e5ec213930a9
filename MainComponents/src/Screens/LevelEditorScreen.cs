using System.Collections.Generic;
using Input;
using MainComponents;

namespace Screens
{
    /// <summary>
    /// The level editor: a campaign screen whose player input is the editor's mouse input, which
    /// places, paints, moves and removes objects. The level is read from its file, not the cache,
    /// so what was saved shows.
    /// </summary>
    public class LevelEditorScreen : GameCampaignScreen
    {
        private HandleMouseInputEditor EditorInput;
        private LevelEditorState EditorState;

        public LevelEditorScreen(int level) : this(new World(level, false, false), new LevelEditorState())
        {
            Level = level;
        }

        public LevelEditorScreen(int rows, int cols, LevelEditorState state) : this(new World(rows, cols), state ?? new LevelEditorState())
        {
        }

        private LevelEditorScreen(World world, LevelEditorState state) : base(world.Rows, world.Cols)
        {
            MyWorld = world;
            EditorState = state;
            Settings.Editor = true;
            // The loader, not the ScreenManager, runs this screen, so nothing else sets the player.
            ControllingPlayer = Microsoft.Xna.Framework.PlayerIndex.One;
            // The player's intro story is not for the editor.
            ShowStory = false;
        }

        protected override void SetUserInput(List<HandleInput> GameInput)
        {
            EditorInput = new HandleMouseInputEditor(MyWorld, MyCamera, this, EditorState, Team[0]);
            GameInput.Add(EditorInput);
        }

        /// <summary>
        /// The level being edited is not played to its end: with no checkpoint to check, the
        /// campaign's rule would call it won at once and open the victory screen.
        /// </summary>
        protected override bool VictoryCodition()
        {
            return false;
        }

        public HandleInput GetInput()
        {
            return EditorInput;
        }

        public void SaveLevel(int level)
        {
            MyWorld.Save(level);
        }

        /// <summary>
        /// The editor window that would show the picked object's parameters is not here.
        /// </summary>
        public void SetEditorPanel(BaseObject obj)
        {
        }
    }
}
