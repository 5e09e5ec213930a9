/*
 * Runs a three-second countdown and then exits. Each Update subtracts the frame time, and
 * StopCondition calls OnCancel once the count reaches zero or below. Update then works out the
 * digit to show and how far the current second has run. Draw renders that digit at the center of
 * the viewport, scaled and faded by that progress, so each digit shrinks in from large and
 * transparent to normal size and opaque.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;
using GUI.Controls;
using MainComponents;

namespace Screens
{
    class SyncLocalMultiplayerScreen : GameScreen
    {
        protected float CountdownTransition = 0;
        /// <summary>
        /// CountdownInit is not read in this class; Countdown itself starts at 3000 ms.
        /// </summary>
        protected int CountdownInit = 3000;
        protected int Countdown = 3000;
        protected string CountdownStr = "";

        public SyncLocalMultiplayerScreen() { }

        protected virtual void UpdateCountDown(GameTime gameTime)
        {
            // Whole frame milliseconds are subtracted, so Countdown can end a few milliseconds
            // below zero.
            Countdown -= (int)gameTime.ElapsedGameTime.TotalMilliseconds; 
        }

        protected void StopCondition(MyGameTime game_time)
        {
            if (Countdown <= 0)
                OnCancel();
        }

        public virtual void OnCancel() { ExitScreen(); }

        public override void Update(GameTime gameTime,
            bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            UpdateCountDown(gameTime);
            // StopCondition reads only Countdown, so the default argument has no effect.
            StopCondition(default(MyGameTime));


            // This splits the count into whole seconds and a fraction. For example, 2400 gives d =
            // 2, CountdownTransition 0.4 and the string "3". A value of -16 gives d = -1 and the
            // string "0".
            float d = (float)Math.Floor(Countdown / 1000.0f);
            CountdownTransition = (Countdown - d * 1000) / 1000;
            CountdownStr = ((float)(d + 1.0f)).ToString();
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Microsoft.Xna.Framework.Graphics.SpriteFont font = ScreenManager.FontMenuTitle;

            // The whole viewport is used, so the digit sits at the exact screen center.
            Rectangle titleSafeArea = new Rectangle(0, 0,
                ScreenManager.GraphicsDevice.Viewport.Width,
                ScreenManager.GraphicsDevice.Viewport.Height);

            // Near the start of each second CountdownTransition is close to 1, giving scale 16 and
            // an almost transparent color. It falls toward 0, giving scale 1 and full grey.
            float TitleScale = 1 + CountdownTransition * 15;
            Color TitleColor = new Color(192, 192, 192) * (1 - CountdownTransition);
            Vector2 TitlePosition = new Vector2(titleSafeArea.Center.X, titleSafeArea.Center.Y);
            Vector2 TitleOrigin = font.MeasureString(CountdownStr) / 2;

            spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null);

            spriteBatch.DrawString(font, CountdownStr,
                TitlePosition, TitleColor,
                0,
                TitleOrigin,
                TitleScale, SpriteEffects.None, 0);

            spriteBatch.End();
        }
    }
}
