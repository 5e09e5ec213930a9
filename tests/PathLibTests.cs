using System;
using System.Collections.Generic;
using System.IO;
using PathLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class PathLibTests
    {
        [Fact]
        public void PathsNameLevelAndGenerationWithFourDigits()
        {
            var paths = new PathSettings(2, 5);
            Assert.Equal("NNBot/Level_0002", paths.GetLevelDir());
            Assert.Equal("NNBot/Level_0002/Generation_0005", paths.GetGenerationDir());
            Assert.Equal("NNBot/Level_0007/Generation_0005", paths.GetGenerationDir(7));
            Assert.Equal("NNBot/Level_0002/Generation_0005.bin", paths.GetIndividualPath());
            Assert.Equal("NNBot/Level_0007/Generation_0005.bin", paths.GetIndividualPath(7));
            Assert.Equal("NNBot/Level_0002/Generation_0005/Individual/", paths.GetIndividualDir());
            Assert.Equal("NNBot/Level_0002/Fitness.txt", paths.GetFitnessPath());
            Assert.Equal("NNBot/Level_0002/Generation_0005/Battle/0003_0012.txt", paths.GetBattlePath(3, 12));
            Assert.Equal("NNBot/Level_0002/Generation_0005/Battle/0003.txt", paths.GetBattlePath(3));
            Assert.Equal("NNBot/Level_0002/Generation_0005/results.txt", paths.GetBattlePath());
        }

        [Fact]
        public void BattlePathOfAListCreatesTheBattleFolder()
        {
            string old = Directory.GetCurrentDirectory();
            string temp = Directory.CreateTempSubdirectory().FullName;
            Directory.SetCurrentDirectory(temp);
            try
            {
                var paths = new PathSettings(1, 0);
                Assert.Equal("NNBot/Level_0001/Generation_0000/Battle/0003_0012.txt", paths.GetBattlePath(new List<int> { 3, 12 }));
                Assert.True(Directory.Exists(Path.Combine(temp, paths.GetBattleDir())));
                Assert.False(paths.CreateBattleDir());
                Assert.Throws<ArgumentOutOfRangeException>(() => paths.GetBattlePath(new List<int>()));
            }
            finally
            {
                Directory.SetCurrentDirectory(old);
                Directory.Delete(temp, true);
            }
        }
    }
}
