/*
 * Runs the hand-off between two campaign levels. The constructor builds and activates the next
 * GameCampaignScreen for Level + 1 with its menu and touch controls hidden, and sets Title to that
 * level number. Activate makes the current game screen exit, and its physics is disposed only
 * after its transition-off ends. Update keeps updating the next screen until its level is loaded.
 * Once this screen is fully transitioned on, Update enables the next screen's menu, starts its
 * world appearance, adds it to the ScreenManager and exits. Draw is overridden to draw nothing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;
using MainComponents;
using Microsoft.Xna.Framework.Input.Touch;
using MyGUI;


namespace Screens
{
    /// <summary>
    /// Shows the next level number while the next campaign level loads.
    /// </summary>
    class VictoryCampaignScreen : MenuScreen
    {
        #region Fields
        Rectangle BkgArea;
        Color BkgColor;
        Color BkgColorInit;

        readonly GameCampaignScreen GameScreen;
        readonly GameCampaignScreen NextGameScreen;

        int BkgHeight = 100;

        bool InitAnimUpdated = false;
        float ElapsedTime = 0;
        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public VictoryCampaignScreen(GameCampaignScreen game_screen)
            : base("victory")
        {
            GameScreen = game_screen;

            TransitionOnTime = TimeSpan.FromSeconds(2.0);
            TransitionOffTime = TimeSpan.FromSeconds(2.0);

            // The next screen is activated here so that Update can drive it before it joins the
            // ScreenManager.
            NextGameScreen = new GameCampaignScreen(GameScreen.Level + 1, GameScreen, true);
            NextGameScreen.DrawMenu = false;
            NextGameScreen.DrawTouchControls = false;
            NextGameScreen.Draw2Screen = true;
            NextGameScreen.TopView = false;
            NextGameScreen.Activate(false);
            NextGameScreen.SpawnIsActive = true;
            NextGameScreen.ParentMenuScreen = GameScreen.ParentMenuScreen;
            NextGameScreen.Team = GameScreen.Team;

            // The title shows the number of the level being loaded, not the one just finished.
            Title = (GameScreen.Level + 1).ToString();
        }


        public override void Activate(bool instancePreserved)
        {
            base.Activate(instancePreserved);

            TitlePositionOrigin = new Vector2(200, 100);
            BkgColorInit = Color.White;
            TitleColorInit = Color.Black;

            // The band's full height is half the screen. UpdateTitle then scales it by
            // TransitionAlpha.
            BkgHeight = (int)(ScreenSize.Y * 0.5f);
            BkgArea = new Rectangle(0,
                (int)(ScreenSize.Y - BkgHeight) / 2,
                (int)ScreenSize.X,
                BkgHeight);
            LoadNext();
        }

        /// <summary>
        /// Fills in the latter part of the constructor.
        /// </summary>
        protected override void CreateMenu()
        {
        }


        #endregion

        
        #region LoadNext

        private void LoadNext()
        {
            // At Settings.LevelMax the current screen is neither exited nor disposed.
            if (GameScreen.Level != Settings.LevelMax)
            {
                // Removing the handler before adding it keeps it attached once, even if Activate
                // runs again.
                GameScreen.OnTransitionOffDone -= GameScreen_OnTransitionOffDone;
                GameScreen.OnTransitionOffDone += GameScreen_OnTransitionOffDone;

                // Physical objects are removed now, while DisposePhysics waits until the
                // transition-off has finished.
                GameScreen.RemovePhysicalObjects();
                GameScreen.ExitScreen();
            }
        }

        private void GameScreen_OnTransitionOffDone(object sender, EventArgs e)
        {
            // The handler detaches itself so the disposal happens only once.
            GameScreen.OnTransitionOffDone -= GameScreen_OnTransitionOffDone;
            GameScreen.DisposePhysics();
        }

        #endregion

        protected override void UpdateTitle(SpriteFont font)
        {
            float trans = (float)Math.Pow(TransitionPosition, 3);
            TitleScale = 1 + trans * 10;
            TitleColor = TitleColorInit * TransitionAlpha;

            BkgColor = BkgColorInit * TransitionAlpha;
            // The band grows from its center. For example, on a 720-pixel screen BkgHeight is 360,
            // and at alpha 0.5 the height is 180 with Y = 270.
            BkgArea.Y = (int)((ScreenSize.Y - BkgHeight * TransitionAlpha) / 2);
            BkgArea.Height = (int)(BkgHeight * TransitionAlpha);

            TitlePosition = new Vector2(BkgArea.Center.X, BkgArea.Center.Y);
            TitleOrigin = font.MeasureString(Title) / 2;
        }

        public override void Update(GameTime game_time,
            bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(game_time, otherScreenHasFocus, coveredByOtherScreen);

            if (NextGameScreen != null)
            { 
                // While the next level is loading it is updated here and the hand-off is held
                // back, so this screen cannot exit before loading finishes.
                if (!NextGameScreen.LevelIsLoaded)
                {
                    NextGameScreen.Update(game_time, otherScreenHasFocus, coveredByOtherScreen);
                    return;
                }

                // A TransitionPosition of 0 means this screen has fully transitioned on, so with a
                // 2-second TransitionOnTime the hand-off waits for that transition to finish.
                if (TransitionPosition == 0)
                {
                    NextGameScreen.SpawnIsActive = true;
                    NextGameScreen.DrawMenu = true;
                    NextGameScreen.StartWorldApperance();
                    NextGameScreen.UpdateInitAnimation();

                    ScreenManager.AddScreen(NextGameScreen, ControllingPlayer, false,
                        false,
                        -1);
                    // This screen leaves only after the next game screen has been added.
                    ExitScreen();
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
        }


        /// <summary>
        /// Cancel input is ignored, so the player cannot back out during the hand-off.
        /// </summary>
        protected override void OnCancel() { }
    }
}
