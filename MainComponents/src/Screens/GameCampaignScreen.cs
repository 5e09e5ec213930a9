/*
 * Runs one campaign level as a game screen. It owns a World, a Camera sized to that world, a
 * camera controller, a list of input handlers, and a background animation that can be created here
 * or shared with another screen. Activate wires world events and spawns the team once. Each Update
 * streams in pending level objects, advances the appear/disappear animation, and steps the world
 * only while the screen is active, fully shown and loaded; it also checks victory or defeat about
 * every 100 ms. HandleInput turns all input handlers' messages into world input, Draw renders
 * shadow, lit scene, bloom and HUD, and progress is saved through Settings.UserSettings.
 */
using System;
using GameStateManagement;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameBackground;
using Microsoft.Xna.Framework.Input;
using Utils;
using Input;
using Managers;
using MyGUI;
using MainComponents;
using GameEngine.DesktopGL.Utils;

namespace Screens
{
    /// <summary>
    /// A level screen whose progress, death streaks and achievements persist across instances
    /// through Settings.UserSettings and the static counters below.
    /// </summary>
    public class GameCampaignScreen : GameScreen
    {
        //game objects
        protected List<HandleInput> GameInput;
        /// <summary>
        /// Sized from the world's rows and columns in every public constructor; effect cameras are
        /// re-pointed at it on each view change and each draw.
        /// </summary>
        protected Camera MyCamera;
        /// <summary>
        /// Null only if no public constructor ran; HandleInput checks this before forwarding input.
        /// </summary>
        protected HandleCamera CameraController;

        /// <summary>
        /// Team ids the player controls, {1} by default. AddChacter and RemoveChacter replace the
        /// array instead of editing it in place. Mouse and touch input bind to Team[0], so the
        /// array must not be empty when controllers are built.
        /// </summary>
        public int[] Team;
        /// <summary>
        /// Campaign level index used for saved scores, unlocking the next level and choosing the
        /// final screen.
        /// </summary>
        public int Level;
        float WorldAnimationPostion = 1; //0 defined as postion of GUI objects (1 at the beginning), 1 definde as initial "hiding" visible state
        /// <summary>
        /// Length in milliseconds of one appear or disappear animation; the eased position reaches
        /// 0 once this much time has elapsed.
        /// </summary>
        float WorldAnimationTime = 1000;
        protected int Score, TotalScore, TotalScoreTime;                                //campaign
        protected int ScoreTime;                                                        //campaign - how long did we take to finish the game
        /// <summary>
        /// ScoreTime counts down from this value by whole elapsed seconds and is clamped at 0; for
        /// example, 125,000 ms of play gives 999 - 125 = 874.
        /// </summary>
        int MaxScoreTime = 999;
        /// <summary>
        /// Static, so the counts carry from one level screen to the next. DeathCounter grows each
        /// time a projectile of the player's team is destroyed. ZeroDeathLevelCounter counts
        /// consecutive levels won with no deaths.
        /// </summary>
        public static int DeathCounter, ZeroDeathLevelCounter;

        protected World MyWorld;
        protected BackgroundAnimation BkgAnimation;

        /// <summary>
        /// Frame-rate counter advanced once per Update and drawn with the HUD; its rate also feeds
        /// the debug info string.
        /// </summary>
        protected readonly SimpleFps Fps;
        /// <summary>
        /// UpdateTime covers the whole Update body. DrawTime covers the 3D passes and the composite
        /// but stops before input samples and the HUD are drawn.
        /// </summary>
        protected readonly TimeFps UpdateTime;
        protected readonly TimeFps DrawTime;

        float PauseAlpha;

        public bool DrawMenu;
        public bool DrawTouchControls;
        public bool Draw2Screen;
        public bool TopView;
        public bool DrawInput;
        protected bool DrawInfo;
        protected bool DrawUpdateFPS;
        protected bool DrawMenuButtons;
        protected bool DrawEneregyBar;

        /// <summary>
        /// Gates both respawning in SpawnCharacter and the play-time counting that drives
        /// ScoreTime.
        /// </summary>
        public bool SpawnIsActive = true;
        protected bool LoadObjectsFromCache = true;

        /// <summary>
        /// Direction of the most recently started world animation: 1 for appear, -1 for disappear.
        /// </summary>
        public int LastWorldAnimationState;
        /// <summary>
        /// 1 while appearing, -1 while disappearing, 0 when idle. The world is stepped only in
        /// state 0, and a finished disappearance stays at -1, so the world remains frozen until
        /// StartWorldApperance runs.
        /// </summary>
        int WorldAnimationState;
        float WorldAnimationElapsedTime;
        /// <summary>
        /// Stays false while objects are streamed in Update; LoadLevel sets it once
        /// World.LoadNextObjects returns false.
        /// </summary>
        public bool LevelIsLoaded = true;
        public bool UpdateBkgAnimation;
        public bool LoadObjectsInUpdate;
        public bool LevelAnimationIsActive;
        /// <summary>
        /// Milliseconds of play counted only while spawning is active and the world is being
        /// stepped; it is saved with the score and feeds ScoreTime.
        /// </summary>
        private int ElapsedGameTime;
        /// <summary>
        /// Once set, victory cannot fire again and own-team deaths are no longer counted, until
        /// KillProjectiles or Restart clears it.
        /// </summary>
        private bool ShowedVictoryScreen;
        /// <summary>
        /// Number of consecutive stop checks that found zero team energy; defeat needs two in a
        /// row.
        /// </summary>
        int ZeroEnergyCounter;
        /// <summary>
        /// Accumulates frame time so StopCondition runs only after more than 100 ms have passed.
        /// </summary>
        double ElapsedTimeStop;
        /// <summary>
        /// Ensures world event subscriptions, controllers and the first spawn happen only once,
        /// however many times Activate is called.
        /// </summary>
        bool IsActivated;
        bool IsGUIInitialized;
        protected bool ShowStory = true;
        public bool UseTrasitionAlphaInMenu;

        /// <summary>
        /// Snapshot taken when the last spawn-saving checkpoint was reached. After a defeat resets
        /// the world, these checkpoints are checked again so progress is not lost. A checkpoint
        /// checked by several team members appears once per member.
        /// </summary>
        private List<ObstacleCheckPoint> ActivatedCheckpoints = new List<ObstacleCheckPoint>();

        public GameScreen ParentMenuScreen;                                             //parent menu/screen is set so if transition off is called then the parent can transit on(enables smooth transitions which has no reason behind them apart of prettiness) 

        string LevelTitle;                                                              //campaign
        string LevelScore;                                                              //campaign
        string LevelScoreTime;                                                          //campaign
        Color TitleColor = new Color(255, 237, 197);                                    //campaign
        Vector2 TitleOrigin = new Vector2();                                            //campaign
        Vector2 TitleScoreOrigin = new Vector2();                                       //campaign
        Vector2 LevelIconPose;                                                          //campaign
        Vector2 ScoreIconPose;                                                          //campaign
        Vector2 ScoreStrPose;                                                           //campaign
        Vector2 DeathIconPose;                                                         //campaign
        Vector2 DeathStrPose;                                                          //campaign
        Vector2 TitleScorePose;                                                         //campaign
        Vector2 LevelTitlePose;                                                         //campaign
        Vector2 InfoPose;                                                               //campaign
        Vector2 ScorePoseOffset;                                                        //campaign
        Vector2 PauseBtPoseOffset;                                                      //campaign
        /// <summary>
        /// Recomputed in UpdateTitle so the score and death icons match the menu font's text
        /// height.
        /// </summary>
        float IconScale = 1f;
        float BkgCameraRows = 0, BkgCameraCols = 0;
        /// <summary>
        /// Respawn location after defeat; when it is null, characters are added at the world's
        /// default spawn.
        /// </summary>
        ObstacleCheckPoint LastCheckpoint;
        public delegate bool UnlockAchivement(string s);
        /// <summary>
        /// Optional static achievement hook; every call site tests it for null before calling.
        /// </summary>
        public static UnlockAchivement UnlockAchive;

        /// <summary>
        /// Elapsed milliseconds of the HUD fade-in, which runs only while UseTrasitionAlphaInMenu
        /// is set.
        /// </summary>
        float ElapsedTimeTransitionTitle;
        float TransitionTitleAlpha;
        float TransitionGamepadAlpha;

        /// <summary>
        /// Milliseconds into the music fade-in; while it is 0, the next fade-in step starts a
        /// track.
        /// </summary>
        double ElapsedMusicTime;

        /// <summary>
        /// Set by Restart; Update starts the appearance animation once the disappearance started by
        /// Restart is no longer active.
        /// </summary>
        bool IsRestarting;
        double ElapsedTimerUpdate;

        bool StepMode;
        bool update_game_world = true;
        /// <summary>
        /// Shared setup that every public constructor chains to. It loads the saved scores and sets
        /// HUD flags and offsets, but leaves the world, camera, controller and background to the
        /// caller.
        /// </summary>
        protected GameCampaignScreen(int level = 0)
        {
            //pose
            Vector2 PoseMargin = new Vector2(0);
            // On iOS phones the HUD moves 100 px inward horizontally: the score anchor shifts left
            // by 130 px (100 × 1.3) and the pause button shifts right by 100 px.
            if (Settings.Platform == "IOS" && Settings.Device == "Phone")
                PoseMargin = new Vector2(100, 0);
            ScorePoseOffset = new Vector2(-Settings.GUIButtonGap, Settings.GUIButtonGap) - PoseMargin * 1.3f;
            PauseBtPoseOffset = new Vector2(Settings.GUIButtonGap, Settings.GUIButtonGap) + PoseMargin;

            //initilize
            Team = new int[] { 1 };
            Level = level;
            ElapsedGameTime = 0;

            //transitions
            Score = Settings.UserSettings.GetLevelScore(Level);
            // Countdown starts full; UpdateGameWorld lowers it as play time passes.
            ScoreTime = MaxScoreTime;
            TotalScore = Settings.UserSettings.GetTotalScore();
            TotalScoreTime = Settings.UserSettings.GetTotalScoreTime();

            LevelTitle = Level.ToString();
            // The total score string drawn next to the death icon; it is refreshed after each
            // death from the saved total.
            LevelScore = TotalScore.ToString();

            TransitionWhenCovered = false;
            TransitionOnTime = TimeSpan.FromSeconds(2.0);
            TransitionOffTime = TimeSpan.FromSeconds(2.0);
            Draw2Screen = true;

            DrawMenu = true;
            DrawTouchControls = true;
            TopView = false;
            DrawInput = true;
            DrawInfo = true;
            DrawMenuButtons = true;
            DrawEneregyBar = true;
            DrawWhenHidden = true;

            // Created here, before any derived constructor body runs, so Update and Draw always
            // have timers to use.
            Fps = new SimpleFps();
            UpdateTime = new TimeFps();
            DrawTime = new TimeFps();
            GameInput = new List<HandleInput>();
            // Subscribed once per instance, since only constructors attach it.
            OnExit += GameCampaignScreen_OnExit;
        }

        /// <summary>
        /// Builds a fresh world for the level. This constructor leaves LoadObjectsInUpdate false
        /// and LevelIsLoaded true, so LoadLevel never calls LoadNextObjects for this screen.
        /// </summary>
        public GameCampaignScreen(int level, bool load_objects_in_update = true) : this(level)
        {
            MyWorld = new World(level, load_objects_in_update, true);
            MyCamera = new Camera(MyWorld.Rows, MyWorld.Cols);

            //input        
            CameraController = new HandleCamera(MyCamera);

            //background animation
            BkgAnimation = new BackgroundAnimation(MyCamera);

            // Background camera size captured at construction, before any appearance animation
            // resizes that camera.
            BkgCameraRows = BkgAnimation.MyCamera.Rows;
            BkgCameraCols = BkgAnimation.MyCamera.Cols;
        }

        /// <summary>
        /// A constructor for an empty world(for level editor) - a painter of sorts.
        /// </summary>
        public GameCampaignScreen(int rows, int cols) : this(0)
        {
            // Editor variant: an empty world of the given size, level 0, and its own background
            // animation.
            MyWorld = new World(rows, cols);
            MyCamera = new Camera(rows, cols);

            //input        
            CameraController = new HandleCamera(MyCamera);

            //background animation
            BkgAnimation = new BackgroundAnimation(MyCamera);

            BkgCameraRows = BkgAnimation.MyCamera.Rows;
            BkgCameraCols = BkgAnimation.MyCamera.Cols;
        }

        /// <summary>
        /// Copies the source screen's world through World's copy constructor and keeps its TopView
        /// setting. The camera, controller and background animation are new, and the level comes
        /// from the source.
        /// </summary>
        public GameCampaignScreen(GameCampaignScreen game_screen) : this(game_screen.Level)
        {
            TopView = game_screen.TopView;

            MyWorld = new World(game_screen.MyWorld);
            MyCamera = new Camera(MyWorld.Rows, MyWorld.Cols);

            //input        
            CameraController = new HandleCamera(MyCamera);

            //background animation
            BkgAnimation = new BackgroundAnimation(MyCamera);

            BkgCameraRows = BkgAnimation.MyCamera.Rows;
            BkgCameraCols = BkgAnimation.MyCamera.Cols;
        }

        /// <summary>
        /// This constructor "steals" a background animation from another screen(the currently active one).
        /// </summary>
        public GameCampaignScreen(int level, BackgroundAnimation bkg_anim, bool load_objects_in_update = true) : this(level)
        {
            //load level
            LoadObjectsInUpdate = load_objects_in_update;
            // When objects are streamed in Update, the world stays frozen until LoadLevel
            // finishes.
            LevelIsLoaded = !load_objects_in_update;
            MyWorld = new World(level, load_objects_in_update, true);
            MyCamera = new Camera(MyWorld.Rows, MyWorld.Cols);

            //input
            CameraController = new HandleCamera(MyCamera);

            //background animation
            BkgAnimation = bkg_anim;

            BkgCameraRows = BkgAnimation.MyCamera.Rows;
            BkgCameraCols = BkgAnimation.MyCamera.Cols;
        }

        public GameCampaignScreen(int level, GameCampaignScreen game_screen, bool load_objects_in_update = true) : this(level)
        {
            // Repeats what the chained constructor already set. This variant takes the background
            // animation from an existing screen instead of receiving it directly.
            Level = level;
            LoadObjectsInUpdate = load_objects_in_update;
            LevelIsLoaded = !load_objects_in_update;
            MyWorld = new World(level, load_objects_in_update, true);
            MyCamera = new Camera(MyWorld.Rows, MyWorld.Cols);

            //input
            CameraController = new HandleCamera(MyCamera);

            //background animation
            BkgAnimation = game_screen.BkgAnimation;

            BkgCameraRows = BkgAnimation.MyCamera.Rows;
            BkgCameraCols = BkgAnimation.MyCamera.Cols;
        }

        /// <summary>
        /// Restarts the appear animation from position 1; UpdateAnimationPostion eases it to 0 over
        /// WorldAnimationTime and then sets the state to 0 so the world can update.
        /// </summary>
        public void StartWorldApperance()
        {
            //rate animation
            WorldAnimationState = 1;
            WorldAnimationPostion = 1;
            WorldAnimationElapsedTime = 0;
            LevelAnimationIsActive = true;
            LastWorldAnimationState = 1;
        }

        /// <summary>
        /// Starts a fresh disappearance only when none is running. If an appearance is still in
        /// progress, the elapsed time is mirrored instead; for example, 300 ms into a 1000 ms
        /// appearance becomes 700 ms, so the disappearance takes 300 ms. A disappearance already in
        /// progress is left alone.
        /// </summary>
        public void StartWorldDisappearance()
        {
            if (WorldAnimationState != -1 && !LevelAnimationIsActive)
            {
                //rate animation
                WorldAnimationPostion = 1;
                WorldAnimationElapsedTime = 0;
                LevelAnimationIsActive = true;
                WorldAnimationState = -1;
                LastWorldAnimationState = -1;
            }
            else
            {
                //swithch from apperance to disapperance - so just switch
                if (WorldAnimationState == 1)
                {
                    WorldAnimationElapsedTime = WorldAnimationTime - WorldAnimationElapsedTime;
                    LevelAnimationIsActive = true;
                    WorldAnimationState = -1;
                    LastWorldAnimationState = -1;
                }
            }
        }

        /// <summary>
        /// Resets the world and then respawns any team member whose energy is zero.
        /// </summary>
        public void Reload()
        {
            MyWorld.Reset();
            SpawnCharacter();
        }

        /// <summary>
        /// Clears the death flash, hides the level, and makes the parent menu draw and transition
        /// back on before the base class removes this screen.
        /// </summary>
        protected override void OnExitScreen()
        {
            BkgAnimation.RestoreFlashDeath();
            StartWorldDisappearance();
            if (ParentMenuScreen != null)
            {
                ParentMenuScreen.DrawWhenHidden = true;
                ParentMenuScreen.SetScreenStateTransitionOn();
            }

            base.OnExitScreen();
        }

        private void GameCampaignScreen_OnExit(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The world's background is applied on every activation, including when the instance is
        /// preserved. UI setup has its own guard, and world wiring runs only on the first
        /// activation, so events are never subscribed twice.
        /// </summary>
        public override void Activate(bool instancePreserved)
        {
            BkgAnimation.SetNewBkg(MyWorld.BackgroundInd);
            if (instancePreserved)
                return;

            //game stuff
            InitilizeUI();
            if (!IsActivated)
            {
                ActivateWorld();
                HoockToWorldEvents();
                InitilizeGameControllers();
                SpawnCharacter();

                OnTransitionOffDone += new EventHandler<EventArgs>(GameCampaignScreen_OnTransitionOffDone);
                IsActivated = true;
            }
        }
        /// <summary>
        /// Recomputes every HUD position on each draw. The vertical slide is (1 -
        /// TransitionTitleAlpha)² × 100 px; for example, alpha 0.5 places the HUD 25 px higher.
        /// During transition off it uses TransitionPosition² instead. The slide applies only while
        /// UseTrasitionAlphaInMenu is set; otherwise TransitionAxisY is 0 and the HUD stays at its
        /// offset.
        /// </summary>
        void UpdateTitle(SpriteFont font)
        {
            float TransitionPosAbsolut = (float)Math.Pow(1 - TransitionTitleAlpha, 2);

            float TransitionGamepad = (float)Math.Pow(TransitionGamepadAlpha, 2);
            if (ScreenState == ScreenState.TransitionOff)
            {
                TransitionPosAbsolut = (float)Math.Pow(TransitionPosition, 2);
                TransitionGamepad = (float)Math.Pow(1 - TransitionGamepadAlpha, 6);
            }
                

            // Input-handler visuals fade with the squared gamepad alpha, or with the sixth power
            // of its complement during transition off, scaled by the screen's transition alpha.
            foreach (HandleInput ip in GameInput)
            {
                ip.TransitionAlpha = TransitionGamepad * TransitionAlpha;
            }

            //score
            float pose_vertical_offset = 12;
            float pose_title_offset = 7;
            float margin = 10;
            float TransitionAxisY = 0;
            if (UseTrasitionAlphaInMenu)
                TransitionAxisY = 1;

            Vector2 MyString = font.MeasureString(LevelScore);

            // Fits the icon to the text height less 19 px of offsets; for example, a 60 px string
            // and an 82 px icon give (60 - 12 - 7) / 82 = 0.5.
            IconScale = (MyString.Y - pose_vertical_offset - pose_title_offset) / GraphicManager.ScoreIcon.Height;

            // Right-aligns the total-score string: screen width minus string width, plus the
            // negative gap offset.
            DeathStrPose.X = GraphicManager.Width - MyString.X + ScorePoseOffset.X;
            DeathStrPose.Y = (-TransitionAxisY * TransitionPosAbsolut * 100) - pose_vertical_offset + ScorePoseOffset.Y;

            //info
            Vector2 MyString2 = font.MeasureString(GetInfo());
            // Centres the info string horizontally; the score icon and countdown are placed
            // relative to it.
            InfoPose.X = (GraphicManager.Width / 2) - (MyString2.X / 2);
            InfoPose.Y = (-TransitionAxisY * TransitionPosAbsolut * 100) - pose_vertical_offset + ScorePoseOffset.Y;

            //score for all levels
            //icon
            ScoreIconPose.X = (GraphicManager.Width / 2) - (MyString2.X / 2) - GraphicManager.ScoreIcon.Width * IconScale / 2 - margin / 2;
            ScoreIconPose.Y = (-TransitionAxisY * TransitionPosAbsolut * 100) + ScorePoseOffset.Y;
            //str
            ScoreStrPose.X = ScoreIconPose.X + (GraphicManager.ScoreIcon.Width * IconScale) + margin;
            ScoreStrPose.Y = (-TransitionAxisY * TransitionPosAbsolut * 100) - pose_vertical_offset + ScorePoseOffset.Y;

            //death counter
            //icon
            DeathIconPose.X = DeathStrPose.X - GraphicManager.DeathIcon.Width * IconScale - margin;
            DeathIconPose.Y = (-TransitionAxisY * TransitionPosAbsolut * 100) + ScorePoseOffset.Y;

            // Moves the GUI layer, and with it the pause button, by the same vertical slide as the
            // HUD.
            GUIManager.Position = new Vector2(GUIManager.Position.X, (-TransitionAxisY * TransitionPosAbsolut * 100) + PauseBtPoseOffset.Y);
        }

        /// <summary>
        /// Activates the world first, then the camera in top or side view, then the background
        /// animation.
        /// </summary>
        protected void ActivateWorld()
        {
            MyWorld.Activate();
            MyCamera.Activate(TopView);
            BkgAnimation.Activate();
        }

        /// <summary>
        /// Runs only once per instance, guarded by IsActivated in Activate, so each handler is
        /// attached a single time.
        /// </summary>
        protected void HoockToWorldEvents()
        {
            MyCamera.OnViewChange += OnCameraViewChange;
            MyWorld.OnCheckpointActivation += new EventHandler<EventArgs>(GameCampaignScreen_OnCheckPointActiation);
            MyWorld.OnProjectileDestruction += new EventHandler<ProjectileManagerArgs>(GameCampaignScreen_OnProjectileDestruction);
        }

        /// <summary>
        /// Expects BaseObjectArgs whose GameObject is an ObstacleCheckPoint. Only checkpoints
        /// marked to save the spawn location become the respawn point and trigger a fresh snapshot
        /// of every checkpoint that any team member has checked.
        /// </summary>
        private void GameCampaignScreen_OnCheckPointActiation(object sender, EventArgs e)
        {
            if (((e as BaseObjectArgs).GameObject as ObstacleCheckPoint).SaveSpawnLocation)
            {
                LastCheckpoint = (e as BaseObjectArgs).GameObject as ObstacleCheckPoint;
                ActivatedCheckpoints = new List<ObstacleCheckPoint>();
                foreach (ObstacleCheckPoint op in MyWorld.Checkpoints())
                    foreach (int team in Team)
                        if (op.IsChecked(team))
                            ActivatedCheckpoints.Add(op);
            }

            // Checks the saved lifetime checkpoint total, not just this level's, and is skipped in
            // the editor.
            if (UnlockAchive != null && !Settings.Editor && Settings.UserSettings.GetTotalCheckpoints() > 1000)
                UnlockAchive(Settings.Achievement.GetAchivementId(7 - 1));

            BkgAnimation.StartFlashCheckpoint();

            if (Settings.UserSettings.SoundOn)
                SoundManager.CheckpointSound.Play();
        }

        /// <summary>
        /// Counts a death only when the destroyed projectile belongs to one of the player's teams
        /// and no victory has been shown yet.
        /// </summary>
        private void GameCampaignScreen_OnProjectileDestruction(object sender, EventArgs e)
        {
            if (ShowedVictoryScreen)
                return;
            int proj_team = (int)(e as ProjectileManagerArgs).Projectile.Team;

            if (Array.Exists(Team, element => element == proj_team))
            {
                DeathCounter++;
                Score++;
                if (!Settings.DebugModeIsOn)
                {
                    // Saves the raised count right away, passing -1 where the victory path passes
                    // ScoreTime, unless debug mode is on.
                    Settings.UserSettings.Update(Level, Score, -1, ElapsedGameTime, MyWorld.CheckpointsChecked(Team), 0);
                    Settings.UserSettings.Save();
                }

                if (UnlockAchive != null && Score > 1000 && !Settings.Editor)
                    UnlockAchive(Settings.Achievement.GetAchivementId(6 - 1));

                // Refreshes the totals from the saved settings so the HUD string shows the value
                // just stored.
                TotalScore = Settings.UserSettings.GetTotalScore();
                TotalScoreTime = Settings.UserSettings.GetTotalScoreTime();

                LevelScore = TotalScore.ToString();

                BkgAnimation.StartFlashDeath();
                if (Settings.UserSettings.SoundOn)
                    SoundManager.DeathSound.Play();
            }
        }

        /// <summary>
        /// Keeps lighting and shadow effects aimed at the same view as the game camera.
        /// </summary>
        private void OnCameraViewChange(object sender, EventArgs e)
        {
            EffectsManager.SetLightingCamera(MyCamera);
            EffectsManager.SetShadowCamera(MyCamera);
        }

        /// <summary>
        /// Returns false if the team is already present. Otherwise it appends the team to a copy of
        /// the array, for example {1} plus 3 gives {1, 3}, and spawns it; SpawnCharacter adds only
        /// members with zero energy, so existing characters are left as they are.
        /// </summary>
        public bool AddChacter(int team)
        {
            if (Array.Exists(Team, x => x == team))
                return false;

            int[] temp = new int[Team.Length + 1];
            for (int i = 0; i < Team.Length; i++)
                temp[i] = Team[i];
            temp[temp.Length - 1] = team;

            Team = temp;
            SpawnCharacter();

            return true;
        }

        /// <summary>
        /// Returns false if the team is absent. Otherwise it keeps every other entry in order and
        /// then destroys that team's character.
        /// </summary>
        public bool RemoveChacter(int team)
        {
            if (!Array.Exists(Team, x => x == team))
                return false;

            List<int> temp = new List<int>();
            for (int i = 0; i < Team.Length; i++)
                if (Team[i] != team)
                    temp.Add(Team[i]);

            Team = temp.ToArray();
            DestroyCharacter(team);
            return true;
        }

        /// <summary>
        /// Clears the list first so a second call does not add duplicate handlers. User handlers
        /// are added before bot handlers, and HandleInput relies on this order when it picks which
        /// handler draws its input.
        /// </summary>
        protected virtual void InitilizeGameControllers()
        {
            GameInput.Clear();
            SetUserInput(GameInput);
            SetBotInput(GameInput);
        }

        /// <summary>
        /// Adds a handler for each input type enabled in Settings.Input.
        /// </summary>
        protected virtual void SetUserInput(List<HandleInput> GameInput)
        {
            //mouse key            
            if (Settings.Input.Contains(UserInput.Mouse))
                GameInput.Add(new HandleMouseInput(this, MyWorld, MyCamera, Team[0]));

            //game pdd
            if (Settings.Input.Contains(UserInput.GamePad))
            {
                // Four gamepad handlers are added whenever gamepad input is enabled, whether or
                // not that many pads exist.
                GameInput.Add(new HandleGamePadInput(this, MyWorld, MyCamera, 1, 0));
                GameInput.Add(new HandleGamePadInput(this, MyWorld, MyCamera, 2, 1));
                GameInput.Add(new HandleGamePadInput(this, MyWorld, MyCamera, 3, 2));
                GameInput.Add(new HandleGamePadInput(this, MyWorld, MyCamera, 4, 3));
            }

            //touch
            if (Settings.Input.Contains(UserInput.Touch))
            {
                GameInput.Add(new HandleTouchInput(MyWorld, MyCamera, Team[0]));
            }
        }

        /// <summary>
        /// Empty here; derived screens add computer-controlled handlers after the user handlers.
        /// </summary>
        protected virtual void SetBotInput(List<HandleInput> GameInput)
        {
        }

        protected virtual void InitilizeUI()
        {
            InitMenuButtons();
        }

        /// <summary>
        /// Builds the pause button once. It is 50 px on desktop, 100 px on iOS or Android phones,
        /// and 75 px on other iOS or Android devices, and is placed at the pause offset. The cursor
        /// mode is then set from the current mouse state.
        /// </summary>
        protected virtual void InitMenuButtons()
        {
            if (IsGUIInitialized)
                return;

            int GUIButtonSize = 50;

            if (Settings.Platform == "IOS"|| Settings.Platform == "ANDROID")
                if (Settings.Device == "Phone")
                {
                    GUIButtonSize = 100;
                }
                else
                    GUIButtonSize = 75;
            

            Button pause_button = new Button("pause", "", new Rectangle((int)PauseBtPoseOffset.X, (int)PauseBtPoseOffset.Y , GUIButtonSize, GUIButtonSize), GraphicManager.GUIButtonPause);
            pause_button.InactiveColor = Color.White;
            pause_button.onClick += new EHandler(PauseButtonClicked);
            pause_button.onClick += new EHandler(PlaySelectSound);
            pause_button.onMouseEnter += new EHandler(OnActivation);
            pause_button.onMouseLeave += new EHandler(OnDesActivation);
            GUIManager.AddControl(pause_button);

            IsGUIInitialized = true;
            if (IsMouseOn())
                SetMouseOn();
            else
                SetMouseOff();

        }

        /// <summary>
        /// Gives focus to the control under the mouse after clearing focus and hover on all
        /// controls, so only one control appears focused.
        /// </summary>
        protected virtual void OnActivation(Control sender)
        {
            foreach (Control c in GUIManager.Controls)
            {
                c.Focus = false;
                c.MouseOver = false;
            }
            sender.Focus = true;
        }

        /// <summary>
        /// Clears both focus and hover so the button returns to its inactive look.
        /// </summary>
        protected virtual void OnDesActivation(Control sender)
        {
            sender.Focus = false;
            sender.MouseOver = false;            
        }

        private void PauseButtonClicked(Control sender)
        {
            ShowPauseScreen(ControllingPlayer);
        }

        /// <summary>
        /// Does nothing when the screen has no controlling player; otherwise it pushes a pause
        /// screen for the given player.
        /// </summary>
        public virtual void ShowPauseScreen(PlayerIndex? player_index)
        {
            if (ControllingPlayer != null)
                ScreenManager.AddScreen(new PauseScreen(this), player_index, false, true);
        }

        /// <summary>
        /// Keeps the world's stored index and the displayed background in step.
        /// </summary>
        public void SetBackgroundInd(int bkg_ind)
        {
            MyWorld.BackgroundInd = bkg_ind;
            BkgAnimation.SetNewBkg(bkg_ind);
        }

        /// <summary>
        /// Saves the win and unlocks the next level. The loop runs at most once: level 4 with
        /// LevelMax 10 creates an empty record for level 5, while the last level runs it zero
        /// times. Nothing is saved in debug mode.
        /// </summary>
        protected virtual void ShowVictoryScreen()
        {
            if (!Settings.DebugModeIsOn)
            {
                Settings.UserSettings.Update(Level, Score, ScoreTime, ElapsedGameTime, MyWorld.CheckpointsChecked(Team), ElapsedGameTime);
                for (int i = Level + 1; i <= Math.Min(Level + 1, Settings.LevelMax); i++)
                    Settings.UserSettings.Update(i, 0, 0, 0, 0, 0);
                Settings.UserSettings.Save();
            }

            if (Settings.UserSettings.SoundOn)
                SoundManager.WinSound.Play();

            //achievements
            if (!Settings.DebugModeIsOn && UnlockAchive != null && Settings.UserSettings.GetTotalScoreTime() > 10000)
                UnlockAchive(Settings.Achievement.GetAchivementId(12));

            // A win with no deaths extends the zero-death streak, and only the highest tier
            // reached is unlocked; any win with deaths resets both static counters.
            if (DeathCounter == 0)
            {
                ZeroDeathLevelCounter++;
                if (UnlockAchive != null && !Settings.DebugModeIsOn)
                {
                    const int Zeros5 = 5;
                    const int Zeros3 = 3;
                    const int Zeros2 = 2;

                    if (ZeroDeathLevelCounter >= Zeros5)
                        UnlockAchive(Settings.Achievement.GetAchivementId(4));
                    else if (ZeroDeathLevelCounter >= Zeros3)
                        UnlockAchive(Settings.Achievement.GetAchivementId(3));
                    else if (ZeroDeathLevelCounter >= Zeros2)
                        UnlockAchive(Settings.Achievement.GetAchivementId(2));
                    else if (ZeroDeathLevelCounter >= 1)
                        UnlockAchive(Settings.Achievement.GetAchivementId(1));
                }
            }
            else
                ResetDeathCounters();

            // After the last level, the final screen is added and then the story screen on top of
            // it. Each low-total-score check is independent, so a total below 100 unlocks all
            // three awards.
            if (Level + 1 > Settings.LevelMax)
            {
                ScreenManager.AddScreen(new FinalCampaignScreen(this), ControllingPlayer, false, true);
                ScreenManager.AddScreen(new StoryScreen(this, 1), ControllingPlayer, false, true);
                BkgAnimation.SetNewBkg(Settings.BackgroundsIndFin);
                if (UnlockAchive != null && !Settings.DebugModeIsOn)
                {
                    UnlockAchive(Settings.Achievement.GetAchivementId(9 - 1));
                    if (Settings.UserSettings.GetTotalScore() < 100)
                        UnlockAchive(Settings.Achievement.GetAchivementId(12 - 1));
                    if (Settings.UserSettings.GetTotalScore() < 500)
                        UnlockAchive(Settings.Achievement.GetAchivementId(11 - 1));
                    if (Settings.UserSettings.GetTotalScore() < 1000)
                        UnlockAchive(Settings.Achievement.GetAchivementId(10 - 1));
                }
            }
            else
            {
                //achievements
                if (UnlockAchive != null && !Settings.DebugModeIsOn && Level + 1 > Settings.TotalCampaignLevels / 2)
                    UnlockAchive(Settings.Achievement.GetAchivementId(8 - 1));
                ScreenManager.AddScreen(new VictoryCampaignScreen(this), ControllingPlayer, false, true);
            }

            // Blocks repeat victories and death counting until the flag is cleared.
            ShowedVictoryScreen = true;
        }
        /// <summary>
        /// No screen is shown on defeat. The world is reset, the snapshot of checkpoints is checked
        /// again for every team member, and characters respawn at the last spawn-saving checkpoint
        /// if there is one.
        /// </summary>
        protected virtual void ShowDefeateScreen()
        {
            MyWorld.Reset();

            //check all checked checkpoints
            foreach (ObstacleCheckPoint ocp in ActivatedCheckpoints)
                foreach (int i in Team)
                    ocp.Check(true, i);
            SpawnCharacter();
        }

        public void DisposePhysics()
        {
            MyWorld.DisposePhysics();
        }

        public override void Deactivate()
        {
            base.Deactivate();
        }

        public override void Unload()
        {
        }

        /// <summary>
        /// Streams one batch of level objects per Update call until the world reports none remain,
        /// then marks the level loaded so the world can start updating.
        /// </summary>
        private void LoadLevel()
        {
            if (LoadObjectsInUpdate)
                if (!MyWorld.LoadNextObjects())
                {
                    LoadObjectsInUpdate = false;
                    LevelIsLoaded = true;
                }
        }

        /// <summary>
        /// The ratio is clamped to 1 and fed to the easing function as 1 - ratio, so the position
        /// moves from 1 toward 0; for example, 500 ms into a 1000 ms run gives ratio 0.5.
        /// </summary>
        private void UpdateAnimationPostion(GameTime game_time)
        {
            if (WorldAnimationState != 0)
            {
                WorldAnimationElapsedTime += (float)game_time.ElapsedGameTime.TotalMilliseconds;
                float ratio = Math.Min(WorldAnimationElapsedTime, WorldAnimationTime) / WorldAnimationTime;
                WorldAnimationPostion = Easing.InOutSine(1 - ratio, 0, 1, 1);
            }

            //appear
            if (WorldAnimationState == 1)
            {
                // Reaching 0 ends the appearance: the state becomes idle, the world can update,
                // and the init animation is skipped on this final frame.
                if (WorldAnimationPostion <= 0)
                {
                    WorldAnimationState = 0;
                    WorldAnimationPostion = 0;
                    WorldAnimationElapsedTime = WorldAnimationTime;
                    LevelAnimationIsActive = false;
                }
                if (LevelAnimationIsActive)
                    UpdateInitAnimation();
            }
            //disappear
            else if (WorldAnimationState == -1)
            {
                // The end of a disappearance leaves the state at -1, so the world stays frozen
                // until an appearance is started.
                if (WorldAnimationPostion <= 0)
                {
                    WorldAnimationPostion = 0;
                    WorldAnimationElapsedTime = WorldAnimationTime;
                    LevelAnimationIsActive = false;
                }
                if (LevelAnimationIsActive)
                    UpdateFinalAnimation();
            }
        }

        /// <summary>
        /// The order matters. The story screen is shown once when only the first level has been
        /// reached. A pending restart becomes an appearance after the disappearance finishes.
        /// Loading, base transitions and the animation run before the world is stepped, and the
        /// overlay check can open the pause screen last.
        /// </summary>
        public override void Update(GameTime game_time, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (ShowStory && Settings.UserSettings.MaxLevel == 1)
            {
                ScreenManager.AddScreen(new StoryScreen(this, 0), ControllingPlayer, false, true);
                ShowStory = false;
            }

            if (IsRestarting && !LevelAnimationIsActive)
            {
                StartWorldApperance();
                IsRestarting = false;
            }

            UpdateTime.Start();
            // The background animation is skipped while another screen has focus or when this
            // screen does not own its update.
            if (UpdateBkgAnimation && !otherScreenHasFocus)
                BkgAnimation.Update(game_time);            

            LoadLevel();
            base.Update(game_time, otherScreenHasFocus, coveredByOtherScreen);

            UpdateAnimationPostion(game_time);
            UpdatePauseAlpha(coveredByOtherScreen);
            UpdateGameWorld(game_time);

            UpdateTime.Stop(game_time);
            Fps.Update(game_time);

            UpdateMusic(game_time);

            if (!coveredByOtherScreen && Settings.OverlayActive)
                ShowPauseScreen(ControllingPlayer);
        }

        /// <summary>
        /// Fade-in starts a track only while ElapsedMusicTime is 0, then raises the volume linearly
        /// over 1000 ms; for example, 250 ms gives volume 0.25. Any finished track is followed by
        /// the next one, and during fade-out the volume follows TransitionAlpha.
        /// </summary>
        private void UpdateMusic(GameTime game_time)
        {
            //music
            if (FadeInMusic)
            {
                if (ElapsedMusicTime == 0 && Settings.UserSettings.MusicOn)
                {
                    if (Settings.UserSettings.MaxLevel == 1)
                        SoundManager.PlayTrack("track1", false);
                    else                    
                        SoundManager.PlayNextTrack();                    
                }
                ElapsedMusicTime += game_time.ElapsedGameTime.Milliseconds;
                SoundManager.SetVolume((float)Math.Min(1.0, ElapsedMusicTime / 1000.0));

                if (ElapsedMusicTime >= 1000)
                    FadeInMusic = false;
            }

            //repeat when track is finished
            if (Settings.UserSettings.MusicOn && !SoundManager.IsPlaying())
                SoundManager.PlayNextTrack();

            //stop before transition off music
            if (FadeOutMusic)
            {
                SoundManager.SetVolume(TransitionAlpha);
            }
        }

        /// <summary>
        /// Passes appearance progress (1 - position) to the world. When the background camera's
        /// size differs from the level camera's, it blends between them; for example, 20 and 10
        /// rows at position 0.25 give 0.25×20 + 0.75×10 = 12.5 rows.
        /// </summary>
        public void UpdateInitAnimation()
        {
            //interpolate between camera bkgs
            MyWorld.UpdateInitAnimation(1 - WorldAnimationPostion);

            float cam_rows, cam_cols;

            cam_rows = 0;
            cam_cols = 0;
            if (BkgAnimation.MyCamera.Rows != MyCamera.Rows ||
                BkgAnimation.MyCamera.Cols != MyCamera.Cols)
            {
                cam_rows = WorldAnimationPostion * BkgAnimation.MyCamera.Rows + (1 - WorldAnimationPostion) * MyCamera.Rows;
                cam_cols = WorldAnimationPostion * BkgAnimation.MyCamera.Cols + (1 - WorldAnimationPostion) * MyCamera.Cols;

                BkgAnimation.MyCamera.UpdateWorldSize(cam_rows, cam_cols);
                BkgAnimation.MyCamera.UpdateCameraView();
                MyCamera.UpdateCameraView();
            }
        }
        /// <summary>
        /// Passes disappearance progress (1 - position) to the world.
        /// </summary>
        public void UpdateFinalAnimation()
        {
            MyWorld.UpdateFinalAnimation(1 - WorldAnimationPostion);
        }

        /// <summary>
        /// Resets the world and allows victory and death counting again.
        /// </summary>
        public void KillProjectiles()
        {
            MyWorld.Reset();
            ShowedVictoryScreen = false;
        }

        public static void ResetDeathCounters()
        {
            DeathCounter = 0;
            ZeroDeathLevelCounter = 0;
        }

        /// <summary>
        /// Clears deaths, play time and checkpoint progress, restarts the world, and hides it.
        /// Update then starts the appearance once the disappearance is no longer active.
        /// </summary>
        public void Restart()
        {
            ResetDeathCounters();
            ElapsedGameTime = 0;

            ActivatedCheckpoints = new List<ObstacleCheckPoint>();
            LastCheckpoint = null;
            
            MyWorld.Restart();
            StartWorldDisappearance();  //hide level (rate animation)
            IsRestarting = true;
            ShowedVictoryScreen = false;
        }

        public void CheckAllCheckpoint()
        {
            MyWorld.CheckAllCheckpoint(Team);
        }

        /// <summary>
        /// Hands the music fade-in back to the parent screen when this screen faded its music out.
        /// </summary>
        private void GameCampaignScreen_OnTransitionOffDone(object sender, EventArgs e)
        {
            if (FadeOutMusic && ParentMenuScreen != null)
                ParentMenuScreen.FadeInMusic = true;
        }

        public void RemovePhysicalObjects()
        {
            MyWorld.RemovePhysicalObjects();
        }

        /// <summary>
        /// Runs only from UpdateGameWorld. Both alphas rise linearly over TransitionOnTime; for
        /// example, 500 ms of a 2 s transition gives 0.25. At the end both are 1 and the transition
        /// flag is cleared. With the flag off, the gamepad alpha is held at 1.
        /// </summary>
        private void UpdateTitleTransition(GameTime game_time)
        {
            if (UseTrasitionAlphaInMenu)
            {
                ElapsedTimeTransitionTitle += (float)game_time.ElapsedGameTime.TotalMilliseconds;
                TransitionTitleAlpha = ElapsedTimeTransitionTitle / (float)TransitionOnTime.TotalMilliseconds;
                TransitionGamepadAlpha = ElapsedTimeTransitionTitle / (float)TransitionOnTime.TotalMilliseconds;

                if (ElapsedTimeTransitionTitle >= TransitionOnTime.TotalMilliseconds)
                {
                    ElapsedTimeTransitionTitle = (float)TransitionOnTime.TotalMilliseconds;
                    TransitionTitleAlpha = 1;
                    TransitionGamepadAlpha = 1;
                    ElapsedTimeTransitionTitle = 0;
                    UseTrasitionAlphaInMenu = false;
                }
            }
            else
                TransitionGamepadAlpha = 1;
        }

        /// <summary>
        /// Checks end conditions only after more than 100 ms have built up and only once object
        /// streaming has finished.
        /// </summary>
        private void CheckStopCondition(GameTime game_time)
        {                      
            ElapsedTimeStop += game_time.ElapsedGameTime.TotalMilliseconds;
            if (!LoadObjectsInUpdate && ElapsedTimeStop > 100)
            {
                StopCondition(MyWorld.MyTime);
                ElapsedTimeStop = 0;
            }
        }

        /// <summary>
        /// The world steps only when the screen is active and has focus, no world animation is
        /// running, and the level is fully loaded.
        /// </summary>
        protected virtual void UpdateGameWorld(GameTime game_time)
        {
            if (ScreenState == ScreenState.Active && IsActive && WorldAnimationState == 0 && LevelIsLoaded)
            {
                UpdateTitleTransition(game_time);
                MyWorld.Update(game_time);
                if (!StepMode)
                    update_game_world = false;
                CheckStopCondition(game_time);
                if (SpawnIsActive)
                {
                    ElapsedGameTime += game_time.ElapsedGameTime.Milliseconds;
                    // ElapsedGameTime / 1000 is integer division, so the countdown falls in whole
                    // seconds.
                    ScoreTime = Math.Max(0, MaxScoreTime - ElapsedGameTime / 1000);
                }
            }
        }

        /// <summary>
        /// Defeat needs two consecutive checks with zero energy, roughly 200 ms apart, and any
        /// other check resets the counter. Victory is tested only when the team is not defeated.
        /// </summary>
        protected virtual void StopCondition(MyGameTime game_time)
        {           
            //cheking what is happening to the end                
            if (DefeatCodition())
            {
                ZeroEnergyCounter++;
                if (ZeroEnergyCounter > 1)
                {
                    ShowDefeateScreen();
                    ZeroEnergyCounter = 0;
                }
            }
            else
            {
                if (VictoryCodition())
                {
                    ShowVictoryScreen();
                }
                ZeroEnergyCounter = 0;
            }
        }

        /// <summary>
        /// True when every checkpoint in the world is checked by the team, but only before the
        /// first victory screen.
        /// </summary>
        protected virtual bool VictoryCodition()
        {
            if (MyWorld.CheckpointsNb() == MyWorld.CheckpointsChecked(Team) && !ShowedVictoryScreen)
                return true;
            return false;
        }

        /// <summary>
        /// Uses the combined energy of all team members, so one surviving member prevents defeat.
        /// </summary>
        protected virtual bool DefeatCodition()
        {
            if (MyWorld.TotalTeamEnergy(Team) == 0)
                return true;
            return false;
        }

        /// <summary>
        /// Adds only team members whose energy is zero, at the last spawn-saving checkpoint's grid
        /// position or at the default spawn.
        /// </summary>
        protected virtual void SpawnCharacter()
        {
            if (SpawnIsActive)
            {
                if (LastCheckpoint != null)
                {
                    foreach (int team_member in Team)
                        if (MyWorld.TotalTeamEnergy(team_member) == 0)
                            MyWorld.AddCharacterAtLoaction(LastCheckpoint.GridPosition, team_member);
                }
                else
                {
                    foreach (int team_member in Team)
                        if (MyWorld.TotalTeamEnergy(team_member) == 0)
                            MyWorld.AddCharacter(team_member);
                }
            }
        }

        protected virtual void DestroyCharacter(int team)
        {
            MyWorld.KillProjectiles(team);
        }

        /// <summary>
        /// Moves 1/32 per update toward 1 while covered and toward 0 otherwise, so a full fade
        /// takes 32 updates.
        /// </summary>
        protected void UpdatePauseAlpha(bool coveredByOtherScreen)
        {
            if (coveredByOtherScreen)
                PauseAlpha = Math.Min(PauseAlpha + 1f / 32, 1);
            else
                PauseAlpha = Math.Max(PauseAlpha - 1f / 32, 0);
        }

        /// <summary>
        /// ControllingPlayer must be set, since its value indexes the gamepad states. Escape and
        /// the gamepad B, Back and Start buttons open the pause screen on release: the key or
        /// button is up now and was down in the previous state.
        /// </summary>
        public override void HandleInput(GameTime game_time, InputState input)
        {
            base.HandleInput(game_time, input);
            if (CameraController != null)
                CameraController.HandleInput(game_time, input);

            KeyboardState keyboardState = input.CurrentKeyboardStates;
            if (keyboardState.IsKeyUp(Keys.Escape))
            {
                keyboardState = input.PreviousKeyboardStates;
                if (keyboardState.IsKeyDown(Keys.Escape))
                    ShowPauseScreen(ControllingPlayer);
            }

            int player_index = (int)ControllingPlayer.Value;
            if (input.CurrentGamePadStates[player_index].Buttons.B == ButtonState.Released &&
                input.PreviousGamePadStates[player_index].Buttons.B == ButtonState.Pressed ||
                input.CurrentGamePadStates[player_index].Buttons.Back == ButtonState.Released &&
                input.PreviousGamePadStates[player_index].Buttons.Back == ButtonState.Pressed ||
                input.CurrentGamePadStates[player_index].Buttons.Start == ButtonState.Released &&
                input.PreviousGamePadStates[player_index].Buttons.Start == ButtonState.Pressed)
            {
                ShowPauseScreen((PlayerIndex)player_index);
            }

            // Input over a GUI control, such as the pause button, does not reach the world.
            if (GUIManager.MouseOverChild) return;

            if (ScreenState == ScreenState.Active)
            {
                //update world - take input from input interfaces
                List<BaseMessage> Messages = new List<BaseMessage>();

                int i = 0;
                int input_mouse_ind = -1;
                // Collects messages from every handler in list order and remembers the last
                // user-type handler that produced any.
                foreach (HandleInput ip in GameInput)
                {
                    List<BaseMessage> messages = ip.Update(MyWorld.MyTime, input);
                    Messages.AddRange(messages);

                    if (messages.Count > 0)
                        if (ip is HandleMouseInput ||
                            ip is HandleGamePadInput ||
                            ip is HandleTouchInput)
                            input_mouse_ind = i;

                    i++;
                }

                //handle one drawing of inputs in case of certain inputs - this one is necessary since some implementation allow to overstep the idea of draw input - e.g. the mouse doesn't really have a state
                if (input_mouse_ind != -1)
                {
                    for (int j = 0; j < GameInput.Count; j++)
                    {
                        GameInput[j].DrawInput = false;
                        if (j == input_mouse_ind)
                            GameInput[j].DrawInput = true;
                    }
                }

                // Any game message switches the cursor off.
                if (Messages.Count > 0)
                    SetMouseOff();
                
                if (Messages.Count > 0 || MyWorld.ProjectilesManager.ProjectilesNb() > 0 && 
                    MyWorld.GetCharacter(1) != null && MyWorld.GetCharacter(1).State != ActiveObjectState.Moving)
                    update_game_world = true;

                //let the world process the messages
                MyWorld.HandleInput(Messages);
            }
        }

        /// <summary>
        /// Draws in passes: shadow depth into its own target, the lit scene with shadows into the
        /// scene target, the background additively with its own camera, and on iOS, tvOS and
        /// Android a bloom-only repeat. The scene is then composited with the bloom effect and the
        /// HUD is drawn on top.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // While this screen is active, the parent menu stops drawing underneath it.
            if (ParentMenuScreen != null && 
                ScreenState == ScreenState.Active)
                ParentMenuScreen.DrawWhenHidden = false;

            DrawTime.Start();
            MainComponents.Graphic3D.Object3DManager.SetVB();

            //screen view must be set for lighting draw target as well
            EffectsManager.SetLightingCamera(MyCamera);
            EffectsManager.SetShadowCamera(MyCamera);

            GraphicManager.SetDepthStencilStateDefault();

            //draw units' shadows
            GraphicManager.SetShadowDepthRenderTarget();
            GraphicManager.Clear(Color.Black);
            //it draws all other units except projectiles and tiles - it draw it on ShadowDepth Target
            MyWorld.Draw(EffectsManager.Depth);

            //draw objects without shadow effect and draw shadows

            GraphicManager.SetSceneBloomRenderTarget();
            GraphicManager.SetBlendStateAlphaBlend();
            GraphicManager.SetBlendStateAlphaBlend();

            EffectsManager.SetLightingAlphaBlendingTech();
            EffectsManager.SetLightingCamera(MyCamera);

            EffectsManager.SetShadowTarget(GraphicManager.ShadowDepthRenderTarget);
            EffectsManager.SetLightingDrawBloomOnly(false);
            MyWorld.Draw(EffectsManager.Lighting);

            GraphicManager.SetBlendStateAlphaBlend();
            GraphicManager.SetBlendStateAdditive();

            EffectsManager.SetLightingAdditiveTech();
            EffectsManager.SetLightingCamera(BkgAnimation.MyCamera);
            BkgAnimation.Draw(EffectsManager.Lighting);

            // On mobile platforms the world and background are drawn a second time in bloom-only
            // mode into the bloom target that the composite samples.
            if (Settings.Platform == "IOS" || Settings.Platform == "TVOS" || Settings.Platform == "ANDROID")
            {
                GraphicManager.SetBloomRenderTarget();
                GraphicManager.SetBlendStateAlphaBlend();
                GraphicManager.SetBlendStateAlphaBlend();

                EffectsManager.SetLightingAlphaBlendingTech();
                EffectsManager.SetLightingCamera(MyCamera);

                EffectsManager.SetShadowTarget(GraphicManager.ShadowDepthRenderTarget);
                EffectsManager.SetLightingDrawBloomOnly(true);
                MyWorld.Draw(EffectsManager.Lighting);

                GraphicManager.SetBlendStateAlphaBlend();
                GraphicManager.SetBlendStateAdditive();

                EffectsManager.SetLightingAdditiveTech();
                EffectsManager.SetLightingCamera(BkgAnimation.MyCamera);
                BkgAnimation.Draw(EffectsManager.Lighting);
            }

            //draw on one screen
            if (Draw2Screen)
                GraphicManager.SetScreenRenderTarget();
            else
                GraphicManager.SetSceneRenderTarget2();
            GraphicManager.StoreStateBeforeSprites();

            GraphicManager.Device.Clear(Color.Black);
            // The bloom effect samples the bloom target while the scene target is drawn
            // full-screen through it.
            EffectsManager.Bloom.Parameters["BLTexture"].SetValue(GraphicManager.BloomRenderTarget);

            GraphicManager.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, EffectsManager.Bloom);
            GraphicManager.SpriteBatch.Draw(GraphicManager.SceneRenderTarget, Vector2.Zero, Color.White);
            GraphicManager.SpriteBatch.End();

            GraphicManager.SetScreenRenderTarget();
            DrawTime.Stop(gameTime);

            //draw samples            
            if (DrawInput)
                foreach (HandleInput ip in GameInput)
                    ip.Draw(EffectsManager.Lighting);

            GraphicManager.SpriteBatch.Begin();
            DrawMenus();
            DrawButtons();
            GraphicManager.SpriteBatch.End();
            GraphicManager.RestoreStateAfterSprites();

            //if it was drawn on one screen - the screen should point at the screen buffer (e.g. for in game menues, pausee menu)
            if (!Draw2Screen)
                GraphicManager.SetScreenRenderTarget();

        }

        /// <summary>
        /// Draws nothing unless both menu and info drawing are enabled. Positions are recomputed
        /// first; the countdown with any debug info goes beside the score icon, and the total-score
        /// string beside the death icon.
        /// </summary>
        private void DrawMenus()
        {
            if (!DrawMenu || !DrawInfo)
                return;

            Fps.Draw();

            string info = GetInfo();

            UpdateTitle(GraphicManager.FontMenu);
            Color alpha_color = Color.White;

            Color title_color = TitleColor;
            if (UseTrasitionAlphaInMenu)
            {
                alpha_color = alpha_color * TransitionTitleAlpha;
                title_color = title_color * TransitionTitleAlpha;
            }

            GraphicManager.SpriteBatch.Draw(GraphicManager.ScoreIcon, ScoreIconPose, null,
                alpha_color, 0, TitleScoreOrigin, IconScale, SpriteEffects.None, 0);

            GraphicManager.SpriteBatch.DrawString(GraphicManager.FontMenu, ScoreTime.ToString() + info, ScoreStrPose, title_color, 0, TitleOrigin, 1, SpriteEffects.None, 0);

            GraphicManager.SpriteBatch.Draw(GraphicManager.DeathIcon, DeathIconPose, null,
                alpha_color, 0, TitleScoreOrigin, IconScale, SpriteEffects.None, 0);

            GraphicManager.SpriteBatch.DrawString(GraphicManager.FontMenu, LevelScore, DeathStrPose, title_color, 0, TitleOrigin, 1, SpriteEffects.None, 0);
        }

        /// <summary>
        /// During the HUD fade-in, GUI alpha follows the title alpha; for example, 0.5 gives byte
        /// 127.
        /// </summary>
        private void DrawButtons()
        {
            if (!DrawMenu || !DrawMenuButtons)
                return;

            if (UseTrasitionAlphaInMenu)
                GUIManager.Alpha = (byte)(255f * TransitionTitleAlpha);
            GUIManager.Draw(GraphicManager.SpriteBatch);
        }

        /// <summary>
        /// Returns an empty string outside debug mode. In debug mode it returns frame rate,
        /// physical object count and thread counts, such as " fps:60 p:042 T:4/2".
        /// </summary>
        protected virtual string GetInfo()
        {
            string Overal = "";
            string FpsMsg = "";
            string PhysMsg = "";
            string total_score = "";

            FpsMsg = string.Format("fps:{0:00}", Fps.FrameRate);
            PhysMsg = string.Format("p:{0:000}", MyWorld.PhysicalObjectsNb);
            Overal = total_score;
            if (Settings.DebugModeIsOn)
                Overal = string.Format("{0} {1} {2} T:{3}/{4}", total_score, FpsMsg, PhysMsg, MainComponents.Settings.ThreadsMax, MainComponents.Settings.Threads);

            return Overal;
        }
    }
}
