using System.Collections.Generic;
using System.Reflection;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Screens;
using Xunit;

namespace Tests
{
    public class MessageBoxTests
    {
        /// <summary>
        /// A box over the main menu; the key goes down and comes up 0.1 s later on the keyboard the
        /// game reads (the keys MonoGame's SDL platform keeps), so the screen manager hands it to
        /// the screens as it hands a player's key. The box closes and tells its caller; the menu
        /// below is left as it was: still the only screen and active, with nothing opened (Enter
        /// would open its focused button) and the game not ended (Esc on it exits the game).
        /// </summary>
        [Theory]
        [InlineData(Keys.Enter, "accepted")]
        [InlineData(Keys.Escape, "cancelled")]
        public void KeyClosesTheBoxAndTellsTheCaller(Keys key, string expected)
        {
            TestGame.MainMenu();
            GameScreen menu = null;
            MessageBoxScreen box = null;
            string heard = "";
            TestGame.Run(manager =>
            {
                menu = manager.GetTopScreen();
                box = new MessageBoxScreen("sure?");
                box.Accepted += (sender, e) => heard += "accepted";
                box.Cancelled += (sender, e) => heard += "cancelled";
                manager.AddScreen(box, PlayerIndex.One);
            });
            TestGame.Until(m => box.ScreenState == ScreenState.Active);

            var keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            TestGame.Run(m => keys.Add(key));
            TestGame.Frames(6);
            TestGame.Run(m => keys.Remove(key));
            TestGame.Frames(30);

            Assert.Equal(expected, heard);
            TestGame.Run(manager =>
            {
                Assert.Equal(new[] { menu }, manager.GetScreens());
                Assert.Equal(ScreenState.Active, menu.ScreenState);
            });
        }
    }
}
