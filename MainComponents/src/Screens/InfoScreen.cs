/*
 * Shows a credits screen: a form of five text buttons, plus a back button on iOS and on Android
 * devices other than TV. The screen waits before fading in, and it also sets its parent's
 * on-transition delay. OnCancel, reached from the back button, returns the parent to its
 * transition-on state, saves the user settings and exits.
 */
using GameStateManagement;
using Managers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MyGUI;
using System;
using MainComponents;

namespace Screens
{
    public class InfoScreen : MenuScreen
    {
        private GameScreen ParentScreen;
        private bool ShowInputButton;

        public InfoScreen(GameScreen parent_screen, bool show_input_button = true)
            : base(" ")
        {
            ParentScreen = parent_screen;
            ShowInputButton = show_input_button;
            // The screen waits one second and then fades in over half a second; it fades out over
            // half a second.
            TransitionOnTimeDelay = TimeSpan.FromSeconds(1.0);
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            // The parent's delay is changed here and is not set back anywhere in this screen.
            ParentScreen.TransitionOnTimeDelay = TimeSpan.FromSeconds(1.0);
        }
        public override void Activate(Boolean instancePreserved)
        {
            base.Activate(instancePreserved);

            TitlePositionOrigin = new Vector2(200.0F, 100);
        }

        protected override void CreateMenu()
        {
            int w = GraphicManager.Width / 3;
            int h = 156;

            // The x position centers a column w wide: with a screen 1920 wide, w = 640 and x =
            // (1920 - 640) / 2 = 640. The form's top is at half the screen height.
            MainControls = new FormAutoFill("option_menu", (GraphicManager.Width - w) / 2, GraphicManager.Height / 2, GraphicManager.Width, 100, false, 0, 10);
            // Each credit is a transparent button 156 pixels tall with cream text. No click
            // handler is attached, so these buttons only show text and react to the mouse entering
            // them.
            MainControls.AddControl(new Button("develoment", "developed by ixvolor", new Rectangle(0, 0, w, h), GraphicManager.GUIButtonTransperent));
            MainControls.LastControl.TextColor = new Color(255, 237, 197);
            MainControls.LastControl.onMouseEnter += OnActivation;

            MainControls.AddControl(new Button("art", "art by Lena Stroud", new Rectangle(0, 0, w, h), GraphicManager.GUIButtonTransperent));
            MainControls.LastControl.TextColor = new Color(255, 237, 197);
            MainControls.LastControl.onMouseEnter += OnActivation;

            MainControls.AddControl(new Button("music", "music by Owen Pike & Ida Marsh", new Rectangle(0, 0, w, h), GraphicManager.GUIButtonTransperent));
            MainControls.LastControl.TextColor = new Color(255, 237, 197);
            MainControls.LastControl.onMouseEnter += OnActivation;

            MainControls.AddControl(new Button("story", "story by Arne Tollef", new Rectangle(0, 0, w, h), GraphicManager.GUIButtonTransperent));
            MainControls.LastControl.TextColor = new Color(255, 237, 197);
            MainControls.LastControl.onMouseEnter += OnActivation;

            MainControls.AddControl(new Button("version", "v 1.9", new Rectangle(0, 0, w, h), GraphicManager.GUIButtonTransperent));
            MainControls.LastControl.TextColor = new Color(255, 237, 197);
            MainControls.LastControl.onMouseEnter += OnActivation;

            GUIManager.AddControl(MainControls);

            // Button size is 50 on other platforms, 100 on iOS or Android phones, and 75 on other
            // iOS or Android devices.
            int gap = Settings.GUIButtonGap;
            int button_dim = 50;
            if (Settings.Platform == "IOS" || Settings.Platform == "ANDROID")
            {
                if (Settings.Device == "Phone")
                {
                    button_dim = 100;
                }
                else
                {
                    button_dim = 75;
                }
            }

            // On phones the back button sits 100 pixels from the left edge; elsewhere it sits one
            // gap in from both edges.
            if (Settings.Platform == "IOS" || (Settings.Platform == "ANDROID" && Settings.Device != "TV"))
            {
                int x = gap;
                int y = gap;
                if (Settings.Device == "Phone")
                {
                    x = 100;
                }
                Button sfx_button = new Button("back", "", new Rectangle(x, y, button_dim, button_dim), GraphicManager.GUIButtonBackTransperent2);
                // Handlers run in the order they were added: first BackButtonTapped, which goes
                // through OnCancel, then the select sound.
                sfx_button.onClick += BackButtonTapped;
                sfx_button.onClick += PlaySelectSound; ;
                sfx_button.onMouseEnter += OnActivation;
                GUIManager.AddControl(sfx_button);
            }

            // ActiveControlIndex indexes MainControls.Controls directly, so it must point at one
            // of the five credit buttons.
            MainControls.Controls[ActiveControlIndex].Focus = true;
            if (IsMouseOn()) { SetMouseOn(); }
            else { SetMouseOff(); }
        }

        /// <summary>
        /// This override is empty, so nothing reacts when the active index changes.
        /// </summary>
        protected override void ActiveIndexChanged()
        {
        }

        /// <summary>
        /// This override is empty, so navigation requests leave the active index and focus where
        /// CreateMenu set them.
        /// </summary>
        protected override void UpdateActiveIndex(int new_active_index)
        {
        }

        private void DifficultyButtonTapped(Control sender)
        {
            bool on = (sender as CheckBox).Checked;
            Settings.UserSettings.SetDifficultyEasy(on);
        }

        private void BackButtonTapped(Control sender)
        {
            OnCancel();
        }

        private void sfxButton_Tapped(Control sender)
        {
            Settings.UserSettings.SoundOn = (sender as CheckBox).Checked;
        }

        private void musicButton_Tapped(Control sender)
        {
            Settings.UserSettings.MusicOn = (sender as CheckBox).Checked;
            PlayMusic();
        }

        protected override void OnCancel()
        {
            // The parent is restored to its transition-on state before the settings are saved and
            // this screen exits.
            ParentScreen.SetScreenStateTransitionOn();

            Settings.UserSettings.Save();
            ExitScreen();
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }
    }
}
