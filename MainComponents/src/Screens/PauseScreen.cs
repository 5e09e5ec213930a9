/*
 * A pause menu shown over a running campaign screen, holding that screen so that its buttons can
 * act on it. CreateMenu builds five controls in a fixed order: resume, restart, sound toggle,
 * music toggle and exit. Resume, restart and the non-player-one exit close the menu through
 * OnCancel, which saves the user settings first. When player one exits, the game screen is torn
 * down and its physics are disposed later by a one-shot handler on its transition-off event.
 */
using System;
using Managers;
using Microsoft.Xna.Framework;

namespace Screens
{
    /// <summary>
    /// The pause menu comes up over the top of the game,
    /// giving the player options to resume or quit.
    /// </summary>
    public class PauseScreen : MenuScreen
    {
        /// <summary>
        /// The campaign screen underneath this menu: restart and exit call into it, and exit also
        /// hooks its transition-off event.
        /// </summary>
        private GameCampaignScreen GameScreen;
        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public PauseScreen(GameCampaignScreen game_screen)
            : base("")
        {
            this.GameScreen = game_screen;
            this.TransitionOnTime = TimeSpan.FromSeconds(0.5);
            this.TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void Activate(bool instancePreserved)
        {
            TitlePositionOrigin = new Vector2(200f, 100f);
            base.Activate(instancePreserved);
        }

        /// <summary>
        /// Each AddControl is followed by handlers attached through LastControl, so the handlers
        /// must come straight after their own AddControl. The add order also fixes the Controls
        /// indices: 0 back, 1 restart, 2 sound, 3 music, 4 exit.
        /// </summary>
        protected override void CreateMenu()
        {
            int width = 156;
            int height = 156;
            // The form's first two coordinates are half the screen width and height.
            MainControls = new MyGUI.FormAutoFill("pause_menu", GraphicManager.Width / 2,GraphicManager.Height / 2, GraphicManager.Width, 100, true);
            MainControls.EnabledMouse = true;

            MainControls.AddControl(new MyGUI.Button("back", "", new Rectangle(0, 0, width, height), GraphicManager.GUIButtonBack));
            MainControls.LastControl.onClick += this.ResumeClicked;
            MainControls.LastControl.onMouseEnter += this.OnActivation;

            MainControls.AddControl(new MyGUI.Button("restart", "", new Rectangle(0, 0, width, height), GraphicManager.GUIButtonReset));
            MainControls.LastControl.onClick += this.RestartClicked;
            MainControls.LastControl.onMouseEnter += this.OnActivation;           

            // The checkbox starts from the stored setting, so the toggle shows the current state
            // when the menu opens.
            MainControls.AddControl(new MyGUI.CheckBox("sound", "", new Rectangle(0, 0, width, height), GraphicManager.GUIRadioButtonSound));
            ((MyGUI.CheckBox)MainControls.LastControl).Checked = MainComponents.Settings.UserSettings.SoundOn;
            // Multicast handlers run in the order they were added, so the setting is updated
            // before the select sound plays.
            MainControls.LastControl.onClick += this.sfxButton_Tapped;
            MainControls.LastControl.onClick += this.PlaySelectSound;
            MainControls.LastControl.onMouseEnter += this.OnActivation;

            MainControls.AddControl(new MyGUI.CheckBox("music", "", new Rectangle(0, 0, width, height), GraphicManager.GUIRadioButtonMusic));
            ((MyGUI.CheckBox)MainControls.LastControl).Checked = MainComponents.Settings.UserSettings.MusicOn;
            MainControls.LastControl.onClick += this.musicButton_Tapped;
            MainControls.LastControl.onClick += this.PlaySelectSound;
            MainControls.LastControl.onMouseEnter += this.OnActivation;

            MainControls.AddControl(new MyGUI.Button("exit", "", new Rectangle(0, 0, width, height), GraphicManager.GUIButtonExit));
            MainControls.LastControl.onClick += this.ExitClicked;
            MainControls.LastControl.onMouseEnter += this.OnActivation;
 
            GUIManager.AddControl(MainControls);
            // ActiveControlIndex comes from the base menu and must be 0 to 4 here, since only five
            // controls exist.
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

        #endregion


        #region Handle Input


        protected virtual void ResumeClicked(MyGUI.Control sender)
        {
            this.OnCancel();
        }
        /// <summary>
        /// Projectiles are cleared before the level restarts in place, then the menu closes and
        /// settings are saved.
        /// </summary>
        protected virtual void RestartClicked(MyGUI.Control sender)
        {
            GameScreen.KillProjectiles ();
            GameScreen.Restart();
            OnCancel();
        }
        protected void sfxButton_Tapped(MyGUI.Control sender)
        {            
            // The cast holds because this handler is attached only to the sound checkbox; the
            // setting simply copies its Checked value.
            MainComponents.Settings.UserSettings.SoundOn = ((MyGUI.CheckBox)sender).Checked;
        }
        protected void musicButton_Tapped(MyGUI.Control sender)
        {
            MainComponents.Settings.UserSettings.MusicOn = ((MyGUI.CheckBox)sender).Checked;
            // PlayMusic reads MusicOn, so the setting must be written before this call for the new
            // state to take effect.
            this.PlayMusic();
        }
        /// <summary>
        /// Starts the next track when music is on and stops the current track when it is off.
        /// </summary>
        protected override void PlayMusic()
        {
            if (MainComponents.Settings.UserSettings.MusicOn)
                Managers.SoundManager.PlayNextTrack();
            else
                Managers.SoundManager.StopTrack();
        }
        /// <summary>
        /// Opens the options screen on top of this one, with this screen passed as its parent.
        /// </summary>
        protected virtual void OptionsClicked(MyGUI.Control sender)
        {
            
             ScreenManager.AddScreen(new OptionsScreen(this, false), ControllingPlayer,false);
        }

        /// <summary>
        /// Only player one tears down the game; any other controlling player, or a null one, just
        /// closes the pause menu.
        /// </summary>
        protected virtual void ExitClicked(MyGUI.Control sender)
        {
            if (ControllingPlayer == Microsoft.Xna.Framework.PlayerIndex.One)
            {
                // The game screen's background is set to the first entry of the main background
                // list before it leaves.
                GameScreen.SetBackgroundInd(MainComponents.Settings.BackgroundsIndMain[0]);
                // Removing before adding keeps exactly one subscription even if exit is clicked
                // more than once.
                GameScreen.OnTransitionOffDone -= GameScreen_OnTransitionOffDone;
                GameScreen.OnTransitionOffDone += GameScreen_OnTransitionOffDone;
                GameScreen.UseTrasitionAlphaInMenu = true;
                // Physical objects are removed now, but DisposePhysics waits until the
                // transition-off finishes.
                GameScreen.RemovePhysicalObjects();
                GameScreen.FadeOutMusic = true;
                GameScreen.ExitScreen();
                this.ExitScreen();
            }
            else
            {
                OnCancel();
            }
        }

        /// <summary>
        /// One-shot handler: it unsubscribes itself first, so a later transition-off does not
        /// dispose the physics a second time.
        /// </summary>
        void GameScreen_OnTransitionOffDone(object sender, EventArgs e)
        {
            GameScreen.OnTransitionOffDone -= GameScreen_OnTransitionOffDone;
            GameScreen.DisposePhysics();
        }

        protected virtual void ResumeButton_Tapped(object sender, EventArgs e)
        {
            OnCancel();
        }

        protected virtual void OptionsButton_Tapped(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new OptionsScreen(this, false), this.ControllingPlayer,false);
        }
        protected virtual void RestartButton_Tapped(object sender, EventArgs e)
        {
            // Unlike RestartClicked, this builds a new campaign screen for the same level and
            // loads it through the loading screen.
            LoadingScreen.Load(this.ScreenManager, true, this.ControllingPlayer, new GameCampaignScreen(GameScreen.Level,true));
        }

        protected virtual void ExitButton_Tapped(object sender, EventArgs e)
        {
            // Loads the main menu with no controlling player.
            LoadingScreen.Load(this.ScreenManager, false, null, new MainMenuScreen());
        }

        /// <summary>
        /// Saving here persists the sound and music toggles before the menu closes.
        /// </summary>
        protected override void OnCancel()
        {
            MainComponents.Settings.UserSettings.Save();
            this.ExitScreen();
        }


        #endregion

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }

    }
}
