/*
 * After a local multiplayer match, shows "victory: team N" with a vertical button panel anchored
 * at the bottom-left. Restart loads a fresh game screen for the same level, followed by a
 * SyncLocalMultiplayerScreen countdown. Exit loads the main menu. UpdateTitle centers the title in
 * the area to the right of the panel and enlarges it during transitions.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using MainComponents;
using GameStateManagement;

namespace Screens
{
    internal class VictoryLocalMultiplayerScreen : MenuScreen
    {
        /// <summary>
        /// Kept so that Restart can rebuild the same level.
        /// </summary>
        protected int Level;

        public VictoryLocalMultiplayerScreen(int level, int team)
            : base("")
        {
            Level = level;
            Title = "victory: team " + team.ToString();
        }

        public override void Activate(bool instancePreserved)
        {
            base.Activate(instancePreserved);

            // The panel is built in Activate because it needs the viewport size from
            // ScreenManager.
            Vector2 viewport_size = new Vector2(
                ScreenManager.GraphicsDevice.Viewport.Width,
                ScreenManager.GraphicsDevice.Viewport.Height);

            GUI.Controls.Panel panel = new GUI.Controls.Panel(
                    GUI.Controls.GUIOrientation.Vertical,
                    ButtonSize, ButtonGap, viewport_size);

            GUI.Controls.Button new_game_button = new GUI.Controls.Button("New game");
            new_game_button.Tapped += NewGameButton_Tapped;
            panel.Add(new_game_button);

            GUI.Controls.Button restart_button = new GUI.Controls.Button("Restart");
            restart_button.Tapped += RestartButton_Tapped;
            panel.Add(restart_button);

            GUI.Controls.Button exit_button = new GUI.Controls.Button("Exit");
            exit_button.Tapped += ExitButton_Tapped;
            panel.Add(exit_button);

            panel.SetLocation(GUI.Controls.GUILocation.BottomLeft, Vector2.Zero);
            Menu = panel;
        }

        protected void RestartButton_Tapped(object sender, EventArgs e)
        {
            // The countdown screen comes after the game screen in the list, so it is added on top
            // of the new match.
            LoadingScreen.Load(ScreenManager, true,
                ControllingPlayer,
                new GameScreen[] { 
                    new GameLocalMultiplayerScreen(Level),
                    new SyncLocalMultiplayerScreen()
                });
        }

        protected void NewGameButton_Tapped(object sender, EventArgs e)
        {
        }

        private void ExitButton_Tapped(object sender, EventArgs e)
        {
            // Only the main menu is loaded.
            LoadingScreen.Load(ScreenManager, true,
                ControllingPlayer,
                new GameScreen[] { 
                    new MainMenuScreen(),
                });
        }

        protected override void UpdateTitle(SpriteFont font)
        {
            float menu_width = Menu.Size.X;
            // The title area starts at the panel's right edge. For example, on a 1280-wide screen
            // with a 300-wide panel, the title centers at x = 790.
            Rectangle titleSafeArea = new Rectangle((int)menu_width, 0,
                (int)(ScreenSize.X - menu_width),
                (int)ScreenSize.Y);

            // This squares the position, where other screens cube it. A position of 0.5 gives
            // scale 1 + 0.25 * 10 = 3.5.
            float trans = (float)Math.Pow(TransitionPosition, 2);
            TitleScale = 1 + trans * 10;
            TitleColor = TitleColorInit * TransitionAlpha;
            TitlePosition = new Vector2(titleSafeArea.Center.X, titleSafeArea.Center.Y);
            TitleOrigin = font.MeasureString(Title) / 2;
        }
    }

}
