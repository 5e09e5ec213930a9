using System.IO;
using System.Linq;
using MainComponents;
using Xunit;

namespace Tests
{
    public class LevelTests
    {
        [Fact]
        public void EveryLevelLoadsWithASpawnAndACheckpoint()
        {
            TestGame.Run(m =>
            {
                for (int level = 1; level <= Settings.LevelMax; level++)
                {
                    // As the campaign loads it: from the level data read at start.
                    World world = new World(level, false, true);
                    Assert.True(world.SpawnLocation != null, "level " + level);
                    Assert.True(world.CheckpointsNb() > 0, "level " + level);
                }
            });
        }

        [Fact]
        public void ASavedLevelLoadsBackWithItsTowersAndObstacles()
        {
            TestGame.Run(m =>
            {
                // Level 18 has towers of every kind and a boss.
                World level = new World(18, false, true);
                Assert.NotEmpty(level.Towers);
                level.Save(98);
                try
                {
                    World saved = new World(98, false, false);
                    string Places(World w) => string.Join(" ", w.Towers.Concat(w.Obstacles)
                        .Select(o => o.Type + "@" + o.GridPosition.X + "," + o.GridPosition.Y).OrderBy(p => p));
                    Assert.Equal(Places(level), Places(saved));
                }
                finally
                {
                    File.Delete(Settings.FullLevelPath(98));
                }
            });
        }
    }
}
