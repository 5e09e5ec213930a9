/*
 * Renders a preview image of every campaign level to a file, one level per Update and Draw pair,
 * while showing a progress message. Update builds and activates a campaign screen for
 * CurrentLevel. The next Draw renders it, saves the render target, exits it and advances the
 * counter. ScreenLoadded passes control between the two methods, and AllScreenLoadded stops the
 * cycle after the last level.
 */
using Managers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Input = GameStateManagement;
using MyGUI;

namespace Screens
{
    public class RenderLevelIconsScreen : MenuScreen
    {

        private GameCampaignScreen GameScreen;
        /// <summary>
        /// 1-based level counter; it runs through TotalCampaignLevels inclusive.
        /// </summary>
        private int CurrentLevel ;
        private bool AllScreenLoadded;
        /// <summary>
        /// Update sets this flag and Draw clears it, so each level is built once and saved once.
        /// </summary>
        private bool ScreenLoadded;
        public RenderLevelIconsScreen()
            : base("")
        {
            CurrentLevel = 1;            
        }
      
        public override void Update(GameTime game_time, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(game_time, otherScreenHasFocus, coveredByOtherScreen);
            if (!AllScreenLoadded && !ScreenLoadded)
            { 
                // Its objects load in the constructor (this screen never updates it), and it
                // draws into SceneRenderTarget2, the target saved below.
                GameScreen = new GameCampaignScreen(CurrentLevel, false);
                GameScreen.Draw2Screen = false;
                GameScreen.ScreenManager = ScreenManager;
                GameScreen.Activate(false);
                ScreenLoadded = true;
            }
        }        

        public override void Draw(GameTime gameTime)
        {
            if (!AllScreenLoadded && ScreenLoadded)
            {
                GameScreen.Draw(gameTime);
                // The name is the icons path plus the level padded to three digits, for example
                // level 7 gives "Level007", saved at 225 by 112.
                GraphicManager.SaveRTToFile(string.Format("{0}Level{1:000}", MainComponents.Settings.CampaignIconsPath, CurrentLevel),
                    GraphicManager.SceneRenderTarget2,
                    225,
                    112);

                GameScreen.ExitScreen();
                CurrentLevel++;
                // With 20 levels, saving level 20 moves the counter to 21, which sets the flag,
                // and no further screens are built.
                if (CurrentLevel > MainComponents.Settings.TotalCampaignLevels)
                {
                    AllScreenLoadded = true;
                }
                ScreenLoadded = false;
            }

            string message = "";
            if (!AllScreenLoadded)
            {
                // Because the counter has already moved on in Draw, the message shows the level
                // that is built next.
                message = "rendering level preview:" + CurrentLevel.ToString();
            }
            else
            {
                message = "all level previews are rendered";
            }

            Vector2 size = GraphicManager.FontMenuSmall.MeasureString(message);
            // Centres the message by subtracting its measured size from the screen size and
            // halving.
            Vector2 position = new Vector2((GraphicManager.Width - size.X) /2 , (GraphicManager.Height - size.Y) / 2);

            // The levels are drawn off screen, so nothing else clears the screen under the message.
            GraphicManager.Clear(Color.Black);
            GraphicManager.SpriteBatch.Begin();
            GraphicManager.SpriteBatch.DrawString(GraphicManager.FontMenuSmall, message, position, Color.Red);
            GraphicManager.SpriteBatch.End();
            
        }       

    }
}
