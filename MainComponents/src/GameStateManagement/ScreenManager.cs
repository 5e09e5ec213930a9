using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Managers;
using Screens;

namespace GameStateManagement
{
    /// <summary>
    /// The screen manager is a component which manages one or more GameScreen
    /// instances. It maintains the stack of screens, calls their Update and Draw
    /// methods at the appropriate times, and automatically routes input to the
    /// topmost active screen.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        #region Fields

        const string StateFilename = "ScreenManagerState.xml";
        List<GameScreen> screens = new List<GameScreen>();
        /// <summary>
        /// Reused every Update to avoid a new list per frame. RemoveScreen also removes from it, so
        /// a screen removed mid-update is not updated later that frame.
        /// </summary>
        List<GameScreen> tempScreensList = new List<GameScreen>();

        InputState input = new InputState();

        SpriteBatch spriteBatch;
        SpriteFont font_menu;
        SpriteFont font_menu_small;
        SpriteFont font_menu_title;
        SpriteFont font_level_info;
        Texture2D blankTexture;

        bool isInitialized;

        bool traceEnabled;
        public GameCampaignScreen[] GameScreens;
        public Game MyGame;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the current number of screens on the ScreenManager
        /// </summary>
        public int ScreensNumber
        {
            get { if (screens == null) return -1; return screens.Count; }
        }

        /// <summary>
        /// A default SpriteBatch shared by all the screens. This saves
        /// each screen having to bother creating their own local instance.
        /// </summary>
        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }

        /// <summary>
        /// A default spriteFont shared by all the screens.
        /// This saves each screen having to bother loading their own local copy.
        /// </summary>
        public SpriteFont FontMenu
        {
            get { return font_menu; }
        }

        /// <summary>
        /// A default small SpriteFont shared by all the screens.
        /// This saves each screen having to bother loading their own local copy.
        /// </summary>
        public SpriteFont FontMenuSmall
        {
            get { return font_menu_small; }
        }

        /// <summary>
        /// A default large SpriteFont shared by all the screens.
        /// This saves each screen having to bother loading their own local copy.
        /// </summary>
        public SpriteFont FontMenuTitle
        {
            get { return font_menu_title; }
        }

        /// <summary>
        /// A default SpriteFont for in game infos.
        /// </summary>
        public SpriteFont FontButtonLevelInfo
        {
            get { return font_level_info; }
        }

        /// <summary>
        /// If true, the manager prints out a list of all the screens
        /// each time it is updated. This can be useful for making sure
        /// everything is being added and removed at the right times.
        /// </summary>
        public bool TraceEnabled
        {
            get { return traceEnabled; }
            set { traceEnabled = value; }
        }

        /// <summary>
        /// A default Texture2D with white dyed blank pixel
        /// </summary>
        public Texture2D BlankTexture
        {
            get { return blankTexture; }
        }
        #endregion

        #region Initialization


        /// <summary>
        /// Constructs a new screen manager component.
        /// </summary>
        public ScreenManager(Game game)
            : base(game)
        {
            MyGame = game;
        }


        /// <summary>
        /// Initializes the screen manager component.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // AddScreen and RemoveScreen only activate or unload screens once this is set. Screens
            // added earlier are activated in LoadContent instead.
            isInitialized = true;
        }


        /// <summary>
        /// Load your graphics content.
        /// </summary>
        protected override void LoadContent()
        {
            // Load content belonging to the screen manager.
            ContentManager content = Game.Content;
            // The managers must load first, because the fonts and the pixel texture below are read
            // from GraphicManager.
            GraphicManager.LoadContent(content);
            EffectsManager.LoadContent(content);
            SoundManager.LoadContent(content);
            spriteBatch = new SpriteBatch(GraphicsDevice);

            font_menu = GraphicManager.FontMenu;
            font_menu_small = GraphicManager.FontMenuSmall;
            font_menu_title = GraphicManager.FontMenuTitle;
            font_level_info = GraphicManager.FontButtonLevelInfo;
            blankTexture = GraphicManager.Pixel;


            //Graphics.Device is initialized.
            GraphicManager.Device.PresentationParameters.RenderTargetUsage = RenderTargetUsage.PreserveContents;

            // Tell each of the screens to load their content.
            foreach (GameScreen screen in screens)
            {
                // Catches up screens added before content was loaded. They are activated with
                // instance_preserved false.
                screen.Activate(false);
            }
        }


        /// <summary>
        /// Unload your graphics content.
        /// </summary>
        protected override void UnloadContent()
        {
            // Tell each of the screens to unload their content.
            foreach (GameScreen screen in screens)
            {
                screen.Unload();
            }
        }


        #endregion

        #region Update and Draw


        /// <summary>
        /// Allows each screen to run logic.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Input is refreshed once, before any screen runs, so every screen this frame reads
            // the same snapshot.
            input.Update(gameTime);
            // Make a copy of the master screen list, to avoid confusion if
            // the process of updating one screen adds or removes others.
            tempScreensList.Clear();

            foreach (GameScreen screen in screens)
                tempScreensList.Add(screen);

            // While the game window is inactive, no screen receives input this frame.
            bool otherScreenHasFocus = !Game.IsActive;
            bool coveredByOtherScreen = false;

            // Loop as long as there are screens waiting to be updated.
            while (tempScreensList.Count > 0)
            {
                // Pop the topmost screen off the waiting list.
                GameScreen screen = tempScreensList[tempScreensList.Count - 1];

                // Popping from the end walks the screens from top to bottom.
                tempScreensList.RemoveAt(tempScreensList.Count - 1);

                // Update the screen.
                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);


                // Only screens that are transitioning on or active take input or cover the screens
                // below. Others pass both flags down unchanged.
                if (screen.ScreenState == ScreenState.TransitionOn ||
                    screen.ScreenState == ScreenState.Active)
                {
                    // If this is the first active screen we came across,
                    // give it a chance to handle input.
                    if (!otherScreenHasFocus)
                    {
                        screen.HandleInput(gameTime, input);

                        // After the topmost active screen handles input, every screen below sees
                        // otherScreenHasFocus as true.
                        otherScreenHasFocus = true;
                    }

                    // If this is an active non-popup, inform any subsequent
                    // screens that they are covered by it.
                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }
            }

            // Print debug trace?
            if (traceEnabled)
                TraceScreens();
        }
        #endregion

        #region trace screens
        private void TraceScreens()
        {
            List<string> screenNames = new List<string>();

            foreach (GameScreen screen in screens)
                screenNames.Add(screen.GetType().Name);
        }
        #endregion

        #region Draw


        /// <summary>
        /// Tells each screen to draw itself.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Screens draw in list order, bottom first, so later screens paint over earlier ones.
            foreach (GameScreen screen in screens)
            {
                if (screen.ScreenState == ScreenState.Hidden)
                    continue;

                screen.Draw(gameTime);
            }
        }


        #endregion

        #region Public Methods

        /// <summary>
        /// Adds a new screen to the screen manager.
        /// use ontop=false and an index to instead insert the screen into another position
        /// in the order of added screens instanced or added on the screenmanager.
        /// </summary>
        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer, bool instance_preserved = false, bool ontop = true, int screen_ind = 0)
        {
            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;
            screen.IsExiting = false;

            // If we have a graphics device, tell the screen to load content.
            if (isInitialized)
            {
                // The screen is activated before it joins the list, so its content is loaded
                // before its first Update.
                screen.Activate(instance_preserved);
            }

            if (ontop)
                screens.Add(screen);
            else
            {
                // A negative index counts from the end: with 5 screens, -1 becomes 4, which places
                // the new screen just below the current top. An index still out of range makes
                // Insert throw.
                if (screen_ind < 0)
                    screen_ind = screens.Count + screen_ind;
                screens.Insert(screen_ind, screen);
            }
        }


        /// <summary>
        /// Removes 2 top screens from the manager.
        /// Useful to force parent screen to exit before showing a new one on top.
        /// </summary>
        public void RemoveParentScreens(PlayerIndex? controllingPlayer)
        {
            int exit_count_max = 2;
            // Calls ExitScreen on at most the two topmost screens. With fewer screens, all of them
            // exit.
            for (int i = screens.Count - 1; i > -1; i--)
            {
                if (exit_count_max > 0)
                {
                    screens[i].ExitScreen();
                    exit_count_max--;
                }
            }
        }

        /// <summary>
        /// Removes a screen from the screen manager. You should normally
        /// use GameScreen.ExitScreen instead of calling this directly, so
        /// the screen can gradually transition off rather than just being
        /// instantly removed.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            // If we have a graphics device, tell the screen to unload content.
            if (isInitialized)
            {
                // Content is unloaded only after initialization, matching the rule in AddScreen.
                screen.Unload();
            }

            screens.Remove(screen);
            // Also dropped from the pending update list, so a screen removed during Update is
            // skipped for the rest of that frame.
            tempScreensList.Remove(screen);
        }

        /// <summary>
        /// Expose an array holding all the screens. We return a copy rather
        /// than the real master list, because screens should only ever be added
        /// or removed using the AddScreen and RemoveScreen methods.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            // Returns a copy, so changes to the array never alter the manager's list.
            return screens.ToArray();
        }

        /// <summary>
        /// Gets the top screen of this manager.
        /// </summary>
        /// <returns>The top screen of the screen manager.</returns>
        public GameScreen GetTopScreen()
        {
            // The last entry is the topmost screen. With no screens, this index throws
            // ArgumentOutOfRangeException.
            return screens[screens.Count - 1];
        }

        /// <summary>
        /// Helper draws a translucent black fullscreen sprite, used for fading
        /// screens in and out, and for darkening the background behind popups.
        /// </summary>
        public void FadeBackBufferToBlack(float alpha)
        {
            // Opens its own Begin and End on the shared batch, so it must not be called while that
            // batch is already begun.
            spriteBatch.Begin();
            spriteBatch.Draw(
                blankTexture, 
                GraphicsDevice.Viewport.Bounds, 
                Color.Black * alpha);
            spriteBatch.End();
        }

        #endregion

        //The following methods are public because they will be used by service class
        #region Public Methods

        public void Deactivate()
        {

        }

        public bool Activate(bool instancePreserved)
        {
            return false;
        }
        #endregion
    }
}
