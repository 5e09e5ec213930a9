/*
 * Shows the menu that appears after a campaign level is lost. It offers three buttons: restart
 * reloads the same level through the loading screen, options opens the options screen on top of
 * this one, and exit loads the main menu. Activate sets the title origin and then builds the menu,
 * so the buttons are recreated on each activation.
 */
using GameStateManagement;
using Managers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MyGUI;
using System;

namespace Screens
{
    class DefeatCampaignScreen : MenuScreen
    {
        /// <summary>
        /// Kept so that restart can rebuild the same level.
        /// </summary>
        private int Level;
        public DefeatCampaignScreen(int level) : base("defeat")
        {
            Level = level;
        }

        public override void Activate(bool instancePreserved)
        {
            base.Activate(instancePreserved);

            TitlePositionOrigin = new Vector2(200, 100);
            CreateMenu();
        }

        protected override void CreateMenu()
        {
            // The form starts halfway down the screen and spans the full width, with each button
            // 100 pixels high.
            var form = new FormAutoFill("menu", 0, GraphicManager.Height / 2, GraphicManager.Width, 100, false, 0, 1);

            form.AddControl(new Button("restart", "restart", new Rectangle(0, 0, GraphicManager.Width, 100)));
            form.LastControl.onClick += RestartClicked;

            form.AddControl(new Button("restart", "options", new Rectangle(0, 0, GraphicManager.Width, 100)));
            form.LastControl.onClick += OptionsClicked;

            form.AddControl(new Button("exit", "exit", new Rectangle(0, 0, GraphicManager.Width, 100)));
            form.LastControl.onClick += ExitClicked;

            GUIManager.AddControl(form);
        }

        protected virtual void ResumeClicked(MyGUI.Control sender)
        {
            OnCancel();
        }

        protected virtual void RestartClicked(MyGUI.Control sender)
        {

            // Replaces the current screens with a new campaign screen for the same level.
            LoadingScreen.Load(ScreenManager, true, ControllingPlayer,
                               new GameCampaignScreen(Level, true));
        }

        protected virtual void OptionsClicked(MyGUI.Control sender)
        {
            ScreenManager.AddScreen(new OptionsScreen(this, false), ControllingPlayer, false, true, 0);
        }

        protected virtual void ExitClicked(MyGUI.Control sender)
        {
            LoadingScreen.Load(ScreenManager, false, null,
                               new MainMenuScreen());
        }

        /// <summary>
        /// The title is centred in the area to the right of the menu. It grows with the square of
        /// the transition position and fades with the transition alpha: a position of 0.5 gives a
        /// scale of 1 + 0.25*10 = 3.5, and a position of 0 gives normal size.
        /// </summary>
        protected override void UpdateTitle(SpriteFont font)
        {
            float menu_width = Menu.Size.X;

            var title_rec = new Rectangle((int)menu_width, 0, (int)(ScreenSize.X - menu_width), (int)ScreenSize.Y);

            var scale_sqr = (float)Math.Pow(TransitionPosition, 2);
            TitleScale = 1 + scale_sqr * 10;

            TitleColor = TitleColorInit * TransitionAlpha;
            TitlePosition = new Vector2((float)title_rec.Center.X, (float)title_rec.Center.Y);
            TitleOrigin = font.MeasureString(Title) / 2;
        }
    }
}
