using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Screens;
using Xunit;

namespace Tests
{
    public class MessageBoxTests
    {
        [Theory]
        [InlineData(Keys.Enter, "accepted")]
        [InlineData(Keys.Escape, "cancelled")]
        public void KeyClosesTheBoxAndTellsTheCaller(Keys key, string expected)
        {
            TestGame.Run(manager =>
            {
                var box = new MessageBoxScreen("sure?");
                string heard = "";
                box.Accepted += (sender, e) => heard += "accepted";
                box.Cancelled += (sender, e) => heard += "cancelled";
                manager.AddScreen(box, PlayerIndex.One);

                box.HandleInput(new GameTime(), TestGame.Press(key));

                Assert.Equal(expected, heard);
                Assert.True(box.IsExiting);
            });
            TestGame.Frames(30);
            TestGame.Run(manager => Assert.DoesNotContain(manager.GetScreens(), s => s is MessageBoxScreen));
        }
    }
}
