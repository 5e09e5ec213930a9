using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;

using MyGUI;
using MainComponents;
using static MainComponents.Settings;
using System.Diagnostics;
using Managers;
using GameBackground;
using MainComponents.Graphic3D;


namespace Screens
{
    #region Loading Screen

    /// <summary>
    /// The loading screen coordinates transitions between the menu system and the
    /// game itself. Normally one screen will transition off at the same time as
    /// the next screen is transitioning on, but for larger transitions that can
    /// take a longer time to load their data, we want the menu system to be entirely
    /// gone before we start loading the game. This is done as follows:
    /// 
    /// - Tell all the existing screens to transition off.
    /// - Activate a loading screen, which will transition on at the same time.
    /// - The loading screen watches the state of the previous screens.
    /// - When it sees they have finished transitioning off, it activates the real
    ///   next screen, which may take a long time to load its data. The loading
    ///   screen will be the only thing displayed while this load is taking place.
    /// </summary>
    class LoadingScreen : GameScreen
    {
        #region Fields

        bool loadingIsSlow;
        bool otherScreensAreGone;

        GameScreen[] screensToLoad;

        #endregion

        #region Initialization

        /// <summary>
        /// The constructor is private: loading screens should
        /// be activated via the static Load method instead.
        /// </summary>
        private LoadingScreen(ScreenManager screenManager, bool loadingIsSlow,
                              GameScreen[] screensToLoad)
        {
            this.loadingIsSlow = loadingIsSlow;
            this.screensToLoad = screensToLoad;

            // The loading screen fades in over half a second while the old screens fade out.
            this.TransitionOnTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// Activates the loading screen.
        /// </summary>
        public static void Load(ScreenManager screenManager, bool loadingIsSlow,
                                PlayerIndex? controllingPlayer,
                                params GameScreen[] screensToLoad)
        {
            // Tell all the current screens to transition off.
            foreach (GameScreen screen in screenManager.GetScreens())
                screen.ExitScreen();

            // Create and activate the loading screen.
            LoadingScreen loadingScreen = new LoadingScreen(screenManager,
                                                            loadingIsSlow,
                                                            screensToLoad);

            screenManager.AddScreen(loadingScreen, controllingPlayer, false);
        }

        #endregion

        #region Update and Draw


        /// <summary>
        /// Updates the loading screen.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // If all the previous screens have finished transitioning
            // off, it is time to actually perform the load.
            if (otherScreensAreGone)
            {
                // The loading screen removes itself before adding the real screens, so it is not
                // left in the screen list beneath them.
                ScreenManager.RemoveScreen(this);

                foreach (GameScreen screen in screensToLoad)
                {
                    // Null entries in screensToLoad are skipped, so callers may pass optional
                    // screens.
                    if (screen != null)
                    {
                        ScreenManager.AddScreen(screen, ControllingPlayer, false);

                    }
                }

               
                // Once the load has finished, we use ResetElapsedTime to tell
                // the game's timing mechanism that we have just finished a very
                // long frame, and that it should not try to catch up.
                ScreenManager.Game.ResetElapsedTime();
            }
        }


        /// <summary>
        /// Draws the loading screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // If we are the only active screen, that means all the previous screens
            // must have finished transitioning off. We check for this in the Draw
            // method, rather than in Update, because it isn't enough just for the
            // screens to be gone: in order for the transition to look good we must
            // have actually drawn a frame without them before we perform the load.
            if ((ScreenState == ScreenState.Active) &&
                (ScreenManager.GetScreens().Length == 1))
            {
                // A count of one means only this loading screen remains. This is checked in Draw
                // so that at least one frame has been drawn without the old screens.
                otherScreensAreGone = true;
            }

            // The gameplay screen takes a while to load, so we display a loading
            // message while that is going on, but the menus load very quickly, and
            // it would look silly if we flashed this up for just a fraction of a
            // second while returning from the game to the menus. This parameter
            // tells us how long the loading is going to take, so we know whether
            // to bother drawing the message.
            if (loadingIsSlow)
            {
                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
                SpriteFont font = ScreenManager.FontMenu;

                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

                Vector2 vector_viewport = new Vector2(viewport.Width, viewport.Height);
                Vector2 text_size = font.MeasureString(Language.Strings.Loading);
                // The text is centred by taking half of the leftover space on each axis.
                Vector2 text_position = (vector_viewport - text_size) / 2;

                // The loading text fades with the screen's transition alpha.
                Color color = Color.White * TransitionAlpha;

                spriteBatch.Begin();

                spriteBatch.DrawString(font, Language.Strings.Loading, text_position, color);

                spriteBatch.End();
            }
        }

        #endregion
    }

    #endregion

    public class MainMenuScreen : MenuScreen
    {
        #region Fields
        Random Rnd = new Random();

        Vector2 ScoreOrigin;
        Vector2 ScoreIconOrigin;
        Vector2 ScorePoseOffset;

        Vector2 ScorePose;
        Vector2 TitlePose;
        Vector2 ScoreIconPose;
        Vector2 ScoreStrPose;

        Vector2 DeathIconPose;
        Vector2 DeathStrPose;

        string DeathScore;
        string Score;
        float IconScale;
        #endregion


        protected MainComponents.Camera MyCamera;
        protected BackgroundAnimation BkgAnimation;
        protected bool TransitionOn = false;
        public bool DrawBkg = true;
        float BkgCameraRows;
        float BkgCameraCols;
        int BkgInd;

        public bool ChangeScreenMode = false;

        float ElapsedTimeBkg;
        double ElapsedMusicTime;
        bool load_level_select = false;
        #region Initialization

        /// <summary>
        /// Constructor initializes the menu.
        /// </summary>
        public MainMenuScreen()
            : base(" ")
        {
            // Rows and columns are the target camera view size that UpdateBkgView blends toward.
            BkgCameraRows = 20;
            BkgCameraCols = 20;


            TitleColorInit = Color.White;

            // The menu keeps drawing while child screens cover it, so the background stays visible
            // beneath them.
            this.DrawWhenHidden = true;
            this.GUIManager.UseGamepad = true;

            // One second each way. TransitionPosition and TransitionAlpha, which drive the layout
            // and music volume, follow these times.
            this.TransitionOnTime = TimeSpan.FromSeconds(1.0);
            this.TransitionOffTime = TimeSpan.FromSeconds(1.0);

            DeathScore = UserSettings.GetTotalScore().ToString();
            Score = UserSettings.GetTotalScoreTime().ToString();

            BkgInd = 0;
        }

        public override void Activate(bool instancePreserved)
        {
            base.Activate(instancePreserved);
            World LoadingWorld = new World(UserSettings.MaxLevel, true, true);
            LoadingWorld.DisposePhysics();

            // The camera is created from the float targets truncated to int.
            MyCamera = new MainComponents.Camera((int)BkgCameraRows, (int)BkgCameraCols);
            MyCamera.Activate(false);

            BkgAnimation = new BackgroundAnimation(MyCamera);
            BkgAnimation.Activate();
            // The main background always starts from the first entry of BackgroundsIndMain.
            BkgAnimation.SetNewBkg(Settings.BackgroundsIndMain[0]);
            TitleOrigin = new Vector2(0, 0);
            ScoreOrigin = new Vector2(0, 0);
            ScoreIconOrigin = new Vector2(0, 0);
            TitlePositionOrigin = new Vector2(200, 0);
            // The score block is offset one button gap left and one gap down from the screen edge.
            ScorePoseOffset = new Vector2((-Settings.GUIButtonGap), (Settings.GUIButtonGap));
            TitlePose = new Vector2(ScorePose.X, ScorePose.Y);

            PlayMusic();
        }





        /// <summary>
        /// Fills in the latest values for the high score and amount earned.
        /// </summary>
        protected override void CreateMenu()
        {
            int ButtonWidth = 156;
            int ButtonHeight = 156;

            MainControls = new FormAutoFill(
                "menu",
                GraphicManager.Width / 2,
                GraphicManager.Height / 2,
                GraphicManager.Width,
                100);


            MainControls.EnabledMouse = true;
            
            Button PlayButton = new Button("play", "", new Rectangle(0, 0, ButtonWidth, ButtonHeight), GraphicManager.GUIButtonPlay);
            PlayButton.InactiveColor = Color.White;
            PlayButton.onClick += PlayButtonTapped;
            PlayButton.onClick += this.PlaySelectSound;
            PlayButton.onMouseEnter += OnActivation;
            MainControls.AddControl(PlayButton);


            Button LeaderboardButton = new Button("leaderboard", "", new Rectangle(0, 0, ButtonWidth, ButtonHeight), GraphicManager.GUIButtonLeaderboard);
            LeaderboardButton.InactiveColor = Color.White;
            LeaderboardButton.onClick += LeaderboardButtonTapped;
            LeaderboardButton.onClick += this.PlaySelectSound;
            LeaderboardButton.onMouseEnter += OnActivation;
            MainControls.AddControl(LeaderboardButton);


            Button OptionsButton = new Button("options", "", new Rectangle(0, 0, ButtonWidth, ButtonHeight), GraphicManager.GUIButtonSettings);
            OptionsButton.InactiveColor = Color.White;
            OptionsButton.onClick += OptionsButtonTapped;
            OptionsButton.onClick += this.PlaySelectSound;
            OptionsButton.onMouseEnter += OnActivation;
            MainControls.AddControl(OptionsButton);


            Button InfoButton = new Button("info", "", new Rectangle(0, 0, ButtonWidth, ButtonHeight), GraphicManager.GUIButtonInfo);
            InfoButton.InactiveColor = Color.White;
            InfoButton.onClick += InfoButtonTapped;
            InfoButton.onClick += this.PlaySelectSound;
            InfoButton.onMouseEnter += OnActivation;
            MainControls.AddControl(InfoButton);

            // The exit button is added only on Android TV.
            if (Settings.Platform == "ANDROID" && Settings.Device == "TV")
            {
                Button ExitButton = new Button("exit", "", new Rectangle(0, 0, ButtonWidth, ButtonHeight), GraphicManager.GUIButtonExit);
                ExitButton.InactiveColor = Color.White;
                ExitButton.onClick += ExitButtonTapped;
                ExitButton.onClick += this.PlaySelectSound;
                ExitButton.onMouseEnter += OnActivation;
                MainControls.AddControl(ExitButton);
            }

            GUIManager.AddControl(MainControls);
            // ActiveControlIndex must be a valid index into the controls just added. There are
            // four buttons, or five on Android TV.
            MainControls.Controls[ActiveControlIndex].Focus = true;
            MainControls.Controls[ActiveControlIndex].MouseOver = true;
            MainControls.UpdateUIGrpahics();
        }


        protected override void ActiveIndexChanged()
        {
            base.ActiveIndexChanged();
        }

        #endregion

        #region Handle Input

        public override void SetScreenStateTransitionOn()
        {
            base.SetScreenStateTransitionOn();
            // The death total is refreshed at the start of each transition on.
            DeathScore = UserSettings.GetTotalScore().ToString();

            // The previous mouse state is reset, so input comparison starts from an empty state
            // after a transition.
            MouseStatePrev = new MouseState();
        }

        #endregion

        #region Update and Draw

        void UpdateMusic(GameTime game_time)
        {
            if (FadeInMusic)
            {
                // The track is started only on the first frame of a fade, while ElapsedMusicTime
                // is still zero.
                if (ElapsedMusicTime == 0 && UserSettings.MusicOn)
                {
                    SoundManager.PlayTrack("menu", true);
                }

                ElapsedMusicTime = ElapsedMusicTime + game_time.ElapsedGameTime.Milliseconds;
                SoundManager.SetVolume((float)Math.Min(1.0, ElapsedMusicTime / 1000.0));
                // The fade-in ends once one second (1000 ms) has been accumulated.
                if (ElapsedMusicTime >= 1000)
                {
                    FadeInMusic = false;
                    // Resetting to zero lets a later fade-in start the track again.
                    ElapsedMusicTime = 0;
                }
            }

            // Because && binds tighter than ||, the exit fade branch applies even when music is
            // off. Only the active, not-yet-transitioned case depends on MusicOn.
            if (UserSettings.MusicOn && (ScreenState == ScreenState.Active && TransitionOn == false) || (ScreenState == ScreenState.TransitionOff && IsExiting))
                SoundManager.SetVolume(TransitionAlpha);
            else if(!TransitionOn && IsActive)
                TransitionOn = true;
        }


        public override void Update(GameTime game_time, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {

            // Totals are re-read every frame, so they are current after returning from child
            // screens.
            DeathScore = UserSettings.GetTotalScore().ToString();
            Score = UserSettings.GetTotalScoreTime().ToString();

            base.Update(game_time, otherScreenHasFocus, coveredByOtherScreen);


            UpdateBkgView();
            // The background view is resized before the animation updates, so it uses the size for
            // this frame.
            BkgAnimation.Update(game_time);

            UpdateMusic(game_time);

            if (ChangeScreenMode)
            {
                // The flag is cleared before Restart, so a restart is triggered once per request.
                ChangeScreenMode = false;
                Restart();
            }
            
            // Accumulated in milliseconds for the whole lifetime of the screen.
            ElapsedTimeBkg = ElapsedTimeBkg + (float)game_time.ElapsedGameTime.TotalMilliseconds;
        }

        private void Restart()
        {
            if (Settings.Platform == "Win32NT")
            {
                // On Windows a new instance of the executable is launched from the assembly's
                // folder. The OnCancel call below then exits this one.
                Process closed = System.Diagnostics.Process.Start(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "/LostBits.exe");

            }

            // OnCancel is overridden to exit the game, so Restart always ends the current
            // instance.
            this.OnCancel();
        }

        void UpdateBkgView()
        {
            bool change = false;

            // The camera is resized only while it differs from the target, so no work is done once
            // they match.
            if (BkgAnimation.MyCamera.Rows != BkgCameraRows) change = true;
            if (BkgAnimation.MyCamera.Cols != BkgCameraCols) change = true;

            if (change)
            {

                // Blend between the camera's current size and the target 20x20 by
                // TransitionPosition. At 0 the target is used; at 1 the current size is kept. For
                // example, 30 rows at position 0.5 gives 25 rows.
                float new_view_size_rows = TransitionPosition * (BkgAnimation.MyCamera.Rows) + (1 - TransitionPosition) * (BkgCameraRows);
                float new_view_size_cols = TransitionPosition * (BkgAnimation.MyCamera.Cols) + (1 - TransitionPosition) * (BkgCameraCols);

                BkgAnimation.MyCamera.UpdateWorldSize(new_view_size_rows, new_view_size_cols);
                BkgAnimation.MyCamera.UpdateCameraView();
            }


        }

        private void PlayButtonTapped(Control sender)
        {
            // The campaign screen receives this screen's background animation instead of creating
            // its own.
            ScreenManager.AddScreen(new SelectCampaignScreen(this, BkgAnimation), ControllingPlayer);
        }

        private void LeaderboardButtonTapped(Control sender)
        {
            ScreenManager.AddScreen(new LeaderboardScreen(this, true), ControllingPlayer);
        }

        private void OptionsButtonTapped(Control sender)
        {
            ScreenManager.AddScreen(new OptionsScreen(this, true), ControllingPlayer);
        }

        private void InfoButtonTapped(Control sender)
        {
            ScreenManager.AddScreen(new InfoScreen(this, true), ControllingPlayer);
        }

        private void ExitButtonTapped(Control sender)
        {
            this.OnCancel();
        }

        /// <summary>
        /// Cancelling on the main menu exits the whole game instead of returning to an earlier
        /// screen.
        /// </summary>
        protected override void OnCancel()
        {
            ScreenManager.Game.Exit();
        }

        protected override void UpdateTitle(SpriteFont font)
        {
            base.UpdateTitle(font);
            float offset_icons = 12;  // To move the icons up
            float margin = 7;  // Space between text and icon
            float score_icon_space = 10;
            // Squaring the transition position makes the scores slide in slowly at first. At 0.5
            // the offset is 0.25 * 100 = 25 px above the rest position.
            float transition_position = (float)Math.Pow(TransitionPosition, 2.0f);

            Vector2 death_size = font.MeasureString(DeathScore);
            // Icons are scaled to the text height minus the offset and margin (19 px). For
            // example, 50 px text and a 62 px icon give 31/62 = 0.5.
            IconScale = (float)((death_size.Y - offset_icons - margin) / GraphicManager.DeathIcon.Height);

            ScorePose.X = GraphicManager.Width - death_size.X + ScorePoseOffset.X;
            // The Y offset moves the scores up off the screen as the transition position grows
            // toward 1.
            ScorePose.Y = -transition_position * 100 - offset_icons + ScorePoseOffset.Y;

            TitlePose.X = ScorePose.X;
            TitlePose.Y = ScorePose.Y;

            // The logo scale is the smaller of two fits: width minus a 100 px margin, and half the
            // screen height. For example, a 1280x720 screen with a 1000x400 logo gives
            // min(1180/1000, 360/400) = 0.9.
            TitleScale = (float)Math.Min((float)(GraphicManager.Width - 100) / (float)GraphicManager.Logo01.Width, (float)((GraphicManager.Height / 2) / (float)GraphicManager.Logo01.Height));
            // When the screen is narrower than the logo plus the margin, the logo is fitted into
            // width over logo width plus 200. For example, 800 / 1200 gives about 0.67.
            if (GraphicManager.Width - 100 < (float)GraphicManager.Logo01.Width)
                TitleScale = (float)GraphicManager.Width / (float)(GraphicManager.Logo01.Width + 200);

            TitleColor = TitleColorInit * TransitionAlpha;
            
            TitleOrigin.X = GraphicManager.Logo01.Width * TitleScale / 2;
            TitleOrigin.Y = GraphicManager.Logo01.Height * TitleScale / 2;

            TitleOrigin.X = GraphicManager.Logo01.Width  / 2;
            TitleOrigin.Y = GraphicManager.Logo01.Height / 2;

            float offset_score = 1;
            Vector2 extra_pos = new Vector2(0);
            // On iOS phones the death count is shifted 130 px further left.
            if(Settings.Platform == "IOS" && Settings.Device == "Phone") extra_pos = new Vector2(100 , 0) * 1.3f;

            DeathStrPose.X = GraphicManager.Width - death_size.X + ScorePoseOffset.X - extra_pos.X;
            DeathStrPose.Y = -transition_position * 100 * offset_score - offset_icons + ScorePoseOffset.Y;

            Vector2 score_size = font.MeasureString(Score);

            // This centres the score icon, the gap and the text as one group. Half the text width
            // and half of icon width plus gap are taken from the screen centre.
            ScoreIconPose.X = GraphicManager.Width / 2 - score_size.X / 2 - (GraphicManager.ScoreIcon.Width * IconScale + score_icon_space) / 2;
            ScoreIconPose.Y = -transition_position * 100 * offset_score + ScorePoseOffset.Y;

            // The score text starts right after the scaled icon and the 10 px gap.
            ScoreStrPose.X = ScoreIconPose.X + (GraphicManager.ScoreIcon.Width * IconScale + score_icon_space);
            ScoreStrPose.Y = -transition_position * 100 * offset_score - offset_icons + ScorePoseOffset.Y;

            // The death icon is placed to the left of its text, one gap and one extra offset away.
            DeathIconPose.X = DeathStrPose.X - GraphicManager.DeathIcon.Width * IconScale - score_icon_space + ScorePoseOffset.X;
            DeathIconPose.Y = -transition_position * 100 * offset_score + ScorePoseOffset.Y;
        }

        void DrawTitle()
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.FontMenu;

            spriteBatch.Begin();

            Color color_star = Color.White;
            Color color_str = new Color(255, 237, 197);

            spriteBatch.Draw(GraphicManager.ScoreIcon, ScoreIconPose, null, color_star, 0.0f, new Vector2(0, 0), IconScale, SpriteEffects.None, 0);
            spriteBatch.DrawString(GraphicManager.FontMenu, Score, ScoreStrPose, color_str);

            spriteBatch.Draw(GraphicManager.DeathIcon, DeathIconPose, null, color_star, 0.0f, new Vector2(0, 0), IconScale, SpriteEffects.None, 0);
            spriteBatch.DrawString(GraphicManager.FontMenu, DeathScore, DeathStrPose, color_str);

            spriteBatch.End();
        }

        void DrawBackground()
        {
            Object3DManager.SetVB();

            GraphicManager.SetDepthStencilStateDefault();

            GraphicManager.Clear(Color.Black);

            // The background is drawn to the screen render target, which clears again after the
            // Clear call in Draw.
            GraphicManager.SetScreenRenderTarget();
            GraphicManager.StoreStateBeforeSprites();
            // Additive blending is set before the background is drawn with the lighting effect,
            // and the sprite state is restored afterwards.
            GraphicManager.SetBlendStateAdditive();

            // Use lighting camera for lighting effect
            EffectsManager.SetLightingCamera(MyCamera);
            EffectsManager.SetLightingAdditiveTech();
            EffectsManager.SetLightingDrawBloomOnly(false);

            ////////// Draw scene
            BkgAnimation.Draw(EffectsManager.Lighting);

            
            GraphicManager.RestoreStateAfterSprites();
        }



        public override void Draw(GameTime gameTime)
        {
            Managers.GraphicManager.Clear(Color.Black);

            if (DrawBkg)
            {
                DrawBackground();
            }

            float transition_position = (float)Math.Pow(TransitionPosition, 3.0f);
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();

            float logo_pose_y = ((MainControls).Position.Y - (0)) / 2;
            if (GraphicManager.Width < GraphicManager.Logo01.Width)
                logo_pose_y = (((MainControls).Position.Y - ((0)))) / 2;

            Vector2 logo_pos = new Vector2((GraphicManager.Width - (0)) / 2, logo_pose_y);
            // The logo is drawn around its centre origin at half the menu form's Y position, so it
            // sits above the buttons.
            spriteBatch.Draw(GraphicManager.Logo01, logo_pos, null, TitleColor, 0.0f, TitleOrigin, TitleScale, SpriteEffects.None, 0);

            spriteBatch.End();

            // The menu controls are drawn after the logo, and the scores last, so the scores
            // appear on top.
            base.Draw(gameTime);

            // Draw the scores
            DrawTitle();
        }

        #endregion
    }
}
