/*
 * Pause menu used while testing a level from the editor. It inherits its behaviour from
 * PauseScreen and replaces only the menu it builds. The controls are, in order: back, restart,
 * sound, music and exit.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


using MainComponents;
using MyGUI;
using Managers;

namespace Screens
{
	internal class PauseEditorGameTestScreen : PauseScreen
	{
		GameCampaignScreen GameScreenCurrent;
		/// <summary>
		/// Stored from the constructor.
		/// </summary>
		GameCampaignScreen LevelEditorScreen;

		public PauseEditorGameTestScreen(GameCampaignScreen level_editor, GameCampaignScreen game_screen, int level)
		: base(game_screen)
		{
			LevelEditorScreen = level_editor;
			GameScreenCurrent = game_screen;
		}

		protected override void CreateMenu()
		{
			// Buttons are a quarter of the screen wide. The form's x position, (Width - W) / 2,
			// centres that width.
			int W = GraphicManager.Width / 4;
			int H = 75;

			MainControls = new FormAutoFill("menu", (GraphicManager.Width - W ) / 2, GraphicManager.Height / 2, GraphicManager.Width, 100, false, 0, 10);
			MainControls.EnabledMouse = true;
			
			// This control is named "restart" but labelled "back", and its click resumes the game.
			MainControls.AddControl(new Button("restart", "back", new Rectangle(0, 0, W, H)));
			MainControls.LastControl.onClick += ResumeClicked;
			MainControls.LastControl.onMouseEnter += OnActivation;

			MainControls.AddControl(new Button("restart", "restart", new Rectangle(0, 0, W, H)));
			MainControls.LastControl.onClick += RestartClicked;
			MainControls.LastControl.onMouseEnter += OnActivation;
			
			MainControls.AddControl(new CheckBox("sound", "sound", new Rectangle(0, 0, W, H)));
            (MainControls.LastControl as CheckBox).Checked = MainComponents.Settings.UserSettings.SoundOn;
            MainControls.LastControl.onClick += sfxButton_Tapped;
            MainControls.LastControl.onClick += PlaySelectSound;
            MainControls.LastControl.onMouseEnter += OnActivation;

            MainControls.AddControl(new CheckBox("music", "music", new Rectangle(0, 0, W, H)));
            (MainControls.LastControl as CheckBox).Checked = MainComponents.Settings.UserSettings.MusicOn;
            MainControls.LastControl.onClick += musicButton_Tapped;
            MainControls.LastControl.onClick += PlaySelectSound;
            MainControls.LastControl.onMouseEnter += OnActivation;

			MainControls.AddControl(new Button("exit", "exit", new Rectangle(0, 0, W, H)));
			MainControls.LastControl.onClick += ExitClicked;
			MainControls.LastControl.onMouseEnter += OnActivation;
			
			GUIManager.AddControl(MainControls);
			
			// ActiveControlIndex starts at 0, so the back button has focus first.
			MainControls.Controls[ActiveControlIndex].Focus = true;

            if (IsMouseOn()) SetMouseOn(); else SetMouseOff();
		}
	}
}
