/*
 * Options menu shown over a parent screen. It is a row of icon buttons and check boxes that write
 * user settings directly when clicked. The constructor records the starting fullscreen setting.
 * CreateMenu builds the controls, adding the touch-thumb box and the fullscreen box only on some
 * input setups and platforms. Leaving through the back button, B, Back or Escape ends in OnCancel.
 * OnCancel brings the parent back, saves the settings and, if fullscreen changed, asks a
 * MainMenuScreen parent to change screen mode.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using GameStateManagement;
using Managers;
using MainComponents;

using MyGUI;

namespace Screens
{
	/// <summary>
	/// The options screen is brought up over the top of the main menu
	/// screen, and gives the user a chance to configure the game
	/// in various hopefully useful ways.
	/// </summary>
	public class OptionsScreen : MenuScreen
	{
		GameScreen ParentScreen;
		
		bool ShowInputButton = true;
		/// <summary>
		/// Kept for OnCancel, which compares it with the setting as it is on exit.
		/// </summary>
		bool FullScreenInit;
		
		public OptionsScreen(GameScreen parent_screen, bool show_input_button = true)
			: base(" ")
		{
			ParentScreen = parent_screen;
			ShowInputButton = show_input_button;
			
			FullScreenInit = MainComponents.Settings.UserSettings.FullScreen;

			// The same one-second on-delay is also set on the parent screen, so it applies when
			// OnCancel makes the parent transition back on.
			TransitionOnTimeDelay = TimeSpan.FromSeconds(1f);
			TransitionOnTime = TimeSpan.FromSeconds(0.5f);
			TransitionOffTime = TimeSpan.FromSeconds(0.5f);

			ParentScreen.TransitionOnTimeDelay = TimeSpan.FromSeconds(1f);
		}

		public override void Activate(bool instancePreserved)
		{
			base.Activate(instancePreserved);
			
			// Set after base.Activate, which has already run CreateMenu. It is read only later,
			// when UpdateTitle runs in Draw.
			TitlePositionOrigin = new Vector2(200, 100);
		}
		
		protected override void CreateMenu()
		{
			int W = 156;
			int H = 156;

			MainControls = new FormAutoFill("option_menu", GraphicManager.Width / 2, GraphicManager.Height / 2, GraphicManager.Width, 100, true, 0, 32);

			// Controls are added in this fixed order: back, reset, sound, music, gamepad, then the
			// optional boxes. So keyboard, gamepad and flick steps visit them in that order.
			MainControls.AddControl(new Button("back", "", new Rectangle(0, 0, W, H), GraphicManager.GUIButtonBack));
			MainControls.LastControl.onClick += BackButtonTapped;
			// Handlers run in the order added, so the action runs before the select sound. For
			// sound, this means switching it on is heard at once.
			MainControls.LastControl.onClick += PlaySelectSound;
			// Hovering a control makes it the focused one, so mouse and keyboard or gamepad share
			// one selection.
			MainControls.LastControl.onMouseEnter += OnActivation;
			
			MainControls.AddControl(new Button("reset", "", new Rectangle(0, 0, W, H), GraphicManager.GUIButtonReset));
			MainControls.LastControl.onClick += ResetButtonTapped;
			MainControls.LastControl.onClick += PlaySelectSound;
			MainControls.LastControl.onMouseEnter += OnActivation;
			
			MainControls.AddControl(new CheckBox("sound", "", new Rectangle(0, 0, W, H), GraphicManager.GUIRadioButtonSound));
            (MainControls.LastControl as CheckBox).Checked = MainComponents.Settings.UserSettings.SoundOn;
            MainControls.LastControl.onClick += sfxButton_Tapped;
            MainControls.LastControl.onClick += PlaySelectSound;
            MainControls.LastControl.onMouseEnter += OnActivation;

            MainControls.AddControl(new CheckBox("music", "", new Rectangle(0, 0, W, H), GraphicManager.GUIRadioButtonMusic));
            (MainControls.LastControl as CheckBox).Checked = MainComponents.Settings.UserSettings.MusicOn;
            MainControls.LastControl.onClick += musicButton_Tapped;
            MainControls.LastControl.onClick += PlaySelectSound;
            MainControls.LastControl.onMouseEnter += OnActivation;

            MainControls.AddControl(new CheckBox("gamepad", "", new Rectangle(0, 0, W, H), GraphicManager.GUIButtonGamepadRotation));
            (MainControls.LastControl as CheckBox).Checked = MainComponents.Settings.UserSettings.GamepadRotated;
            MainControls.LastControl.onClick += GamepadRotatedButton_Tapped;
            MainControls.LastControl.onClick += PlaySelectSound;
            MainControls.LastControl.onMouseEnter += OnActivation;

			// Added only when touch is among the input methods.
			if(MainComponents.Settings.Input.Contains(UserInput.Touch))
			{
				MainControls.AddControl(new CheckBox("dpad_thumb", "", new Rectangle(0, 0, W, H), GraphicManager.GUIButtonDpadThumb));
				(MainControls.LastControl as CheckBox).Checked = MainComponents.Settings.UserSettings.TouchThumb;
				MainControls.LastControl.onClick += DpadTouchButton_Tapped;
				MainControls.LastControl.onClick += PlaySelectSound;
				MainControls.LastControl.onMouseEnter += OnActivation;
			}
			
			// Fullscreen is offered only when window mode is available and the platform is not
			// IOS, TVOS or ANDROID.
			if(MainComponents.Settings.Platform != "IOS" && 
			   MainComponents.Settings.Platform != "TVOS" && 
				MainComponents.Settings.Platform != "ANDROID" &&
				MainComponents.Settings.WindowModeAvailable)
			{
				MainControls.AddControl(new CheckBox("fullscreen", "", new Rectangle(0, 0, W, H), GraphicManager.GUIRadioButtonFullscreen));
				(MainControls.LastControl as CheckBox).Checked = MainComponents.Settings.UserSettings.FullScreen;
				MainControls.LastControl.onClick += FullScreenButton_Tapped;
				MainControls.LastControl.onClick += PlaySelectSound;
				MainControls.LastControl.onMouseEnter += OnActivation;
			}

            GUIManager.AddControl(MainControls);
			
			// ActiveControlIndex starts at 0, so the back button has focus first.
			MainControls.Controls[ActiveControlIndex].Focus = true;

            if (IsMouseOn()) SetMouseOn(); else SetMouseOff();
        }

        #region Handle Input

        void ResetButtonTapped(Control sender)
        {
			MainComponents.Settings.UserSettings.Reset();
        }
		
		void DifficultyButtonTapped(Control sender)
		{
			bool A = (sender as CheckBox).Checked;
			MainComponents.Settings.UserSettings.SetDifficultyEasy(A);
		}

		void BackButtonTapped(Control sender)
        {
            OnCancel();
        }

        void sfxButton_Tapped(Control sender)
        {
			// Each check box handler copies the box's Checked state into the matching setting.
			// Nothing is saved until OnCancel.
			MainComponents.Settings.UserSettings.SoundOn = (sender as CheckBox).Checked;
        }

        void musicButton_Tapped(Control sender)
        {
			MainComponents.Settings.UserSettings.MusicOn = (sender as CheckBox).Checked;
			// Starts or stops the menu track at once to match the new setting.
			PlayMusic();
        }

        void GamepadRotatedButton_Tapped(Control sender)
        {
			MainComponents.Settings.UserSettings.GamepadRotated = (sender as CheckBox).Checked;
		}

        void DpadTouchButton_Tapped(Control sender)
        {
			MainComponents.Settings.UserSettings.TouchThumb = (sender as CheckBox).Checked;
		}

        void FullScreenButton_Tapped(Control sender)
        {
			MainComponents.Settings.UserSettings.FullScreen = (sender as CheckBox).Checked;
		}

        protected override void OnCancel()
        {
			// The parent is put into its transition-on state before this screen exits.
			ParentScreen.SetScreenStateTransitionOn();
			
			// Settings are saved on every exit, whichever control changed them.
			MainComponents.Settings.UserSettings.Save();

			// The mode change is passed on only when the parent is a MainMenuScreen.
			if(MainComponents.Settings.UserSettings.FullScreen != FullScreenInit && ParentScreen is MainMenuScreen)
			{
				(ParentScreen as MainMenuScreen).ChangeScreenMode = true;
			}

            ExitScreen();
        }
		
		#endregion

		public override void Draw(GameTime gameTime)
		{
			base.Draw(gameTime);
		}
	}
}
