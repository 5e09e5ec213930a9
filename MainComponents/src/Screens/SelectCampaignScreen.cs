/*
 * A level-select menu that shows a live preview of the highlighted level behind a row of level
 * buttons. Unlocked levels get selectable buttons and later levels get locked ones. A background
 * thread builds the preview screen for PreviewLevel1 into static fields. Update polls that thread
 * and, once the previous preview's world animation has ended, swaps the result into Preview, or
 * discards it and reloads if the selection has moved. A selection change waits 500 ms before
 * loading. Choosing a level pushes the preview screen itself as the game, or defers that until the
 * matching preview arrives.
 */
using System;
using MyGUI;
using Managers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;
using GameBackground;
using MainComponents;
using System.Threading;





namespace Screens
{
    public class SelectCampaignScreen : MenuScreen
    {
        /// <summary>
        /// 1-based level of the preview shown or being loaded, with 0 meaning none. It is compared
        /// with ActiveControlIndex + 1 because control indices are 0-based.
        /// </summary>
        private int CurrentPreviewLevel;
        /// <summary>
        /// Milliseconds the selection must stay still before a new preview starts loading.
        /// </summary>
        private const float WaiteTime = 500;
        /// <summary>
        /// Static because the static thread entry LoadPreview1 reads it.
        /// </summary>
        private static GameStateManagement.GameScreen ParentScreen;
        #region prewiew
        private GameCampaignScreen Preview;
        private static GameCampaignScreen Preview2;
        /// <summary>
        /// PreviewLevel1 is the input and PreviewScreen1 the output of LoadPreview1 on the worker
        /// thread. Update reads PreviewScreen1 only after that thread is no longer alive.
        /// </summary>
        private static int PreviewLevel1;
        private static int PreviewLevel2;
        private static GameCampaignScreen PreviewScreen1;
        private static GameCampaignScreen PreviewScreen2;
        /// <summary>
        /// Captured in the constructor and given to screens built on the worker thread.
        /// </summary>
        private static ScreenManager ScrManager;
        /// <summary>
        /// Non-null while a load runs or has finished but has not yet been consumed by Update. It
        /// is cleared on swap, discard and cancel.
        /// </summary>
        private Thread PreviewThread1;
        private Thread PreviewThread2;
        #endregion
        private Camera MyCamera;
        /// <summary>
        /// Static and shared with every preview screen; it comes from the caller or is created in
        /// Activate.
        /// </summary>
        private static BackgroundAnimation BkgAnimation;
        #region Debug
        private readonly Utils.SimpleFps Fps;
        private readonly Utils.TimeFps UpdateTime;
        private readonly Utils.TimeFps DrawTime;
        private readonly Utils.TimeFps UpdatePreview;
        private readonly Utils.TimeFps UpdatePreview2;
        #endregion
        private bool ShowStory = true;
        private Vector2 ButtonPoseOffset;
        private bool PreviewIsStarted;
        /// <summary>
        /// Countdown in milliseconds; a load starts when it reaches zero.
        /// </summary>
        private float ElapsedTimeBtChange;
        /// <summary>
        /// Buttons whose index is below this value are selectable; the rest are locked.
        /// </summary>
        private int MaxLevelUnlocked;
        /// <summary>
        /// Set when a level is chosen before its preview is ready, so Update launches the game once
        /// that preview is swapped in.
        /// </summary>
        private bool ExitScreenAfterLoadPreview;
        public SelectCampaignScreen(GameStateManagement.GameScreen parent_screen, BackgroundAnimation bkg_anim = null)
            : base("")
        {
            BkgAnimation = bkg_anim;
            ParentScreen = parent_screen;

            #region keyboard
           
            this.NextKey = Keys.Right;
            this.PrevKey = Keys.Left;
           
            #endregion            
            #region GamePad
           

            // XNA's GamePadDPad takes up, down, left, right, so Next is right pressed and Prev is
            // left pressed, matching the arrow keys.
            this.DpadNext = new GamePadDPad(ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Pressed);
            this.DpadPrev = new GamePadDPad(ButtonState.Released, ButtonState.Released, ButtonState.Pressed, ButtonState.Released);
            #endregion
           
            TransitionOnTime = TimeSpan.FromSeconds(1.0);
            TransitionOffTime= TimeSpan.FromSeconds(1.0);
            TransitionOnTimeDelay = TimeSpan.FromSeconds(1.0);
            ParentScreen.TransitionOnTimeDelay = TimeSpan.FromSeconds(1.0);
            
            this.CurrentPreviewLevel = 0;            
            #region debug
            Fps = new Utils.SimpleFps();
            UpdateTime = new Utils.TimeFps();
            DrawTime = new Utils.TimeFps();
            UpdatePreview = new Utils.TimeFps();
            UpdatePreview2 = new Utils.TimeFps();
            #endregion
            ScrManager = this.ScreenManager;

            // Fades in the preview's music when this menu leaves by any route other than the back
            // button.
            this.OnTransitionOffDone += SelectCampaignScreen_OnTransitionOffDone;
        }

        void SelectCampaignScreen_OnTransitionOffDone(object sender, EventArgs e)
        {
            if(!ExitButtonPressed)
            {
                Preview.FadeInMusic = true;
            }
        }
       
        public override void Activate(bool instancePreserved)
        {
            base.Activate(instancePreserved);
            // A background animation passed in by the caller is reused; otherwise this screen
            // creates its own camera and animation.
            if (BkgAnimation == null)
            {
                MyCamera = new Camera(20, 20);
                MyCamera.Activate(false);

                BkgAnimation = new BackgroundAnimation(MyCamera);
                BkgAnimation.Activate();
            }
            TitlePositionOrigin = new Vector2(400f, 20f);
        }
        /// <summary>
        /// One-shot handler: it unsubscribes itself, then disposes the preview's physics.
        /// </summary>
        void Preview_OnTransitionOffDone(object sender, EventArgs e)
        {
            
            Preview.OnTransitionOffDone -= (Preview_OnTransitionOffDone);
            Preview.DisposePhysics();            
        }
        #region Initialization
        protected override void CreateMenu()
        {
            ButtonPoseOffset = new Vector2(MainComponents.Settings.GUIButtonGap, -MainComponents.Settings.GUIButtonGap);
            int gap = 2;
            int itemWidth = 50;
            int lineNum = 1;
           
            
            // Button size by device: TV 50, phone 100, other mobile 75; any non-mobile platform
            // keeps 50.
            if (MainComponents.Settings.Platform == "IOS" || MainComponents.Settings.Platform == "ANDROID")
            {
                if (MainComponents.Settings.Device == "TV")
                {
                    itemWidth = 50;
                }
                else if (MainComponents.Settings.Device == "Phone")
                {
                    itemWidth = 100;
                }
                else 
                {
                    itemWidth = 75;
                }
            }
            // Two rows are used when one row will not fit. For example, 20 levels at 75 with gap 2
            // need 1538 pixels, which exceeds 1280, so lineBtNum becomes 10; an odd count is
            // rounded down by the integer division.
            if (itemWidth * MainComponents.Settings.LevelMax + gap * (MainComponents.Settings.LevelMax-1) > GraphicManager.Width)
            {
                lineNum = 2;
            }

            int lineBtNum = MainComponents.Settings.LevelMax / lineNum;
       
            
            // The vertical position leaves room at the bottom for lineNum rows of buttons plus
            // their gaps.
            this.MainControls = new MyGUI.FormAutoFill("levels_form", GraphicManager.Width/2,  GraphicManager.Height - (itemWidth * lineNum + gap * lineNum), itemWidth, itemWidth, true, 0, gap);
           
            ((MyGUI.FormAutoFill)MainControls).MaxWidth = itemWidth * lineBtNum + gap * lineBtNum;

            MaxLevelUnlocked = MainComponents.Settings.UserSettings.MaxLevel;
            
            // Button order in Controls equals level order, so control index i-1 is level i.
            // OnActivation, UpdateActiveIndex and the preview code all rely on this.
            for (int i = 1; i <= MaxLevelUnlocked; i++)
            {
                if (MainComponents.Settings.UserSettings.GetLevelScoreTime(i) == 0)
                {
                    MainControls.AddControl(new MyGUI.Button("level" + i.ToString(), i.ToString(), default(Rectangle), GraphicManager.GUIButtonGray));
                    
                      
                }
                else
                {
                    MainControls.AddControl(new MyGUI.Button("level" + i.ToString(), i.ToString()));
                   
                }
                MainControls.LastControl.TextColor = new Color(255, 237, 197);
                MainControls.LastControl.InactiveColor = Color.White;

                MainControls.LastControl.onClick += this.LevelButtonTapped;
                MainControls.LastControl.onClick += this.PlaySelectSound;
                MainControls.LastControl.onMouseEnter += this.OnActivation;
            }

            // Fills the remaining LevelMax - MaxLevelUnlocked slots with locked buttons, which
            // only play the select sound.
            for (int i = MaxLevelUnlocked; i < MainComponents.Settings.LevelMax; i++)
            {
                MainControls.AddControl(new MyGUI.Button("level" + i.ToString(), "",default(Rectangle), GraphicManager.GUIButtonLocked));
                MainControls.LastControl.TextColor = new Color(255, 237, 197);
                MainControls.LastControl.InactiveColor = Color.White;
                MainControls.LastControl.onClick += this.PlaySelectSound;
                MainControls.LastControl.onMouseEnter += this.OnActivation;
            }

            GUIManager.AddControl(MainControls);
            // Because && binds tighter than ||, this holds for any IOS device and for ANDROID
            // devices other than TV.
            if (MainComponents.Settings.Platform == "IOS" || MainComponents.Settings.Platform == "ANDROID" && MainComponents.Settings.Device!="TV" )
            {
                int x_pos = gap;
                int y_pos = gap;
                if (MainComponents.Settings.Device == "Phone")
                {
                    x_pos = 100;                    
                }
                
                // The back button goes straight into GUIManager rather than MainControls, so it
                // does not shift the level button indices.
                MyGUI.Button exit_button = new MyGUI.Button("back", "", new Rectangle(x_pos, y_pos, itemWidth, itemWidth), GraphicManager.GUIButtonBackTransperent2);
                exit_button.onClick += this.ExitButtonTapped;
                exit_button.onClick += this.PlaySelectSound;
                exit_button.onMouseEnter += this.OnActivation;
                GUIManager.AddControl(exit_button);
            }
            // Selection starts on the highest unlocked level; MaxLevel 5 gives index 4, which is
            // level 5.
            this.ActiveControlIndex = MainComponents.Settings.UserSettings.MaxLevel-1;
            MainControls.Controls[ActiveControlIndex].Focus = true;
            if (IsMouseOn())
            {
                SetMouseOn();
            }
            else
            {
                SetMouseOff();
            }
        }

        protected void ExitButtonTapped(MyGUI.Control sender)
        {
            // Set before OnCancel so the transition-off handler skips the music fade-in and
            // UpdateMusic leaves the volume alone.
            ExitButtonPressed = true;
            SetMouseOff();
            OnCancel();
        }
        /// <summary>
        /// Finds the sender's index by a linear scan; a control that is not found ends with ind
        /// equal to Controls.Count. With MaxLevelUnlocked 3, hovering index 3 is refused and focus
        /// goes back to the current active control.
        /// </summary>
        protected override void OnActivation(MyGUI.Control sender)
        {
            int ind = 0;
            foreach (MyGUI.Control control in MainControls.Controls)
            {
                if (control == sender) break;                
                ind++;
            }

            if (ind < MaxLevelUnlocked)
            {
                ActiveControlIndex = ind;
                foreach (MyGUI.Control control in MainControls.Controls)
                {
                    control.Focus = false;
                    control.MouseOver = false;
                }
                sender.Focus = true;
                ActiveIndexChanged();
            }
            else
            {
                foreach (MyGUI.Control control in MainControls.Controls)
                {
                    control.Focus = false;
                    control.MouseOver = false;

                }

                MainControls.Controls[ActiveControlIndex].Focus = true;
            }
        }

        protected override void ActiveIndexChanged()
        {
            base.ActiveIndexChanged();
            
            // Any move to a level other than the previewed one restarts the 500 ms countdown, so
            // quick repeated moves keep postponing the load.
            if (ActiveControlIndex + 1 != CurrentPreviewLevel)
            { 
                ElapsedTimeBtChange = WaiteTime;
            }
        }

        /// <summary>
        /// Indices of locked buttons are ignored, but focus is still reset onto the current active
        /// control.
        /// </summary>
        protected override void UpdateActiveIndex(int new_active_index)
        {
            if (new_active_index < MaxLevelUnlocked)
            {
                ActiveControlIndex = new_active_index;
            }

            foreach (MyGUI.Control control in MainControls.Controls)
            {
                control.Focus = false;
                control.MouseOver = false;
            }

            MainControls.Controls[ActiveControlIndex].Focus = true;
        }

        /// <summary>
        /// Starts the outgoing preview's disappearance, then starts a load only if none is running.
        /// A running load is caught as a mismatch by Update when it ends, and that calls this
        /// method again.
        /// </summary>
        private void StartPreviewLoading()
        {
            if (Preview != null)
            {
                Preview.StartWorldDisappearance();
            }
            if (PreviewThread1 == null)
            {
                
                PreviewLevel1 = ActiveControlIndex + 1;

                if (PreviewScreen1 != null)
                {
                    // An earlier result that was never consumed has its physics disposed before
                    // the new load replaces it.
                    PreviewScreen1.DisposePhysics();
                }

                PreviewThread1 = new Thread(new ThreadStart(LoadPreview1));
                PreviewThread1.IsBackground = true;
                PreviewThread1.Start();
            }
        }
        protected virtual void LevelButtonTapped(MyGUI.Control sender)
        {            
            LaunchGame();
        }
        
        /// <summary>
        /// With no preview yet, or one for a different level, launching is deferred to Update
        /// through ExitScreenAfterLoadPreview. A matching preview is enabled for play and pushed as
        /// the game screen itself, and this menu exits.
        /// </summary>
        void LaunchGame()
        {
            if (Preview == null)
            {
                ExitScreenAfterLoadPreview = true;
                return;
            }
            Preview.SpawnIsActive = true;
            Preview.DrawMenu = true;
            Preview.UseTrasitionAlphaInMenu = true;
            if (ActiveControlIndex + 1 == CurrentPreviewLevel)
            {
                GameCampaignScreen.ResetDeathCounters();
                ScreenManager.AddScreen(Preview, ControllingPlayer, false);
                ExitScreen();
            }
            else
            {
                ExitScreenAfterLoadPreview = true;
            }

        }
        
        /// <summary>
        /// Loads synchronously on the calling thread; the ref argument replaces the Preview field
        /// directly.
        /// </summary>
        protected virtual void ShowPreview(int level)
        {
            if (level != CurrentPreviewLevel)
            {            
                LoadPreview(level, ref Preview);
                CurrentPreviewLevel = level;
            }
        }

        protected void LoadPreview(int level, ref GameCampaignScreen screen)
        {
            screen= new GameCampaignScreen(level, BkgAnimation, true);
            screen.DrawMenu = false;
            screen.DrawTouchControls = false;
            screen.Draw2Screen = true;
            screen.TopView = false;
            screen.SpawnIsActive = false;
            screen.ParentMenuScreen = ParentScreen;
            screen.ScreenManager = ScreenManager;
            screen.Activate(false);
        }



        /// <summary>
        /// Runs on the worker thread and touches only static fields.
        /// </summary>
        protected static void LoadPreview1()
        {
            PreviewScreen1 = new GameCampaignScreen(PreviewLevel1, BkgAnimation, false);
            PreviewScreen1.DrawMenu = false;
            PreviewScreen1.DrawTouchControls = false;
            
            PreviewScreen1.Draw2Screen = true;
            PreviewScreen1.TopView = false;
            PreviewScreen1.SpawnIsActive = false;
            PreviewScreen1.ParentMenuScreen = ParentScreen;            
            PreviewScreen1.ScreenManager = ScrManager;
            PreviewScreen1.Activate(false);
        }
        protected static void LoadPreview2()
        {
            PreviewScreen2 = new GameCampaignScreen(PreviewLevel2, BkgAnimation, false);
            PreviewScreen2.DrawMenu = false;
            PreviewScreen2.DrawTouchControls = false;
            PreviewScreen2.Draw2Screen = true;
            PreviewScreen2.TopView = false;
            PreviewScreen2.SpawnIsActive = false;
            PreviewScreen2.ParentMenuScreen = ParentScreen;
            PreviewScreen2.ScreenManager = ScrManager;
            PreviewScreen2.Activate(false);
        }

        /// <summary>
        /// The parent screen transitions back in. Removing the handler before adding it keeps a
        /// single subscription. Clearing PreviewThread1 means any running load's result is never
        /// consumed here.
        /// </summary>
        protected override void OnCancel()
        {
             ParentScreen.SetScreenStateTransitionOn();
            if (Preview != null)
            {
                Preview.OnTransitionOffDone -= (Preview_OnTransitionOffDone);
                Preview.OnTransitionOffDone += (Preview_OnTransitionOffDone);
                Preview.DisposePhysics();
                Preview.ExitScreen();
            }
            PreviewThread1 = null;
            ExitScreen();

        }
        #endregion
        #region Handle Input
        public override void KeyboardHadling(GameStateManagement.InputState input)
        {
            base.KeyboardHadling(input);
        }        
        #endregion
        #region Update and Draw
        /*
      * Deal with preview loading thread
      * Run base method
      * Check and Update Music
      */
        public override void Update(GameTime game_time, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {         
            // Starts the first load once there is no preview and no load running and DelayPostion
            // is 0. CurrentPreviewLevel is set at once, so ActiveIndexChanged does not queue the
            // same level again.
            if (Preview == null && DelayPostion == 0f && PreviewThread1 == null && DelayPostion == 0f)
            {
                PreviewLevel1 = ActiveControlIndex + 1;
                if (PreviewLevel1 != CurrentPreviewLevel)
                {
                    PreviewThread1 = new Thread(new ThreadStart(LoadPreview1));
                    PreviewThread1.IsBackground = true;
                    PreviewThread1.Start();
                    CurrentPreviewLevel = PreviewLevel1;
                }           
              
            }

            if (ElapsedTimeBtChange > 0)
            {
                // Subtracts the frame's milliseconds. For example, 16 ms frames take 32 frames to
                // bring 500 down to zero or below.
                ElapsedTimeBtChange -= game_time.ElapsedGameTime.Milliseconds;
                if(ElapsedTimeBtChange<=0)
                {
                    ElapsedTimeBtChange = 0;
                    if (ActiveControlIndex + 1 != CurrentPreviewLevel)
                    {
                        StartPreviewLoading();
                    }
                }
            }

            UpdateTime.Start();
          
            base.Update(game_time, otherScreenHasFocus, coveredByOtherScreen);            

            if (PreviewThread1 != null)
            {
                // The background animation runs at speed 5 while a load is pending; this method
                // does not reset it.
                BkgAnimation.SpeedMultiplier = 5;
            }
            if (PreviewThread1 != null && !PreviewThread1.IsAlive)
            {               

                // && binds tighter than ||, so a finished result waits until there is no preview
                // or the old preview's level animation has ended with state -1.
                if (Preview == null || !Preview.LevelAnimationIsActive && Preview.LastWorldAnimationState == -1)
                {
                    // The selection moved while loading, so this result is discarded and the
                    // current selection is loaded instead.
                    if (PreviewLevel1 != ActiveControlIndex + 1)
                    {
                        PreviewScreen1.DisposePhysics();                        
                        PreviewThread1 = null;
                        PreviewScreen1 = null;
                        StartPreviewLoading();

                    }
                    else
                    {
                        if (Preview != null)
                        {
                            Preview.DisposePhysics();
                        }
                        Preview = PreviewScreen1;
                        // Clearing PreviewIsStarted lets the block below start the new preview's
                        // appearance once its level has loaded.
                        PreviewIsStarted = false;
                        CurrentPreviewLevel = PreviewLevel1;
                        PreviewThread1 = null;
                        PreviewScreen1 = null;
                        // Completes a launch requested before this preview was ready.
                        if (ExitScreenAfterLoadPreview)
                        {
                            Preview.SpawnIsActive = true;
                            Preview.DrawMenu = true;
                            Preview.UseTrasitionAlphaInMenu = true;
                            ScreenManager.AddScreen(Preview, ControllingPlayer, false);
                           ExitScreen();
                        }
                    }                    
                }

            }
           

            if (Preview != null && !coveredByOtherScreen)
            {
                // Appearance starts once per preview. With only level 1 unlocked, the game
                // launches immediately and DrawGUI hides the buttons.
                if (Preview.LevelIsLoaded && !PreviewIsStarted)
                {
                    Preview.StartWorldApperance();
                    PreviewIsStarted = true;
                    if (MainComponents.Settings.UserSettings.MaxLevel == 1)
                    {
                        LaunchGame();
                    }
                }
                // The preview is updated only while this menu is not covered by another screen.
                Preview.Update(game_time, otherScreenHasFocus, coveredByOtherScreen);
            }            
        
            UpdateTime.Stop(game_time);

            Fps.Update(game_time);
            UpdateMusic();
        }

        private void UpdateMusic()
        {
            // While exiting by transition-off, other than through the back button, the music
            // volume follows TransitionAlpha.
            if (MainComponents.Settings.UserSettings.MusicOn && !ExitButtonPressed && ScreenState == ScreenState.TransitionOff && IsExiting)
            {
                Managers.SoundManager.SetVolume(TransitionAlpha);
            }
        }

        private void DrawTitle()
        {
            Fps.Draw();
        }
        private void DrawPreview(GameTime game_time)
        {

            // Drawn only after the preview has loaded and started and DelayPostion is 0.
            if (CurrentPreviewLevel>0 && Preview != null && Preview.LevelIsLoaded && DelayPostion == 0f && PreviewIsStarted)
            {                
                Preview.Draw(game_time);
            }
        }


        protected override void UpdateTitle(SpriteFont font)
        {
            base.UpdateTitle(font);
            float square = (float)Math.Pow(TransitionPosition, 2);
            this.TitleOrigin.X = 0;
            this.TitleOrigin.Y = 0;
            // The GUI shifts down by 100 times the squared TransitionPosition, so 0.5 gives 25
            // pixels and 1 gives 100.
            GUIManager.Position = new Vector2(GUIManager.Position.X, square * 100);
            
        }

        protected override void DrawGUI(SpriteBatch sprite_batch)
        {
            // Buttons are hidden when only level 1 is unlocked, since that case launches straight
            // away.
            if (MainComponents.Settings.UserSettings.MaxLevel != 1)
            {
                base.DrawGUI(sprite_batch);
            }
        }

        public override void Draw(GameTime game_time)
        {
            DrawTime.Start();
            // The preview is drawn before base.Draw, so anything the base draws appears on top of
            // it.
            DrawPreview(game_time);
            DrawTime.Stop(game_time);

            base.Draw(game_time);
        }
      
   
        #endregion
    }
}
