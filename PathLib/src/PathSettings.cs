/*
 * Builds relative path strings for a tree of level and generation folders under NNBot and creates
 * those folders on demand. Level and generation numbers are padded to four digits, so level 3
 * generation 12 gives NNBot/Level_0003/Generation_0012, and every other path extends the level or
 * generation folder. Only the list overload of GetBattlePath creates its own folder; other callers
 * use the Create methods first.
 */
using System.Collections.Generic;
using System.IO;

namespace PathLib
{
    public class PathSettings
    {
        static string RootDirName = "NNBot";
        static string LevelPrefixDirName = "Level";
        static string GenerationPrefixDirName = "Generation";
        static string IndividualDirName = "Individual";

        static string IndividualPrefixName = "Individual";
        static string IndividualFitnessPrefixDirName = "Fitness";
        static string FitnessPrefixFileName = "Fitness";

        static string BattleDirName = "Battle";

        static string IndividualExt = "bin";
        static string ResultExt = "txt";

        public int Level { get; set; }
        /// <summary>
        /// Read on every call, so changing it moves all later paths to another generation.
        /// </summary>
        public int Generation;


        public PathSettings(int level, int generation)
        {
            Level = level;
            Generation = generation;
        }

        public string GetRootDir()
        {
            return (RootDirName);
        }

        public string GetIndividualDir()
        {
            var dir = GetGenerationDir();
            // Unlike the other folder getters, this result ends in a slash.
            return (string.Format("{0}/{1}/", dir, IndividualDirName));
        }

        public string GetBattlePath(int bot_index1, int bot_index2)
        {
            var dir = GetBattleDir();
            // Bots 5 and 12 give .../Generation_0012/Battle/0005_0012.txt.
            return (string.Format("{0}/{1:0000}_{2:0000}.{3}",
                dir, bot_index1, bot_index2, ResultExt));
        }

        public string GetBattlePath(int bot_index1)
        {
            var dir = GetBattleDir();
            return (string.Format("{0}/{1:0000}.{2}", dir, bot_index1, ResultExt));
        }

        public string GetBattlePath()
        {
            var dir = GetGenerationDir();
            // Sits in the generation folder itself, not in Battle.
            return (string.Format("{0}/results.{1}", dir, ResultExt));
        }

        public string GetBattlePath(List<int> bot_index)
        {
            CreateBattleDir();
            var dir = GetBattleDir();
            var indexes = "";
            for (int i = 0; i < bot_index.Count; i++)
            {
                // Each index is padded and followed by an underscore, so [1, 2] builds
                // "0001_0002_".
                indexes = string.Format("{0}{1:0000}_", indexes, bot_index[i]);
            }
            // Substring drops the last underscore; an empty list makes the length -1 and Substring
            // throws.
            return (string.Format("{0}/{1}.{2}", GetBattleDir(), indexes.Substring(0, indexes.Length-1), ResultExt));
        }

        public string GetFitnessPath()
        {
            var dir = GetLevelDir();
            // One fitness file per level, shared by all its generations.
            return (string.Format("{0}/{1}.{2}", dir, FitnessPrefixFileName, ResultExt));
        }

        public string GetBattleDir()
        {
            var dir = GetGenerationDir();
            return (string.Format("{0}/{1}", dir, BattleDirName));
        }

        public string GetIndividualPath()
        {
            var dir = GetGenerationDir();
            // Appends the extension to the folder path, giving a sibling file such as
            // Generation_0012.bin.
            return (string.Format("{0}.{1}", dir, IndividualExt));
        }

        public string GetIndividualPath(int level)
        {
            // Uses the given level but still the current Generation.
            var dir = GetGenerationDir(level);
            return (string.Format("{0}.{1}", dir, IndividualExt));
        }

        public string GetGenerationDir()
        {
            return (string.Format("{0}/{1}_{2:0000}/{3}_{4:0000}", 
                RootDirName, LevelPrefixDirName, Level, GenerationPrefixDirName, 
                Generation));
        }

        public string GetGenerationDir(int level)
        {
            return (string.Format("{0}/{1}_{2:0000}/{3}_{4:0000}",
                RootDirName, LevelPrefixDirName, level, GenerationPrefixDirName,
                Generation));
        }

        public string GetLevelDir()
        {
            return (string.Format("{0}/{1}_{2:0000}", RootDirName, LevelPrefixDirName, Level));
        }

        /// <summary>
        /// Returns true only when the folder was missing and was created; Directory.CreateDirectory
        /// also creates any missing parent folders.
        /// </summary>
        bool CreateDir(string dirstr)
        {
            if (Directory.Exists(dirstr) == false)
            {
                Directory.CreateDirectory(dirstr);
                return (true);
            }
            else
            return (false);
        }

        public bool CreateRootDir()
        {
            return CreateDir(GetRootDir());
        }

        public bool CreateLevelDir()
        {
            return CreateDir(GetLevelDir());
        }

        public bool CreateGenerationDir()
        {
            return CreateDir(GetGenerationDir());
        }

        public bool CreateIndividualDir()
        {
            return CreateDir(GetIndividualDir());
        }

        public bool CreateBattleDir()
        {
            return CreateDir(GetBattleDir());
        }
    }
}
