/*
 * Plays a sequence of full-screen story images. Each image fades in over DisplayAlphaTime
 * milliseconds and stays until DisplayTimeLimit plus DisplayAlphaTime milliseconds have passed.
 * The next image is then revealed on top, while earlier images stay drawn beneath it. The
 * constructor picks the intro or the final image set and its timings, and Activate scales the
 * images to fit the screen. Enter, gamepad A or a touch can skip the current image after its first
 * 500 milliseconds, and the screen exits only when the input comes on the last image. A music
 * track fades in over the first second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MyGUI;
using GameStateManagement;
using MainComponents;
using Managers;
using GameEngine.Utils;
using Microsoft.Xna.Framework.Input.Touch;

namespace Screens
{
    /// <summary>
    /// Shows a sequence of story images that fade in one after another.
    /// </summary>
    class StoryScreen : MenuScreen
    {
        #region Fields

        Rectangle BkgArea;
        Rectangle StoryArea;
        Color BkgColor;
        Color BkgColorInit;

        /// <summary>
        /// Placeholder value; Activate replaces it with the full screen height.
        /// </summary>
        int BkgHeight = 100;

        string LeaderboardData;

        static NetManager NetConnection = new NetManager();
        bool CantLoadLeaderboard;
        bool GotLeaderboard;

        bool InputWasActivated = false;

        Rectangle ConnectionErrorPos;

        GameScreen ParentScreen;

        bool ShowInputButton = false;

        Texture2D[] StoryTexture;

        float ElapsedTime;
        /// <summary>
        /// Milliseconds since the current image started. It is reset to zero each time DisplayIndex
        /// advances.
        /// </summary>
        float ElapsedTimeDisplay;
        /// <summary>
        /// Milliseconds during which the current image's fade may still progress.
        /// </summary>
        float DisplayTimeLimit = 1000;
        /// <summary>
        /// Milliseconds an image takes to go from transparent to fully opaque.
        /// </summary>
        float DisplayAlphaTime = 1000;
        /// <summary>
        /// Index of the image currently fading in. It runs from 0 to DisplayIndexMax - 1.
        /// </summary>
        int DisplayIndex;
        /// <summary>
        /// Placeholder value; the constructor replaces it with the number of textures.
        /// </summary>
        int DisplayIndexMax = 4;
        /// <summary>
        /// DisplayAlpha, ShowStory and Colors each get one entry per texture, in texture order.
        /// </summary>
        List<float> DisplayAlpha;
        List<bool> ShowStory;
        List<Color> Colors;

        /// <summary>
        /// Once set, UpdateMusic stops tying the volume to TransitionAlpha.
        /// </summary>
        protected bool TransitionOn = false;
        double ElapsedMusicTime;

        Vector2 ld_size;
        Vector2 leaderbaordPos;
        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public StoryScreen(GameScreen parent_screen, int story_ind = 0)
            : base(" ")
        {
            ParentScreen = parent_screen;

            // A story_ind of 0 selects the intro set. Any other value selects the final set, with
            // slower transitions, a 2000 ms hold and a 500 ms fade.
            if (story_ind == 0)
            {
                StoryTexture = GraphicManager.StoryIntro;
                TransitionOnTimeDelay = TimeSpan.FromSeconds(0);
                TransitionOnTime = TimeSpan.FromSeconds(0.5);
                TransitionOffTime = TimeSpan.FromSeconds(0.5);
                ParentScreen.TransitionOnTimeDelay = TimeSpan.FromSeconds(1.0);
            }
            else
            {
                StoryTexture = GraphicManager.StoryFinal;
                TransitionOnTimeDelay = TimeSpan.FromSeconds(1.0);
                TransitionOnTime = TimeSpan.FromSeconds(1.5);
                TransitionOffTime = TimeSpan.FromSeconds(1.5);
                ParentScreen.TransitionOnTimeDelay = TimeSpan.FromSeconds(1.0);
                DisplayTimeLimit = 2000;
                DisplayAlphaTime = 500;
            }

            // Ties the advance limit to the chosen set, so any number of images plays through.
            DisplayIndexMax = StoryTexture.Length;

            DrawWhenHidden = true;
            TransitionWhenCovered = false;

            ConnectionErrorPos = new Rectangle(
                GraphicManager.Width / 2 -64, GraphicManager.Height / 2 - 64, 
                128, 128);

            Title = " ";

            #region Initialization

            DisplayAlpha = new List<float>();
            Colors = new List<Color>();
            ShowStory = new List<bool>();

            // Every image starts fully transparent and hidden, and the three lists stay parallel
            // to StoryTexture.
            for (int i = 0; i < StoryTexture.Length; i++)
            {
                DisplayAlpha.Add(0);
                Colors.Add(Color.White * DisplayAlpha[i]);
                ShowStory.Add(false);
            }
            // The first image is revealed at once, so the texture array must hold at least one
            // image or this index fails.
            ShowStory[0] = true;

            #endregion
        }

        public override void Activate(bool instancePreserved)
        {
            base.Activate(instancePreserved);

            TitlePositionOrigin = new Vector2(200, 100);
            BkgColorInit = new Color(255, 255, 255, 128);
            TitleColorInit = Color.White;

            // BkgHeight equals the screen height, so BkgArea covers the whole screen from y = 0.
            BkgHeight = (int)(ScreenSize.Y * 1.0f);

            // The fit is computed from the first texture only and applied to every image.
            float w = StoryTexture[0].Width;
            float h = StoryTexture[0].Height;

            float x_fit = (float)ScreenSize.X / (float)w;
            float y_fit = (float)ScreenSize.Y / (float)h;
            // Taking the smaller ratio keeps the aspect ratio and fits the image inside the
            // screen. For example, on a 1280x720 screen a 1000x1000 texture gives 1.28 and 0.72,
            // so it is drawn at 720x720 with x = 280 and y = 0.
            float screen_fit = Math.Min(x_fit, y_fit);

            BkgArea = new Rectangle(0,
                (int)(ScreenSize.Y - BkgHeight) / 2,
                (int)ScreenSize.X, 
                BkgHeight);

            StoryArea = new Rectangle(
                (int)(ScreenSize.X - w * screen_fit) / 2, 
                (int)(ScreenSize.Y - h * screen_fit) / 2,
                (int)(w * screen_fit),
                (int)(h * screen_fit));

            // Starts the one-second fade-in in UpdateMusic.
            FadeInMusic = true;
        }

        /// <summary>
        /// Fills in the latter part of the constructor.
        /// </summary>
        protected override void CreateMenu()
        {
            // The form is a quarter of the screen wide and centered horizontally, placed 75 pixels
            // below the three-quarter height mark.
            int MenuWidth = GraphicManager.Width / 4;
            int MenuBorderGap = 75;
            MainControls = new FormAutoFill(
                "story", 
                (GraphicManager.Width - MenuWidth) / 2,
                (int)(GraphicManager.Height * 0.75f) + MenuBorderGap,
                GraphicManager.Width, 100);
            GUIManager.AddControl(MainControls);

            if (IsMouseOn())
            {
                SetMouseOn();
            }
            else
            {
                SetMouseOff();
            }
        }


        #endregion

        #region Handling Input

        protected override void OnCancel()
        {
            // Exits only when the last image is showing. On earlier images, a press only skips
            // ahead through the timer jump made by the input handlers.
            if (DisplayIndex >= DisplayIndexMax - 1)
            {
                ExitScreen();
            }
        }

        /// <summary>
        /// Responds to user input, returns when it is time to exit.
        /// </summary>
        public override void KeyboardHadling(InputState input)
        {
            base.KeyboardHadling(input);

            // Acts on the release edge: Enter is up now but was down last frame, so one press
            // triggers once.
            if (input.CurrentKeyboardStates.IsKeyUp(Keys.Enter))
            {
                if (input.PreviousKeyboardStates.IsKeyDown(Keys.Enter))
                {
                    // The 500 ms guard stops a press from skipping an image that has only just
                    // appeared. Otherwise the timer jumps to the advance threshold so the next
                    // Update moves on.
                    if (ElapsedTimeDisplay > 500)
                    {
                        ElapsedTimeDisplay = DisplayTimeLimit + DisplayAlphaTime;
                    }
                    SetMouseOff();
                    OnCancel();
                }
            }
        }

        public override void GamePadHadling(InputState input)
        {
            base.GamePadHadling(input);

            // Look up inputs for the active player profile.
            int playerIndex = (int)ControllingPlayer.Value;
            // Same release-edge check as the keyboard handler, applied to the A button of the
            // controlling player.
            if (input.CurrentGamePadStates[playerIndex].Buttons.A == ButtonState.Released)
            {
                if (input.PreviousGamePadStates[playerIndex].Buttons.A == ButtonState.Pressed)
                {
                    if (ElapsedTimeDisplay > 500)
                    {
                        ElapsedTimeDisplay = DisplayTimeLimit + DisplayAlphaTime;
                    }
                    SetMouseOff();
                    OnCancel();
                }
            }
        }
        #endregion

        protected override void UpdateTitle(SpriteFont font)
        {
            // Cubing the position keeps the title near scale 1 for most of the transition. For
            // example, a position of 0.5 gives 1 + 0.125 * 10 = 2.25.
            float trans = (float)Math.Pow(TransitionPosition, 3);
            TitleScale = 1 + trans * 10;
            TitleColor = TitleColorInit * TransitionAlpha;

            // The background starts as half-transparent white and fades further with the screen
            // transition.
            BkgColor = BkgColorInit * TransitionAlpha;

            TitlePosition = new Vector2(BkgArea.Center.X, BkgArea.Center.Y);
            TitleOrigin = font.MeasureString(Title) / 2;
        }

        public override void Update(GameTime game_time,
           bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(game_time, otherScreenHasFocus, coveredByOtherScreen);

            // This reads the Milliseconds component of the frame time, which matches the frame
            // length only while frames last under a second.
            ElapsedTime += game_time.ElapsedGameTime.Milliseconds;
            ElapsedTimeDisplay += game_time.ElapsedGameTime.Milliseconds;

            if (DisplayIndex <= DisplayIndexMax)
            {
                // Only the current image's alpha changes. With the intro timings, 400 ms in gives
                // alpha 0.4. With the final timings, alpha reaches 1 at 500 ms.
                for (int i = 0; i < DisplayAlpha.Count; i++)
                    if (i == DisplayIndex)
                    {
                        if (ElapsedTimeDisplay < DisplayTimeLimit)
                        {
                            DisplayAlpha[i] = Math.Min(1, ElapsedTimeDisplay / DisplayAlphaTime);
                        }
                    }

                // The last image never advances; it stays until OnCancel exits the screen.
                if (DisplayIndex < DisplayIndexMax - 1)
                {
                    // Intro images advance every 2000 ms and final images every 2500 ms, unless
                    // input jumps the timer.
                    if (ElapsedTimeDisplay >= DisplayTimeLimit + DisplayAlphaTime)
                    {
                        // This sets the outgoing image's alpha once more. After a skip in mid-fade
                        // the elapsed time equals the threshold, so the alpha becomes 1 and the
                        // image is left fully opaque.
                        DisplayAlpha[DisplayIndex] = Math.Min(1, ElapsedTimeDisplay / DisplayAlphaTime);
                        DisplayIndex++;
                        // Earlier images keep ShowStory set, so they remain drawn under the new
                        // one.
                        ShowStory[DisplayIndex] = true;
                        ElapsedTimeDisplay = 0;
                    }
                }
            }

            UpdateMusic(game_time);
        }

        public override void HandleInput(GameTime game_time, InputState input)
        {
            base.HandleInput(game_time, input);

            // Only a touch that has just been pressed counts, and the return makes several touches
            // in one frame act once.
            foreach (TouchLocation touch in input.CurrentTouchState)
            {
                if (touch.State != TouchLocationState.Pressed)
                    continue;
                if (ElapsedTimeDisplay > 500)
                {
                    ElapsedTimeDisplay = DisplayTimeLimit + DisplayAlphaTime;
                }
                SetMouseOff();
                OnCancel();
                return;
            }

        }
        private void UpdateMusic(GameTime game_time)
        {
            if (FadeInMusic)
            {
                // ElapsedMusicTime is zero only at the start of a fade, so the track is started
                // once per fade.
                if (ElapsedMusicTime == 0 && Settings.UserSettings.MusicOn)
                {
                    SoundManager.PlayTrack("final", true);
                }
                ElapsedMusicTime += game_time.ElapsedGameTime.Milliseconds;
                // The volume ramps linearly to 1 over 1000 ms. For example, it is 0.25 after 250
                // ms.
                SoundManager.SetVolume(Math.Min(1f, (float)(ElapsedMusicTime / 1000)));
                if (ElapsedMusicTime >= 1000)
                {
                    FadeInMusic = false;
                    ElapsedMusicTime = 0;
                }
            }

            // While the screen is fully active with music on, the volume follows TransitionAlpha.
            // This overrides the fade-in volume set above in the same call.
            if (Settings.UserSettings.MusicOn && ScreenState == ScreenState.Active && !TransitionOn)
            {
                SoundManager.SetVolume(TransitionAlpha);
                return;
            }
            // Reached only when the branch above did not return. Setting the flag stops that
            // branch from applying in later frames.
            if (!TransitionOn && IsActive)
            {
                TransitionOn = true;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // The background goes first, then every revealed image in index order, so later images
            // cover earlier ones.
            spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null);

            spriteBatch.Draw(GraphicManager.Pixel, BkgArea, BkgColor);
            for(int i = 0; i < StoryTexture.Length; i++)
            {
                // Each image's own fade is multiplied by the screen's TransitionAlpha, so the
                // whole stack fades with the screen.
                if(ShowStory[i])
                    spriteBatch.Draw(StoryTexture[i], StoryArea, null,
                        Color.White * DisplayAlpha[i] * TransitionAlpha);
            }

            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
