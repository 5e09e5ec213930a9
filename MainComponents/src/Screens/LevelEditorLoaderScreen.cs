/*
 * Hosts a LevelEditorScreen without adding it to the ScreenManager: it gives the editor this
 * screen's manager, activates it directly, and forwards Update, HandleInput and Draw to it. The
 * editor is created lazily on the first Update for CurrentLevel, or replaced by the load and
 * new-level methods, which exit the previous editor first. Object selection calls reach the editor
 * through its input handler.
 */
using GameStateManagement;
using Input;
using MainComponents;
using Microsoft.Xna.Framework;


namespace Screens
{
    public class LevelEditorLoaderScreen : MenuScreen
    {
        public LevelEditorScreen GameScreen;

        int CurrentLevel;

        public bool IsHandleInput;

        /// <summary>
        /// True once an editor exists, which means after the first Update or any load or new-level
        /// call.
        /// </summary>
        public bool IsInitialized
        {
            get
            {
                if(this.GameScreen!=null)
                {
                    return true;
                }

                return false;
            }
        }

        public LevelEditorLoaderScreen(int level=1)
            : base("")
        {
            this.CurrentLevel= level;
            this.IsHandleInput=true;
        }

        /// <summary>
        /// Only affects the editor created lazily when none exists; it does not reload the current
        /// one.
        /// </summary>
        public void SetGameLevel(int level)
        {
            this.CurrentLevel= level;
        }

        public void LoadGameFiledLevel(int level)
        {
            if (this.GameScreen != null)
            {
                this.GameScreen.ExitScreen();
            }

            // The manager is assigned before Activate is called, as in every creation path here.
            this.GameScreen = new LevelEditorScreen(level);
            this.GameScreen.ScreenManager = this.ScreenManager;
            this.GameScreen.Activate(false);
        }

        public void SaveGameFiledLevel(int level)
        {
            // Requires an editor to exist, for example after the first Update.
            this.GameScreen.SaveLevel(level);
        }

        public void NewGameFiledLevel(int rows, int cols)
        {
            if (this.GameScreen != null)
            {
                this.GameScreen.ExitScreen();
            }

            // Creates an empty grid of the given size; the third argument is passed as null.
            this.GameScreen = new LevelEditorScreen(rows, cols, null);
            this.GameScreen.ScreenManager = this.ScreenManager;
            this.GameScreen.Activate(false);
        }

        public void SetSelectObject(bool select_object)
        {
            if (this.GameScreen!= null)
            {
                // The cast throws InvalidCastException if the editor's input handler is not a
                // HandleMouseInputEditor.
                HandleMouseInputEditor input = (HandleMouseInputEditor)this.GameScreen.GetInput();
                input.SetSelectObject(select_object);
            }
                
        }

        public void SetActiveObject(ActiveObject obj)
        {
            if (this.GameScreen!= null)
            {
                HandleMouseInputEditor input = (HandleMouseInputEditor)this.GameScreen.GetInput();
                input.SetActiveObject(obj);
            }
        }

        public override void Update(GameTime game_time, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(game_time, otherScreenHasFocus, coveredByOtherScreen);

            // Lazy creation: the first Update builds the editor instead of forwarding to it.
            if (this.GameScreen == null)
            {
                this.GameScreen = new LevelEditorScreen(this.CurrentLevel);
                this.GameScreen.ScreenManager = this.ScreenManager;
                this.GameScreen.Activate(false);
            }
            else
            {
                this.GameScreen.Update(game_time, otherScreenHasFocus, coveredByOtherScreen);
            }


        }

        public override void HandleInput(GameTime game_time, GameStateManagement.InputState input)
        {
            // When this flag is cleared, neither this menu nor the editor receives input.
            if (!this.IsHandleInput)
            {
                return;
            }

            base.HandleInput(game_time, input);

            if (this.GameScreen != null)
            {
                this.GameScreen.HandleInput(game_time, input);
            }
        }

        public override void Draw(GameTime gameTime)
        {

            this.GameScreen.Draw(gameTime);
        }


    }
}
