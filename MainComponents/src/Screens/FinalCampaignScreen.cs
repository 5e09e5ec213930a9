/*
 * Shows the end-of-campaign screen: credits, thanks and the player's totals, faded in group by
 * group over a growing red band, with the logo drifting upward. Activate retires the parent game
 * screen and builds parallel lists with one slot per drawn item, then centres each row
 * horizontally. Update runs a timer that fades each display group in and out in turn. Draw paints
 * only the items of the current group plus the always-visible logo. Input stays ignored until the
 * last group is reached; any exit then fades this screen out and lowers the music with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using GameStateManagement;
using MyGUI;

using MainComponents;

namespace Screens
{
    /// <summary>
    /// Menu screen with a blank title whose timing, layout and input gate are all driven by the
    /// fields below.
    /// </summary>
    class FinalCampaignScreen : MenuScreen
    {
        /// <summary>
        /// Menu screen of the game screen, whose DrawWhenHidden and FadeInMusic flags this screen
        /// sets.
        /// </summary>
        private GameScreen ParentMenuScreen;
        private GameCampaignScreen ParentGameScreen;

        /// <summary>
        /// Full height of the background band; Activate sets it to the screen height, and
        /// UpdateTitle scales it by TransitionAlpha.
        /// </summary>
        private int BkgHeight = 100;
        private Rectangle BkgArea;
        private Color BkgColor;
        private Color BkgColorInit;

        /// <summary>
        /// Milliseconds spent fully transitioned on; this drives the upward drift of the title.
        /// </summary>
        private bool InitAnimUpdated;
        private float ElapsedTime;

        /// <summary>
        /// Current display group. Items whose DisplayOrder equals it are animated and drawn, from 0
        /// up to DisplayIndexMax.
        /// </summary>
        private int DisplayIndex;
        private int DisplayIndexMax = 3;

        /// <summary>
        /// Milliseconds since the current group started; it is reset to 0 each time DisplayIndex
        /// advances.
        /// </summary>
        private float ElapsedTimeDisplay;
        /// <summary>
        /// Milliseconds at which a non-final group starts fading out; a group lasts this plus 3000
        /// ms of fade-out.
        /// </summary>
        private float DisplayTimeLimit = 5000;

        /// <summary>
        /// Campaign totals read once from the user settings in the constructor.
        /// </summary>
        private float TotalTime;
        private float TotalScore;
        private float TotalCheckpoints;
        private float TotalDeath;
        private string TotalTimeStr;
        private string TotalScoreStr;
        private string TotalDeathStr;
        private string TotalCheckpointsStr;

        /// <summary>
        /// Parallel lists, one slot per drawn item. An item with a texture is drawn as a sprite,
        /// otherwise Info is drawn with Fonts, so every list must stay index-aligned.
        /// </summary>
        private bool ShowStory = true;
        private List<Vector2> Poses;
        private List<Vector2> PosesFinal;
        private List<Vector2> Sizes;
        private List<float> Scales;
        private List<Color> Colors;
        private List<Texture2D> Textures;
        private List<SpriteFont> Fonts;
        private List<string> Info;
        /// <summary>
        /// Width used to centre each item; a stat value's entry includes its icon offset, so icon
        /// and value share one shift.
        /// </summary>
        private List<float> LineWidth;
        /// <summary>
        /// Group of each item: -1 is always drawn at full alpha, any other value is shown only
        /// while DisplayIndex equals it.
        /// </summary>
        private List<int> DisplayOrder;
        private List<float> DisplayAlpha;
        private float TitleOffsetY;

        /// <summary>
        /// Keeps keyboard, gamepad and touch input ignored until the last group is reached.
        /// </summary>
        private bool BlockKeyboard = true;

        protected bool TransitionOn = false;
        private double ElapsedMusicTime;

        /// <summary>
        /// Blank title text; the logo texture and timed text items are what this screen shows.
        /// </summary>
        public FinalCampaignScreen(GameCampaignScreen game_screen) : base(" ")
        {
            ParentGameScreen = game_screen;
            ParentMenuScreen = game_screen.ParentMenuScreen;

            TransitionOnTimeDelay = TimeSpan.FromSeconds(1);
            TransitionOnTime = TimeSpan.FromSeconds(3.0);
            TransitionOffTime = TimeSpan.FromSeconds(3.0);
            // Delays the parent menu's own transition-on by 3 s.
            ParentGameScreen.ParentMenuScreen.TransitionOnTimeDelay = TimeSpan.FromSeconds(3);

            TotalTime = Settings.UserSettings.GetTotalTime();
            TotalScore = Settings.UserSettings.GetTotalScoreTime();
            TotalDeath = Settings.UserSettings.GetTotalScore();
            TotalCheckpoints = Settings.UserSettings.GetTotalCheckpoints();

            TotalScoreStr = string.Format("{0}", TotalScore);
            TotalDeathStr = string.Format("{0}", TotalDeath);
            TotalTimeStr = string.Format("{0}", TotalTime);
            TotalCheckpointsStr = string.Format("{0}", TotalCheckpoints);
        }

        /// <summary>
        /// Builds the layout once the screen becomes active and retires the game screen underneath
        /// it.
        /// </summary>
        public override void Activate(bool instancePreserved)
        {
            TitlePositionOrigin = new Vector2(200.0f, 100.0f);
            base.Activate(instancePreserved);

            // Unsubscribing before subscribing keeps a second Activate from attaching the handler
            // twice.
            ParentGameScreen.OnTransitionOffDone -= GameScreen_OnTransitionOffDone;
            ParentGameScreen.OnTransitionOffDone += GameScreen_OnTransitionOffDone;
            OnTransitionOffDone += FinalScreen_OnTransitionOffDone;

            ParentGameScreen.UseTrasitionAlphaInMenu = true;

            // The game screen's physical objects are removed now; its physics is disposed only
            // after its transition-off finishes.
            ParentGameScreen.RemovePhysicalObjects();
            ParentGameScreen.ExitScreen();

            BkgColorInit = Color.Red;
            // The band is the full screen height, so its centred Y starts at 0; UpdateTitle then
            // scales it by TransitionAlpha.
            BkgHeight = (int)(ScreenSize.Y * 1.0f);
            BkgArea = new Rectangle(0, (int)(ScreenSize.Y - BkgHeight) / 2, (int)ScreenSize.X, BkgHeight);

            int dy = 20;
            int index = 0;
            float max_width = 0;
            Vector2 dpos = new Vector2(0, dy);

            SpriteFont font = Managers.GraphicManager.FontMenu;
            // Row height used for icons is the measured height of the digits minus v_space and
            // off.
            float v_space = 12;
            float off = 7;

            Color main_color = new Color(232, 156, 29);
            main_color = new Color(255, 237, 197);
            
            Textures = new List<Texture2D>(); ;
            Fonts = new List<SpriteFont>();
            Info = new List<string>();
            Poses = new List<Vector2>();
            PosesFinal = new List<Vector2>();
            Sizes = new List<Vector2>();
            Scales = new List<float>();
            Colors = new List<Color>();
            LineWidth = new List<float>();
            DisplayOrder = new List<int>();
            DisplayAlpha = new List<float>();
            Vector2 pos = new Vector2(0.0f, 100.0f);

            // Logo entry: DisplayOrder -1 and alpha 1, so it shows no matter which group is
            // current.
            Textures.Add(Managers.GraphicManager.Logo01);
            Scales.Add(TitleScale);
            Sizes.Add(new Vector2(Textures.Last().Width, Textures.Last().Height) * Scales.Last());
            Fonts.Add(null);
            Info.Add(null);
            // Centres the scaled logo vertically in the top half of the screen.
            Poses.Add(new Vector2(0, (Managers.GraphicManager.Height / 2 - Sizes.Last().Y) / 2));

            PosesFinal.Add(dpos);
            Colors.Add(Color.White);
            LineWidth.Add(Sizes.Last().X);
            DisplayOrder.Add(-1);
            DisplayAlpha.Add(1);
            max_width = Math.Max(max_width, Sizes.Last().X);

            index = Poses.Count - 1;
            // Centres the credits block in the lower half: Height/2 plus half of the space left
            // after gaps and three rows. For Height 480 and a row of 40, that is 240 + (240 - 80 -
            // 120)/2 = 260.
            pos = new Vector2(0, Managers.GraphicManager.Height / 2 + (Managers.GraphicManager.Height / 2 - dy * 2 * 2 - (ScreenManager.FontMenu.MeasureString("0123456789").Y - v_space - off) * 3) / 2);

            Textures.Add(null);
            Fonts.Add(ScreenManager.FontMenu);
            Info.Add(string.Format("developed by Sample Studio"));
            Scales.Add(1.0f);
            // Raised by v_space, the amount trimmed from the row height, so the text lines up with
            // rows sized from that height.
            Poses.Add(pos - new Vector2(0, v_space * Scales.Last()));
            PosesFinal.Add(PosesFinal.Last() + Sizes.Last() + dpos * 3);
            Sizes.Add(Fonts.Last().MeasureString(Info.Last()) * Scales.Last());
            Colors.Add(main_color);
            max_width = Math.Max(max_width, Poses.Last().X + Sizes.Last().X);
            LineWidth.Add(Sizes.Last().X);
            DisplayOrder.Add(0);
            DisplayAlpha.Add(0);

            index = Poses.Count - 1;
            pos = Poses[index] + new Vector2(0, Sizes[index].Y) + dpos;

            Textures.Add(null);
            Fonts.Add(Managers.GraphicManager.FontMenu);
            Scales.Add(1.0f);
            Info.Add(string.Format("art by Jane Painter"));
            Poses.Add(pos);
            PosesFinal.Add(PosesFinal[index] + Sizes[index] + dpos);
            Sizes.Add(Fonts.Last().MeasureString(Info.Last()) * Scales.Last());
            Colors.Add(main_color);
            LineWidth.Add(Sizes.Last().X);
            DisplayOrder.Add(0);
            DisplayAlpha.Add(0);

            index = Poses.Count - 1;
            pos = Poses[index] + new Vector2(0, Sizes[index].Y + dy);

            Textures.Add(null);
            Fonts.Add(Managers.GraphicManager.FontMenu);
            Info.Add(string.Format("music and SFX by Sound Crew"));
            Poses.Add(pos);
            PosesFinal.Add(PosesFinal[index] + Sizes[index] + dpos);
            Scales.Add(1.0f);
            Sizes.Add(Fonts.Last().MeasureString(Info.Last()) * Scales.Last());
            Colors.Add(main_color);
            LineWidth.Add(Sizes.Last().X);
            DisplayOrder.Add(0);
            DisplayAlpha.Add(0);

            index = Poses.Count - 1;
            pos = Poses[index] + new Vector2(0, Sizes[index].Y + dy);

            Textures.Add(null);
            Fonts.Add(Managers.GraphicManager.FontMenu);
            Info.Add(string.Format("story by John Writer"));
            Poses.Add(pos);
            PosesFinal.Add(PosesFinal[index] + Sizes[index] + dpos);
            Scales.Add(1.0f);
            Sizes.Add(Fonts.Last().MeasureString(Info.Last()) * Scales.Last());
            Colors.Add(main_color);
            LineWidth.Add(Sizes.Last().X);
            DisplayOrder.Add(0);
            DisplayAlpha.Add(0);

            index = Poses.Count - 1;
            // Stats block: three rows with two gaps of dy, centred in the lower half. For Height
            // 480 and a row of 40, Y = 240 + (240 - 40 - 120)/2 = 280.
            pos = new Vector2(0, Managers.GraphicManager.Height / 2 + (Managers.GraphicManager.Height / 2 - dy * 2 - (ScreenManager.FontMenu.MeasureString("0123456789").Y - v_space - off) * 3) / 2);

            Textures.Add(Managers.GraphicManager.TimerIcon);
            Fonts.Add(Managers.GraphicManager.FontMenu);
            Info.Add(null);
            Poses.Add(pos);
            PosesFinal.Add(PosesFinal.Last() + Sizes.Last() + dpos * 3);
            // Scales the icon so its height equals the trimmed digit row height.
            Scales.Add((Fonts.Last().MeasureString("0123456789").Y - v_space - off) / Managers.GraphicManager.TimerIcon.Height);
            Sizes.Add(new Vector2(Textures.Last().Width, Textures.Last().Height) * Scales.Last());
            Colors.Add(Color.White);
            DisplayOrder.Add(3);
            DisplayAlpha.Add(0);

            index = Poses.Count - 1;
            // The value sits right of its icon, separated by a gap of dy.
            pos = Poses[index] + new Vector2(Sizes[index].X + dy, 0);

            Textures.Add(null);
            Fonts.Add(Fonts.Last());
            // TotalTime is in milliseconds, formatted as HH:MM:SS with hours wrapping at 24;
            // 3,725,000 ms gives 01:02:05.
            Info.Add(string.Format("{0:00}:{1:00}:{2:00}",
                (int)(TotalTime / (1000 * 60 * 60)) % 24,
                (int)(TotalTime / (1000 * 60)) % 60,
                (int)(TotalTime / (1000)) % 60));
            Scales.Add(1.0f);
            Poses.Add(pos - new Vector2(0, v_space * Scales.Last()));
            PosesFinal.Add(PosesFinal[index] - new Vector2(0, v_space * Scales.Last()));
            Sizes.Add(font.MeasureString(Info.Last()) * Scales.Last());
            Colors.Add(main_color);
            max_width = Math.Max(max_width, Poses.Last().X + Sizes.Last().X);
            // Icon entries add no LineWidth, so each value adds two: one at the icon's index and
            // one at its own. Both get the same centring shift and the pair stays together.
            LineWidth.Add(Poses.Last().X + Sizes.Last().X);
            LineWidth.Add(Poses.Last().X + Sizes.Last().X);
            DisplayOrder.Add(3);
            DisplayAlpha.Add(0);

            index = Poses.Count - 2;
            // Next row starts below the icon two entries back, not below the value text.
            pos = Poses[index] + new Vector2(0, Sizes[index].Y + dy);

            Textures.Add(Managers.GraphicManager.ScoreIcon);
            Fonts.Add(Managers.GraphicManager.FontMenu);
            Info.Add(null);
            Poses.Add(pos);
            PosesFinal.Add(PosesFinal[index] + Sizes[index] + dpos);
            Scales.Add((Fonts.Last().MeasureString("0123456789").Y - v_space - off) / Managers.GraphicManager.ScoreIcon.Height);
            Sizes.Add(new Vector2(Textures.Last().Width, Textures.Last().Height) * Scales.Last());
            Colors.Add(Color.White);
            DisplayOrder.Add(3);
            DisplayAlpha.Add(0);

            index = Poses.Count - 1;
            pos = Poses[index] + new Vector2(Sizes[index].X + dy, 0);

            Textures.Add(null);
            Fonts.Add(Fonts.Last());
            Info.Add(string.Format("{0}", TotalScore));
            Scales.Add(1.0f);
            Poses.Add(pos - new Vector2(0, v_space * Scales.Last()));
            PosesFinal.Add(PosesFinal[index] - new Vector2(0, v_space * Scales.Last()));
            Sizes.Add(font.MeasureString(Info.Last()) * Scales.Last());
            Colors.Add(main_color);
            max_width = Math.Max(max_width, Poses.Last().X + Sizes.Last().X);
            LineWidth.Add(Poses.Last().X + Sizes.Last().X);
            LineWidth.Add(Poses.Last().X + Sizes.Last().X);
            DisplayOrder.Add(3);
            DisplayAlpha.Add(0);

            index = Poses.Count - 2;
            pos = Poses[index] + new Vector2(0, Sizes[index].Y) + dpos;

            Textures.Add(Managers.GraphicManager.DeathIcon);
            Fonts.Add(ScreenManager.FontMenu);
            Info.Add(null);
            Poses.Add(pos);
            PosesFinal.Add(PosesFinal[index] + Sizes[index] + dpos);
            Scales.Add((Fonts.Last().MeasureString("0123456789").Y - v_space - off) / Managers.GraphicManager.TimerIcon.Height);
            Sizes.Add(new Vector2(Textures.Last().Width, Textures.Last().Height) * Scales.Last());
            Colors.Add(Color.White);
            DisplayOrder.Add(3);
            DisplayAlpha.Add(0);

            index = Poses.Count - 1;
            pos = Poses[index] + new Vector2(Sizes[index].X + dy, 0);

            Textures.Add(null);
            Fonts.Add(Fonts.Last());
            Info.Add(string.Format("{0}", TotalDeathStr));
            Scales.Add(1.0f);
            Poses.Add(pos - new Vector2(0, v_space * Scales.Last()));
            PosesFinal.Add(PosesFinal.Last() - new Vector2(0, v_space * Scales.Last()));
            Sizes.Add(font.MeasureString(Info.Last()) * Scales.Last());
            Colors.Add(main_color);
            max_width = Math.Max(max_width, Poses.Last().X + Sizes.Last().X);
            LineWidth.Add(Poses.Last().X + Sizes.Last().X);
            LineWidth.Add(Poses.Last().X + Sizes.Last().X);
            DisplayOrder.Add(3);
            DisplayAlpha.Add(0);

            index = 0;
            // Single row centred in the lower half: Height/2 + (Height/2 - row)/2.
            pos = new Vector2(0, Managers.GraphicManager.Height / 2 + (Managers.GraphicManager.Height / 2 - dy * (0) - (ScreenManager.FontMenu.MeasureString("0123456789").Y - v_space - off) * (1)) / 2);
            Textures.Add(null);
            Fonts.Add(ScreenManager.FontMenu);
            Info.Add(string.Format("Thank you for playing!"));
            Scales.Add(1.0f);
            Poses.Add(pos - new Vector2(0, v_space * Scales.Last()));
            PosesFinal.Add(PosesFinal.Last() + Sizes.Last() + dpos * 3);
            Sizes.Add(Fonts.Last().MeasureString(Info.Last()) * Scales.Last());
            Colors.Add(main_color);
            max_width = Math.Max(max_width, Poses.Last().X + Sizes.Last().X);
            LineWidth.Add(Sizes.Last().X);
            // Groups appear in the order 0 credits, 1 special thanks, 2 thank-you, 3 stats.
            DisplayOrder.Add(2);
            DisplayAlpha.Add(0);

            index = 0;
            pos = new Vector2(0, Managers.GraphicManager.Height / 2 + (Managers.GraphicManager.Height / 2 - dy * (0) - (ScreenManager.FontMenu.MeasureString("0123456789").Y - v_space - off) * (1)) / 2);

            Textures.Add(null);
            Fonts.Add(ScreenManager.FontMenu);
            Info.Add(string.Format("Special thanks to the test group for feedback"));
            Scales.Add(1.0f);
            Poses.Add(pos - new Vector2(0, v_space * Scales.Last()));
            PosesFinal.Add(PosesFinal.Last() + Sizes.Last() + dpos * 3);
            Sizes.Add(Fonts.Last().MeasureString(Info.Last()) * Scales.Last());
            Colors.Add(main_color);
            max_width = Math.Max(max_width, Poses.Last().X + Sizes.Last().X);
            LineWidth.Add(Sizes.Last().X);
            DisplayOrder.Add(1);
            DisplayAlpha.Add(0);

            // Centres every row across the full screen width rather than the widest measured row.
            max_width = Managers.GraphicManager.Width;

            float total_height = (Managers.GraphicManager.Height - (Poses[1].Y + Sizes[1].Y - Poses[0].Y)) / 2;
            for (int idx = 0; idx < Poses.Count; idx++)
            {
                // Shifts each item right by half of the free width. With width 800, a 30 px icon,
                // dy 20 and 100 px of text, the value's LineWidth is 150, so both move by 325: the
                // icon lands at 325 and the text at 375.
                Poses[idx] = new Vector2(Poses[idx].X + (max_width - LineWidth[idx]) / 2, Poses[idx].Y);
            }
        }

        /// <summary>
        /// Also sets the game screen's background to the first main background index.
        /// </summary>
        protected override void OnExitScreen()
        {
            base.OnExitScreen();

            ParentGameScreen.SetBackgroundInd(Settings.BackgroundsIndMain[0]);
        }

        /// <summary>
        /// Runs once: it removes itself, then disposes the game screen's physics after that screen
        /// has finished fading out.
        /// </summary>
        private void GameScreen_OnTransitionOffDone(object sender, EventArgs e)
        {
            ParentGameScreen.OnTransitionOffDone -= GameScreen_OnTransitionOffDone;
            ParentGameScreen.DisposePhysics();
        }

        /// <summary>
        /// Triggers an exit on the release of ExitKey or Enter, that is key up now and key down in
        /// the previous frame.
        /// </summary>
        public override void KeyboardHadling(InputState input)
        {
            if (BlockKeyboard)
            {
                return;
            }

            if (input.CurrentKeyboardStates.IsKeyUp(ExitKey))
            {
                if (input.PreviousKeyboardStates.IsKeyDown(ExitKey))
                {
                    ExitButtonPressed = true;
                    SetMouseOff();
                    OnCancel();
                }
            }
            if (input.CurrentKeyboardStates.IsKeyUp(Microsoft.Xna.Framework.Input.Keys.Enter))
            {
                if (input.PreviousKeyboardStates.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Enter))
                {
                    ExitButtonPressed = true;
                    SetMouseOff();
                    OnCancel();
                }
            }
        }

        /// <summary>
        /// Needs a controlling player to index the gamepad states; exits on the release of A.
        /// </summary>
        public override void GamePadHadling(InputState input)
        {
            if (BlockKeyboard)
            {
                return;
            }

            if (!ControllingPlayer.HasValue) return;
            int i = (int)ControllingPlayer.Value;
            if (input.CurrentGamePadStates[i].Buttons.A == Microsoft.Xna.Framework.Input.ButtonState.Released)
            {
                if (input.PreviousGamePadStates[i].Buttons.A == Microsoft.Xna.Framework.Input.ButtonState.Pressed)
                {
                    ExitButtonPressed = true;
                    SetMouseOff();
                    OnCancel();
                }
            }

            if (input.CurrentGamePadStates[i].Buttons.A == Microsoft.Xna.Framework.Input.ButtonState.Released)
            {
                if (input.PreviousGamePadStates[i].Buttons.A == Microsoft.Xna.Framework.Input.ButtonState.Pressed)
                {
                    ExitButtonPressed = true;
                    SetMouseOff();
                    OnCancel();
                }
            }
        }

        /// <summary>
        /// Scales the logo to fit the width minus 100 and half the height, then animates the band
        /// with the transition.
        /// </summary>
        protected override void UpdateTitle(SpriteFont font)
        {
            float arg = (float)Math.Pow(TransitionPosition, 3.0);

            TitleScale = Math.Min((float)(Managers.GraphicManager.Width - 100) / (float)Managers.GraphicManager.Logo01.Width, (float)(Managers.GraphicManager.Height / 2) / (float)Managers.GraphicManager.Logo01.Height);
            // When the logo is wider than width - 100, the scale becomes width/(logo width + 200);
            // for width 800 and a logo 1000 wide, that is 800/1200 ≈ 0.67.
            if (Managers.GraphicManager.Width - 100 < Managers.GraphicManager.Logo01.Width )
            {
                TitleScale = (float)(Managers.GraphicManager.Width) / (float)(Managers.GraphicManager.Logo01.Width + 200);
            }
            TitleColor = TitleColorInit * TransitionAlpha;

            BkgColor = BkgColorInit * TransitionAlpha;
            // The band grows from its vertical centre: at alpha 0.5 its height is half the screen
            // and its top is at a quarter.
            BkgArea.Y = (int)((ScreenSize.Y - BkgHeight * TransitionAlpha) / 2);
            BkgArea.Height = (int)(BkgHeight * TransitionAlpha);

            // Title follows the band centre, raised by TitleOffsetY as time passes.
            TitlePosition = new Vector2(BkgArea.Center.X, BkgArea.Center.Y + TitleOffsetY);
            TitleOrigin = font.MeasureString(Title) / 2;
        }

        protected virtual void ExitClicked(MyGUI.Control sender)
        {
            ParentGameScreen.ExitScreen();
            ExitScreen();
        }

        /// <summary>
        /// Advances the timed fades only while fully on and not covered; the music update and the
        /// parent flag still run every frame.
        /// </summary>
        public override void Update(GameTime game_time, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(game_time, otherScreenHasFocus, coveredByOtherScreen);

            if (coveredByOtherScreen)
            {
                return;
            }

            // TransitionPosition 0 means fully transitioned on, so the sequence waits for the
            // fade-in to end.
            if (TransitionPosition == 0)
            {
                ElapsedTime += (float)game_time.ElapsedGameTime.Milliseconds;
                // Drifts the title up 1 pixel per 100 ms; after 10 s it is 100 px higher.
                TitleOffsetY = -ElapsedTime / 100;

                ElapsedTimeDisplay += game_time.ElapsedGameTime.Milliseconds;
                if (DisplayIndex <= DisplayIndexMax)
                {
                    for (int idx = 0; idx < DisplayAlpha.Count; idx++)
                    {
                        // Only items of the current group are animated; the logo (-1) keeps its
                        // alpha of 1.
                        if (DisplayOrder[idx] != -1 && DisplayOrder[idx] == DisplayIndex)
                        {
                            if (ElapsedTimeDisplay < DisplayTimeLimit)
                            {
                                // Fades in over 3000 ms and then holds at 1; at 1500 ms the alpha
                                // is 0.5.
                                DisplayAlpha[idx] = Math.Min(1, (float)ElapsedTimeDisplay / 3000);
                            }
                            else
                            {
                                // The final group is never faded out, so the stats stay on screen.
                                if (DisplayIndex != DisplayIndexMax)
                                {
                                    // Fades out over 3000 ms after DisplayTimeLimit; at 6500 ms
                                    // the alpha is 1 - 1500/3000 = 0.5.
                                    DisplayAlpha[idx] = 1 - Math.Max(0, ((float)ElapsedTimeDisplay - DisplayTimeLimit) / 3000);
                                }
                            }
                        }
                    }
                }

                // After 8000 ms the next group starts and its timer restarts from 0.
                if (DisplayIndex < DisplayIndexMax && ElapsedTimeDisplay >= DisplayTimeLimit + 3000)
                {
                    DisplayIndex++;
                    ElapsedTimeDisplay = 0;
                }

                // Input is unlocked once the stats group (DisplayIndexMax) becomes current.
                if (BlockKeyboard && DisplayIndex == DisplayIndexMax)
                {
                    BlockKeyboard = false;
                }
            }

            UpdateMusic(game_time);
            // Keeps the parent menu screen drawing underneath this one.
            ParentMenuScreen.DrawWhenHidden = true;
        }

        private void UpdateMusic(GameTime game_time)
        {
            // While exiting with music on, the volume follows TransitionAlpha and reaches 0 as the
            // screen fades out.
            if (Settings.UserSettings.MusicOn && ScreenState == ScreenState.TransitionOff && IsExiting)
            {
                Managers.SoundManager.SetVolume(TransitionAlpha);
                return;
            }
            if (!TransitionOn && IsActive)
            {
                TransitionOn = true;
            }
        }

        /// <summary>
        /// After this screen has faded out, tells the parent menu to fade its music back in.
        /// </summary>
        private void FinalScreen_OnTransitionOffDone(object sender, EventArgs e)
        {
            if (ParentMenuScreen!= null)
            {
                ParentMenuScreen.FadeInMusic = true;
            }
        }

        /// <summary>
        /// Every exit path (keys, A button, touch) ends here and starts the transition-off.
        /// </summary>
        protected override void OnCancel()
        {
            ExitScreen();
        }

        public override void HandleInput(GameTime game_time, InputState input)
        {
            base.HandleInput(game_time, input);
            if (!BlockKeyboard)
            {
                IEnumerable<TouchLocation> states = input.CurrentTouchState;
                // Once unlocked, any touch location exits; the return stops after the first one.
                foreach (TouchLocation t in states)
                {
                    {
                        ExitButtonPressed = true;
                        SetMouseOff();
                        OnCancel();
                        return;
                    }
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch sprite_batch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.FontMenu;

            // Point sampling with clamping for every sprite and string in this pass.
            sprite_batch.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp);
            {
                for (int idx = 0; idx < Poses.Count; idx++)
                {
                    // Draws the always-visible logo and the items of the current group only.
                    if (DisplayOrder[idx] == -1 || DisplayOrder[idx] == DisplayIndex)
                    {
                        if (Textures[idx] != null)
                        {
                            // Final alpha is the colour times the screen transition times the
                            // item's fade, so items fade with the whole screen too.
                            sprite_batch.Draw(Textures[idx], Poses[idx], null, Colors[idx] * TransitionAlpha * DisplayAlpha[idx], 0, Vector2.Zero, Scales[idx], SpriteEffects.None, 0);
                        }
                        else
                        {
                            sprite_batch.DrawString(Fonts[idx], Info[idx], Poses[idx], Colors[idx] * TransitionAlpha * DisplayAlpha[idx], 0, Vector2.Zero, Scales[idx], SpriteEffects.None, 0);
                        }
                    }
                }
            }
            sprite_batch.End();

            base.Draw(gameTime);
        }
    }
}
