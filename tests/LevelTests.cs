/*
 * Builds every level from 1 to Settings.LevelMax in one TestGame.Run call on the game's thread,
 * and checks that each has a spawn location and at least one checkpoint.
 */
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
                    // The level number is the failure message, so a failing assert names the level
                    // that broke.
                    Assert.True(world.SpawnLocation != null, "level " + level);
                    Assert.True(world.CheckpointsNb() > 0, "level " + level);
                }
            });
        }
    }
}
