using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Managers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Needs a display (Xvfb) and the built game content in the output folder's Content/.
    /// </summary>
    public class GraphicsTests
    {
        [Fact]
        public void LoadContentLoadsEveryAssetAndSavesRenderTargetAsPng()
        {
            // The game has loaded its content through GraphicManager.LoadContent.
            TestGame.Run(_ =>
            {
                foreach (PropertyInfo property in typeof(GraphicManager).GetProperties(BindingFlags.Public | BindingFlags.Static))
                {
                    object value = property.GetValue(null);
                    Assert.True(value != null, property.Name);
                    if (value is IEnumerable items)
                        foreach (object item in items)
                            Assert.True(item != null && !(item is Array inner && (inner.Length == 0 || inner.Cast<object>().Contains(null))), property.Name);
                }

                string path = Path.Combine(Path.GetTempPath(), "GraphicsTests", "Level001");
                GraphicManager.SaveRTToFile(path, GraphicManager.SceneRenderTarget2, 225, 112);
                using (FileStream stream = File.OpenRead(path + ".png"))
                using (Texture2D saved = Texture2D.FromStream(GraphicManager.Device, stream))
                {
                    Assert.Equal(225, saved.Width);
                    Assert.Equal(112, saved.Height);
                }
            });
        }

        [Fact]
        public void PlayTrackPlaysOnlyWithMusicOn()
        {
            TestGame.Run(_ =>
            {
                // The main menu plays its track as the game starts.
                SoundManager.StopTrack();
                MainComponents.Settings.UserSettings.MusicOn = false;
                SoundManager.PlayTrack("menu", true);
                Assert.False(SoundManager.IsPlaying());

                MainComponents.Settings.UserSettings.MusicOn = true;
                SoundManager.PlayTrack("menu", true);
                Assert.True(SoundManager.IsPlaying());
            });
        }
    }
}
