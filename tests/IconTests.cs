/*
 * The test runs the level-icon renderer from a temporary working directory and polls frame by
 * frame until the second icon file appears. It then reads back the first two icons on the graphics
 * device and checks four things: their size, that they hold more than one colour, that they
 * contain a strongly coloured pixel, and that the two differ.
 */
using System;
using System.IO;
using System.Linq;
using Managers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Screens;
using Xunit;

namespace Tests
{
    public class IconTests
    {
        [Fact]
        public void IconToolWritesAnIconThatShowsEachLevel()
        {
            // The icons path is "../../../Graphic/levels preview/": three folders down in a temp
            // folder, the icons land in it.
            string old = Directory.GetCurrentDirectory();
            string temp = Directory.CreateTempSubdirectory().FullName;
            string icons = Path.Combine(temp, "Graphic", "levels preview");
            Directory.SetCurrentDirectory(Directory.CreateDirectory(Path.Combine(temp, "a", "b", "c")).FullName);
            try
            {
                var screen = new RenderLevelIconsScreen();
                TestGame.Run(manager => manager.AddScreen(screen, PlayerIndex.One));
                bool done = false;
                // The loop tries at most 100 one-frame steps. The screen is removed once the file
                // exists or on the final step, so it never stays in the manager.
                for (int i = 0; i < 100 && !done; i++)
                {
                    TestGame.Frames(1);
                    TestGame.Run(manager =>
                    {
                        done = File.Exists(Path.Combine(icons, "Level002.png"));
                        if (done || i == 99)
                            manager.RemoveScreen(screen);
                    });
                }
                Assert.True(done);

                TestGame.Run(_ =>
                {
                    Color[][] pixels = new[] { "Level001.png", "Level002.png" }.Select(name =>
                    {
                        using (FileStream stream = File.OpenRead(Path.Combine(icons, name)))
                        using (Texture2D icon = Texture2D.FromStream(GraphicManager.Device, stream))
                        {
                            // Each icon must come out at 225 by 112 pixels.
                            Assert.Equal(225, icon.Width);
                            Assert.Equal(112, icon.Height);
                            var data = new Color[icon.Width * icon.Height];
                            icon.GetData(data);
                            return data;
                        }
                    }).ToArray();
                    foreach (Color[] icon in pixels)
                    {
                        Assert.True(icon.Distinct().Count() > 1);
                        // The grid and the background are grey and dark blue; walls and
                        // checkpoints are drawn in colours, so a level without its objects has none.
                        Assert.Contains(icon, c => Math.Max(c.R, Math.Max(c.G, c.B)) - Math.Min(c.R, Math.Min(c.G, c.B)) > 64);
                    }
                    // Two different levels must give different pixels, so the same image written
                    // under both names fails.
                    Assert.False(pixels[0].SequenceEqual(pixels[1]));
                });
            }
            finally
            {
                // The working directory is restored first because it lies inside the temp tree
                // that is about to be deleted.
                Directory.SetCurrentDirectory(old);
                Directory.Delete(temp, true);
            }
        }
    }
}
