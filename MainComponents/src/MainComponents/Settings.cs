/*
 * Holds the game's global configuration in the static Settings class and a player's saved progress
 * in SettingsUser. The first use of Settings runs its static constructor, which loads the default
 * user save, reads every level XML file into LevelData and builds the campaign, multiplayer and
 * online tables of GameLevel entries. SettingsUser keeps per-level score, time and checkpoint
 * lists indexed by level minus one, grows them in Update, and writes and reads them in a fixed
 * binary layout under the user's application-data folder. Changing difficulty reloads progress
 * from a per-difficulty save, and Save writes both the shared save and the per-difficulty one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using GameEngine.Utils;

namespace MainComponents
{
    /// <summary>
    /// Static, so every value is shared by the whole process. All static initializers, including
    /// those for members declared below the constructor, run before the static constructor body, so
    /// the values the constructor assigns are the ones that last.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Display labels for input kinds, in the order mouse, game-pad, touchscreen.
        /// </summary>
        public static readonly string[] UserInputStr = new string[] { "Mouse", "Game-pad", "Touchscreen" };
        /// <summary>
        /// Backing list for Input; the static constructor fills it with Mouse and GamePad.
        /// </summary>
        private static List<UserInput> _input = new List<UserInput>();

        // Level objects
        public static Cell GridCellSize { get; private set; } = new Cell(1, 1);

        // Options
        public static bool DrawEditorInfo = false;
        public static bool Editor = false;
        public static bool OverlayActive = false;

        // System
        public static string Platform = Environment.OSVersion.Platform.ToString();
        /// <summary>
        /// Logical processor count, read once when the class initializes.
        /// </summary>
        public static int Threads = Environment.ProcessorCount;
        public static int ThreadsMax = 0;
        public static string Device = "";

        // Debug options
        public static bool DebugModeIsOn = false;

        // Achievement
        public static Achievements Achievement = new SteamAchievement();

        /// <summary>
        /// Relative path used by TitleContainer for the shipped level files; FullLevelPath appends
        /// a three-digit file name to it.
        /// </summary>
        public static string LevelDataPath { get; private set; } = "Content/Level/";
        /// <summary>
        /// Relative path that FullLevelSyncPath builds on, with the same file naming as
        /// LevelDataPath.
        /// </summary>
        public static string LevelDataPathEditor { get; private set; } = "../../../../Content/Level/";
        public static string CampaignIconsPath { get; private set; } = "../../../Graphic/levels preview/";
        /// <summary>
        /// Count of level files the static constructor reads, and the upper bound SettingsUser uses
        /// to clamp and validate level numbers.
        /// </summary>
        public static int LevelMax { get; private set; } = 40;

        // Main menu
        public static int[] BackgroundsIndMain { get; private set; } = new int[] { 1, 9, 10, 11 };
        // Final scene
        public static int BackgroundsIndFin { get; private set; } = 8;
        // Game main
        public static int[] BackgroundsIndGame { get; private set; } = new int[] { 2, 3, 4, 5, 6, 7 };

        // User input
        public static List<UserInput> Input { get => _input; set => _input = value; }
        /// <summary>
        /// Starts as None and is not changed anywhere in this class.
        /// </summary>
        public static UserInput LastInput = UserInput.None;

        // Gameplay
        public static int MaxTeamsNumber { get; private set; } = 5;
        public static int MaxCharactersNumber { get; private set; } = 5;
        public static int MaxObstacleStates { get; private set; } = 6;
        public static int ElapsedTimeBot { get; private set; } = 600;

        // Levels
        public static SettingsUser UserSettings;

        /// <summary>
        /// Raw XML text of each level file, where entry level-1 holds the file for that level;
        /// filled with LevelMax entries by the static constructor.
        /// </summary>
        public static List<string> LevelData = new List<string>();

        /// <summary>
        /// Runs once, on first access to Settings. An exception from a missing level file or an
        /// unreadable save escapes as a TypeInitializationException, which leaves Settings unusable
        /// for the rest of the process.
        /// </summary>
        static Settings()
        {
            // The default input list holds Mouse and GamePad; touchscreen is not added here.
            Input.Add(UserInput.Mouse);
            Input.Add(UserInput.GamePad);

            // An empty name makes Load use the shared save file; if that file does not exist, a
            // fresh SettingsUser with default values is returned.
            UserSettings = SettingsUser.Load("");

            // Loop runs from 1 to LevelMax inclusive, so LevelData ends up with exactly LevelMax
            // entries, in level order.
            for (int level = 1; level <= LevelMax; level++)
            {
                string data = "";
                // TitleContainer resolves the path relative to the content root, and the using
                // blocks close the stream and reader even when reading fails.
                using (Stream stream = TitleContainer.OpenStream(FullLevelPath(level)))
                using (StreamReader reader = new StreamReader(stream))
                {
                    data = reader.ReadToEnd();
                }
                LevelData.Add(data);
            }

            int index = 0;
            TotalCampaignLevels = 30;
            CampaignLevelsList = new int[TotalCampaignLevels];
            CampaignLevelProperties = new GameLevel[TotalCampaignLevels];
            // The array slot is evaluated before ++index runs, so this writes slot 0 with level 1,
            // 2 max players and file 1; each following line fills the next slot with the next
            // level.
            CampaignLevelProperties[index] = new GameLevel(++index, 2, 1);
            CampaignLevelProperties[index] = new GameLevel(++index, 2, 2);
            CampaignLevelProperties[index] = new GameLevel(++index, 2, 3);
            CampaignLevelProperties[index] = new GameLevel(++index, 2, 4);
            CampaignLevelProperties[index] = new GameLevel(++index, 4, 5);
            CampaignLevelProperties[index] = new GameLevel(++index, 4, 6);
            // Continues from index 6, after the six explicit entries. Math.Min(Math.Max(2, index),
            // 4) is then always 4; for example index 6 gives level 7, Max(2,6)=6, Min(6,4)=4. So
            // levels 7 to 30 allow 4 players and use their own level number as file index.
            for (; index < TotalCampaignLevels; index++)
            {
                CampaignLevelProperties[index] = new GameLevel(index + 1, Math.Min(Math.Max(2, index), 4));
            }

            // Reset so the multiplayer table is filled from slot 0 by the same ++index pattern.
            index = 0;
            TotalMultiplayerLevels = 5;
            MultiplayerLevelsList = new int[TotalMultiplayerLevels];
            MultiplayerLevelProperties = new GameLevel[TotalMultiplayerLevels];
            MultiplayerLevelProperties[index] = new GameLevel(++index, 2, 1);
            MultiplayerLevelProperties[index] = new GameLevel(++index, 2, 2);
            MultiplayerLevelProperties[index] = new GameLevel(++index, 2, 3);
            MultiplayerLevelProperties[index] = new GameLevel(++index, 2, 4);
            MultiplayerLevelProperties[index] = new GameLevel(++index, 4, 5);

            // The online table has two entries: slot 0 is level 1 with file 1 and 2 players, slot
            // 1 is level 2 with file 5 and 4 players.
            index = 0;
            TotalMultiplayerOnlineLevels = 2;
            MultiplayerOnlineLevelsList = new int[TotalMultiplayerOnlineLevels];
            MultiplayerOnlineLevelProperties = new GameLevel[TotalMultiplayerOnlineLevels];
            MultiplayerOnlineLevelProperties[index] = new GameLevel(++index, 2, 1);
            MultiplayerOnlineLevelProperties[index] = new GameLevel(++index, 4, 5);
        }

        /// <summary>
        /// Takes a zero-based slot, not a level number; for example level 4 returns the entry with
        /// Level 5, file 5 and 4 max players. Any value outside 0 to TotalMultiplayerLevels-1
        /// yields null, so callers must check.
        /// </summary>
        public static GameLevel GetMultiplayerLevelProperty(int level)
        {
            if(level > -1 && level < TotalMultiplayerLevels)
            {
                return MultiplayerLevelProperties[level];
            }

            return null;
        }

        /// <summary>
        /// Same zero-based lookup over the campaign table; slot 0 is level 1 and any slot outside 0
        /// to TotalCampaignLevels-1 returns null.
        /// </summary>
        public static GameLevel GetCampaignLevelProperty(int level)
        {
            if (level > -1 && level < TotalCampaignLevels)
            {
                return CampaignLevelProperties[level];
            }

            return null;
        }

        public static GameLevel[] MultiplayerLevelsProps { get; private set; } = null;
        public static GameLevel[] LevelProperties { get; private set; }  = null;
        /// <summary>
        /// The static constructor replaces these null initial values with filled arrays.
        /// </summary>
        public static GameLevel[] CampaignLevelProperties { get; private set; } = null;
        public static GameLevel[] MultiplayerLevelProperties { get; private set; } = null;
        public static GameLevel[] MultiplayerOnlineLevelProperties { get; private set; } = null;

        public static int VersionSettings { get; private set; } = 1;
        public static int VersionMultiplayerLevels { get; private set; } = 1;

        public static int TotalLevels { get; private set; } = 0;
        public static int TotalCampaignLevels { get; private set; } = 0;
        public static int TotalMultiplayerLevels { get; private set; } = 0;
        public static int TotalMultiplayerOnlineLevels { get; private set; } = 0;

        /// <summary>
        /// Sized to the matching level count by the static constructor, with every entry left at
        /// zero.
        /// </summary>
        public static int[] CampaignLevelsList { get; private set; } = null;
        public static int[] MultiplayerLevelsList { get; private set; } = null;
        public static int[] MultiplayerOnlineLevelsList { get; private set; } = null;

        /// <summary>
        /// Pads the number to at least three digits: level 7 gives "Content/Level/007.xml", while
        /// 1234 would give "1234.xml".
        /// </summary>
        public static string FullLevelPath(int level)
        {
            return LevelDataPath + String.Format("{0:000}", level) + ".xml";
        }
        /// <summary>
        /// Same naming as FullLevelPath, built on LevelDataPathEditor.
        /// </summary>
        public static string FullLevelSyncPath(int level)
        {
            return LevelDataPathEditor + String.Format("{0:000}", level) + ".xml";
        }

        // Gameplay
        public static float MaxTowerHeight { get; private set; } = 2.5f;
        public static float MaxProjectileHeight { get; private set; } = 1f;
        public static int WorldScale { get; private set; } = 1000;
        public static int NNDirections { get; private set; } = 32;

        // Timing setings
        public static int MilisecondsPerFrame { get; set; } = 33;
        public static int UpdateCounterPerFrame { get; private set; } = 1;
        /// <summary>
        /// Character speed in 0.01 meters per second
        /// </summary>
        public static int CharacterSpeed { get; private set; } = 110;
        /// <summary>
        /// Obstacle speed in 0.01 meters per second
        /// </summary>
        public static int ObstacleSpeed { get; private set; } = 50;
        public static int ObstacleActivityTime { get; private set; } = 0;
        public static int ObstacleDelayTime { get; private set; } = 0;
        public static int ObstacleInitIndex { get; private set; } = 0;
        public static int ObstacleSize { get; private set; } = 100;
        public static int ObstacleSizeX { get; private set; } = 100;
        public static int ObstacleSizeY { get; private set; } = 100;
        public static int ObstacleSizeZ { get; private set; } = 100;

        // Graphics setings
        public static float Fps { get; private set; } = 60;
        public static int GUIButtonGap { get; private set; } = 5;
        /// <summary>
        /// 0 - fixed, 1 - float
        /// </summary>
        public static int TouchControllerType { get; private set; } = 1;
        public static int GeometgryYOffset { get; private set; } = 50;

        #region Screen
        /// <summary>
        /// Public setter, unlike most settings here.
        /// </summary>
        public static bool WindowModeAvailable { get; set; } = true;
        /// <summary>
        /// Set by SetScreenResolution to the last manager passed in, so other code can reach it
        /// after that call.
        /// </summary>
        public static GraphicsDeviceManager Graphics;

        /// <summary>
        /// Only sets the preferred back buffer size; XNA and MonoGame apply preferred sizes when
        /// the device is created or ApplyChanges is called.
        /// </summary>
        public static void SetScreenResolution(GraphicsDeviceManager graphics, ScreenResolutions resolution)
        {
            Graphics = graphics;

            switch (resolution)
            {
                case ScreenResolutions._512x256:
                    graphics.PreferredBackBufferWidth = 512;
                    graphics.PreferredBackBufferHeight = 256;
                    break;
                case ScreenResolutions._800x600:
                    graphics.PreferredBackBufferWidth = 800;
                    graphics.PreferredBackBufferHeight = 600;
                    break;
                case ScreenResolutions._1024x512:
                    graphics.PreferredBackBufferWidth = 1024;
                    graphics.PreferredBackBufferHeight = 512;
                    break;
                case ScreenResolutions._1024x768:
                    graphics.PreferredBackBufferWidth = 1024;
                    graphics.PreferredBackBufferHeight = 768;
                    break;
                case ScreenResolutions._1280x720:
                    graphics.PreferredBackBufferWidth = 1280;
                    graphics.PreferredBackBufferHeight = 720;
                    break;
                case ScreenResolutions._1680x945:
                    graphics.PreferredBackBufferWidth = 1680;
                    graphics.PreferredBackBufferHeight = 945;
                    break;
                case ScreenResolutions._1920x1080:
                    graphics.PreferredBackBufferWidth = 1920;
                    graphics.PreferredBackBufferHeight = 1080;
                    break;
                case ScreenResolutions._2224x1668:
                    graphics.PreferredBackBufferWidth = 2224;
                    graphics.PreferredBackBufferHeight = 1668;
                    break;
                case ScreenResolutions._2732x2048:
                    graphics.PreferredBackBufferWidth = 2732;
                    graphics.PreferredBackBufferHeight = 2048;
                    break;

                // Any resolution value not listed above falls back to 1024x512, the same as the
                // _1024x512 case.
                default:
                    graphics.PreferredBackBufferWidth = 1024;
                    graphics.PreferredBackBufferHeight = 512;
                    break;
            }
        }
#endregion
    }

    /// <summary>
    /// Describes one playable level: its number, the level file it loads, and player limits. A
    /// value of -1 marks a field that has not been set.
    /// </summary>
    public class GameLevel
    {
        public string Name;
        public int FileIndex;
        public int Level;
        public int MaxPlayers;
        public int PlayersNumber;

        public GameLevel()
        {
            Name = "";
            Level = -1;
            FileIndex = -1;
            PlayersNumber = -1;
            MaxPlayers = -1;
        }

        /// <summary>
        /// FileIndex is taken from the level number, so level 7 loads file 7; PlayersNumber stays
        /// -1.
        /// </summary>
        public GameLevel(int level, int max_players)
        {
            Name = "";
            Level = level;
            FileIndex = level;
            PlayersNumber = -1;
            MaxPlayers = max_players;
        }

        /// <summary>
        /// For levels whose file differs from their number, such as online level 2 which uses file
        /// 5.
        /// </summary>
        public GameLevel(int level, int max_players, int file_index)
        {
            Name = "";
            Level = level;
            FileIndex = file_index;
            PlayersNumber = -1;
            MaxPlayers = max_players;
        }

        public GameLevel(string name, int level, int players, int max_players, int file_index)
        {
            Name = name;
            Level = level;
            FileIndex = file_index;
            PlayersNumber = players;
            MaxPlayers = max_players;
        }
    }

    /// <summary>
    /// A player's profile and progress. The five per-level lists are indexed by level minus one and
    /// each starts with one entry to match MaxLevel 1; Update keeps every list at least MaxLevel
    /// long, which Serialize and the getters rely on.
    /// </summary>
    public class SettingsUser
    {
        /// <summary>
        /// Written first by Serialize; Deserialize reads the stored value to decide which trailing
        /// fields exist.
        /// </summary>
        public int Version = 6;
        public string UserID = "";
        public string UserName;
        public int Score { get; protected set; } = 0;
        public int ScoreTime { get; protected set; } = 0;
        private List<int> LevelScore = new List<int>() { 0 };
        private List<int> LevelScoreTime = new List<int>() { 0 };
        private List<int> LevelTime = new List<int>() { 0 };
        /// <summary>
        /// Int32.MaxValue marks a level with no recorded completion time, so Math.Min in Update
        /// replaces it with the first real time.
        /// </summary>
        private List<int> LevelMinTime = new List<int>() { Int32.MaxValue };
        private List<int> LevelCheckpoints = new List<int>() { 0 };

        /// <summary>
        /// Base name of the save files: Save writes this name plus ".sav" and this name plus the
        /// difficulty number plus ".sav".
        /// </summary>
        private static string Filename = "lbuser";

        public int Launches = 0;
        public int Difficulty = 0;
        public int InputSource = 0;
        // Option
        public bool SoundOn = true;
        public bool MusicOn = true;
        public bool GamepadRotated = true;
        public bool FullScreen = false;

        public bool TouchThumb = true;
        /// <summary>
        /// Highest level reached, counted from 1; it sets how many entries of each per-level list
        /// are saved and readable.
        /// </summary>
        public int MaxLevel { get; protected set; } = 1;

        /// <summary>
        /// Each new instance gets a fresh GUID as UserID; Deserialize overwrites it when a save
        /// file is read.
        /// </summary>
        public SettingsUser()
        {
            UserID = SettingsUser.GetDeviceID();
            UserName = "";
        }

        private static String GetDeviceID()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Switches Difficulty to 1 or 0 and replaces only the progress fields with those from that
        /// difficulty's save file. Sound, music, input options, UserID and UserName stay as they
        /// are. If the file is missing, Load returns defaults, so progress drops to level 1 with
        /// zero scores.
        /// </summary>
        public void SetDifficultyEasy(bool easy)
        {
            if (easy)
            {
                Difficulty = 1;
                SettingsUser ls = Load(GetSettingsFilename(Filename + Difficulty.ToString()));
                Version = ls.Version;
                Score = ls.Score;
                ScoreTime = ls.ScoreTime;
                MaxLevel = ls.MaxLevel;
                LevelScore = ls.LevelScore;
                LevelScoreTime = ls.LevelScoreTime;
                LevelTime = ls.LevelTime;
                LevelMinTime = ls.LevelMinTime;
                LevelCheckpoints = ls.LevelCheckpoints;
            }
            else
            {
                Difficulty = 0;
                SettingsUser ls = Load(GetSettingsFilename(Filename + Difficulty.ToString()));
                Version = ls.Version;
                Score = ls.Score;
                ScoreTime = ls.ScoreTime;
                MaxLevel = ls.MaxLevel;
                LevelScore = ls.LevelScore;
                LevelScoreTime = ls.LevelScoreTime;
                LevelTime = ls.LevelTime;
                LevelMinTime = ls.LevelMinTime;
                LevelCheckpoints = ls.LevelCheckpoints;
            }            
        }

        public static string secret_key = "<SECRET_KEY>";
        /// <summary>
        /// One MD5 instance created at class load and reused by every CalculateMD5Hash call.
        /// </summary>
        static System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();

        /// <summary>
        /// Encodes the input as ASCII, where characters outside ASCII become '?', hashes it, and
        /// writes each byte as two lowercase hex digits, giving a 32-character string.
        /// </summary>
        public static string CalculateMD5Hash(string input)
        {
            // step 1, calculate MD5 hash from input
            byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);

            // step 2, convert byte array to hex string
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("x2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Builds the raw record, then passes it to ToPost together with the MD5 of UserID,
        /// UserName and secret_key joined in that order.
        /// </summary>
        public string GetLeaderboadData()
        {
            LeaderboadData leaderboadData = GetLeaderboadDataRaw();

            return leaderboadData.ToPost(CalculateMD5Hash(UserID + UserName + secret_key));
        }

        /// <summary>
        /// Totals are summed over the whole per-level lists at call time; platform is the full OS
        /// version string, not Settings.Platform.
        /// </summary>
        public LeaderboadData GetLeaderboadDataRaw()
        {
            return new LeaderboadData
            {
                userid = this.UserID,
                name = this.UserName,
                score = this.GetTotalScore(),
                scoretime = this.GetTotalScoreTime(),
                time = this.GetTotalTime(),
                checkpoints = this.GetTotalCheckpoints(),
                maxlevel = this.MaxLevel,
                platform = Environment.OSVersion.ToString()
            };
        }

        /// <summary>
        /// Level is 1-based; anything below 1 or above MaxLevel returns -1, otherwise entry
        /// level-1. For example level 3 reads LevelScore[2].
        /// </summary>
        public int GetLevelScore(int level)
        {
            if (level < 1 || level > this.MaxLevel)
            {
                return -1;
            }

            return LevelScore[level - 1];
        }

        /// <summary>
        /// Same 1-based range check as GetLevelScore, over the score-time list.
        /// </summary>
        public int GetLevelScoreTime(int level)
        {
            if (level < 1 || level > this.MaxLevel)
            {
                return -1;
            }

            return LevelScoreTime[level - 1];
        }

        /// <summary>
        /// Same 1-based range check, over the accumulated play time list.
        /// </summary>
        public int GetLevelTime(int level)
        {
            if (level < 1 || level > this.MaxLevel)
            {
                return -1;
            }

            return LevelTime[level - 1];
        }

        /// <summary>
        /// Sums every entry in the list, not only the first MaxLevel.
        /// </summary>
        public int GetTotalScore()
        {
            int total_score = 0;

            for (int i = 0; i < LevelScore.Count; i++)
            {
                total_score += LevelScore[i];
            }

            return total_score;
        }

        public int GetTotalScoreTime()
        {
            int total_score = 0;

            for (int i = 0; i < LevelScoreTime.Count; i++)
            {
                total_score += LevelScoreTime[i];
            }

            return total_score;
        }

        public int GetTotalTime()
        {
            int total_score = 0;

            for (int i = 0; i < LevelTime.Count; i++)
            {
                total_score += LevelTime[i];
            }

            return total_score;
        }

        /// <summary>
        /// Skips the Int32.MaxValue marker so unplayed levels neither count nor overflow the sum;
        /// for example 120, MaxValue and 95 give 215.
        /// </summary>
        public int GetTotalMinTime()
        {
            int total_score = 0;

            for (int i = 0; i < LevelMinTime.Count; i++)
            {
                if(LevelMinTime[i] != Int32.MaxValue)
                {
                    total_score += LevelMinTime[i];
                }
            }

            return total_score;
        }

        /// <summary>
        /// Sums the checkpoint counts that Update accumulates per level.
        /// </summary>
        public int GetTotalCheckpoints()
        {
            int total_score = 0;

            for (int i = 0; i < LevelCheckpoints.Count; i++)
            {
                total_score += LevelCheckpoints[i];
            }

            return total_score;
        }

        /// <summary>
        /// Ignores the call when level is below 1, above Settings.LevelMax, or score is negative.
        /// Reaching a new level first appends default entries to all five lists; for example
        /// MaxLevel 2 and level 5 appends three entries so index 4 exists. Score and score time
        /// keep the best value, time and checkpoints add up, and min time keeps the smallest
        /// positive level_time.
        /// </summary>
        public void Update(int level, int score, int score_time, int time, int checkpoints, int level_time)
        {
            if (level < 1 || score < 0 || level > Settings.LevelMax)
            {
                return;
            }

            if (level > this.MaxLevel)
            {
                for (int i = this.MaxLevel; i < level; i++)
                {
                    LevelScore.Add(0);
                    LevelScoreTime.Add(0);
                    LevelTime.Add(0);
                    LevelMinTime.Add(Int32.MaxValue);
                    LevelCheckpoints.Add(0);
                }

                this.MaxLevel = level;
            }

            LevelScore[level - 1] = Math.Max(score, LevelScore[level - 1]);
            LevelScoreTime[level - 1] = Math.Max(score_time, LevelScoreTime[level - 1]);
            LevelTime[level - 1] = LevelTime[level - 1] + time;
            LevelCheckpoints[level - 1] = LevelCheckpoints[level - 1] + checkpoints;
            // A level_time of zero or less is not recorded, so it cannot replace a real best time.
            if (level_time > 0)
            {
                LevelMinTime[level - 1] = Math.Min(level_time, LevelMinTime[level - 1]);
            }
        }

        /// <summary>
        /// Zeroes the first MaxLevel entries and sets MaxLevel back to 1; the lists keep their
        /// length.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < MaxLevel; i++)
            {
                LevelScore[i] = 0;
                LevelScoreTime[i] = 0;
                LevelTime[i] = 0;
                LevelMinTime[i] = Int32.MaxValue;
                LevelCheckpoints[i] = 0;
            }

            Score = 0;
            ScoreTime = 0;
            MaxLevel = 1;
        }

        /// <summary>
        /// Writes the same data twice: to the shared file that the static Settings load reads, and
        /// to the file for the current difficulty that SetDifficultyEasy reads.
        /// </summary>
        public void Save()
        {
            Save(GetSettingsFilename(Filename));
            Save(GetSettingsFilename(Filename + Difficulty.ToString()));
        }

        private static String GetSettingsFilename(string name)
        {
            return name + ".sav";
        }

        /// <summary>
        /// FileMode.Create replaces any existing file; the using declaration disposes the writer,
        /// and so closes the file, when the method returns.
        /// </summary>
        public void Save(string filename)
        {
            using BinaryWriter writer = new BinaryWriter(File.Open(DataPath("") + filename, FileMode.Create));
            Serialize(writer);
        }

        /// <summary>
        /// An empty name means the shared save file. A missing file gives a new instance with
        /// default values and a new GUID instead of an error.
        /// </summary>
        public static SettingsUser Load(string filename = "")
        {
            if (filename == "")
            {
                filename = GetSettingsFilename(Filename);
            }

            SettingsUser ls = new SettingsUser();
            string src = DataPath("") + filename;
            if (File.Exists(src))
            {
                using BinaryReader input = new BinaryReader(File.Open(src, FileMode.Open));
                ls.Deserialize(input);
            }

            return ls;
        }

        /// <summary>
        /// Field order here is the file format and must match Deserialize exactly. Strings are
        /// length-prefixed by BinaryWriter, and each per-level list is written as its own block of
        /// MaxLevel ints.
        /// </summary>
        public void Serialize(BinaryWriter writer)
        {
            writer.Write(Version);
            writer.Write(UserID);
            writer.Write(UserName);
            writer.Write(Score);
            writer.Write(ScoreTime);
            writer.Write(SoundOn);
            writer.Write(MusicOn);
            writer.Write(FullScreen);
            writer.Write(InputSource);
            writer.Write(Difficulty);
            writer.Write(Launches);
            writer.Write(MaxLevel);
            for (int i = 0; i < MaxLevel; i++)
            {
                writer.Write(LevelScore[i]);
            }
            for (int i = 0; i < MaxLevel; i++)
            {
                writer.Write(LevelScoreTime[i]);
            }
            for (int i = 0; i < MaxLevel; i++)
            {
                writer.Write(LevelTime[i]);
            }
            for (int i = 0; i < MaxLevel; i++)
            {
                writer.Write(LevelMinTime[i]);
            }
            for (int i = 0; i < MaxLevel; i++)
            {
                writer.Write(LevelCheckpoints[i]);
            }
            // Trailing fields that Deserialize reads only when the stored Version is 5 or more and
            // 6 or more.
            writer.Write(GamepadRotated);
            writer.Write(TouchThumb);

        }

        /// <summary>
        /// Reads fields in the order Serialize writes them. The stored version is kept in a local
        /// and not copied into Version.
        /// </summary>
        public void Deserialize(BinaryReader reader)
        {
            var ver = reader.ReadInt32();
            UserID = reader.ReadString();
            UserName = reader.ReadString();
            Score = reader.ReadInt32();
            ScoreTime = reader.ReadInt32();
            SoundOn = reader.ReadBoolean();
            MusicOn = reader.ReadBoolean();
            FullScreen = reader.ReadBoolean();
            InputSource = reader.ReadInt32();
            Difficulty = reader.ReadInt32();
            Launches = reader.ReadInt32();
            MaxLevel = reader.ReadInt32();
            LevelScore = new List<int>();
            // Every stored entry is read so the stream stays aligned with the next block, but only
            // the first Settings.LevelMax are kept; the four loops below work the same way.
            for (int i = 0; i < MaxLevel; i++)
            {
                int score = reader.ReadInt32();
                if (i < Settings.LevelMax)
                {
                    LevelScore.Add(score);
                }
            }
            LevelScoreTime = new List<int>();
            for (int i = 0; i < MaxLevel; i++)
            {
                int score_time = reader.ReadInt32();
                if (i < Settings.LevelMax)
                {
                    LevelScoreTime.Add(score_time);
                }
            }
            LevelTime = new List<int>();
            for (int i = 0; i < MaxLevel; i++)
            {
                int time = reader.ReadInt32();
                if (i < Settings.LevelMax)
                {
                    LevelTime.Add(time);
                }
            }
            LevelMinTime = new List<int>();
            for (int i = 0; i < MaxLevel; i++)
            {
                int mtime = reader.ReadInt32();
                if (i < Settings.LevelMax)
                {
                    LevelMinTime.Add(mtime);
                }
            }
            LevelCheckpoints = new List<int>();
            for (int i = 0; i < MaxLevel; i++)
            {
                int checkpoints = reader.ReadInt32();
                if (i < Settings.LevelMax)
                {
                    LevelCheckpoints.Add(checkpoints);
                }
            }

            // Clamped only after all five blocks are read, because the loops need the stored
            // count; for example a stored MaxLevel of 45 with LevelMax 40 reads 45 ints per block,
            // keeps 40, and ends with MaxLevel 40.
            if (MaxLevel > Settings.LevelMax)
            {
                MaxLevel = Settings.LevelMax;
            }

            // Older files end before these fields, so reading them unconditionally would run past
            // the end of the stream.
            if (ver >= 5)
            {
                GamepadRotated = reader.ReadBoolean();
            }
            if (ver >= 6)
            {
                TouchThumb = reader.ReadBoolean();
            }
        }

        // file system
        public static string DataPath(string aPath)
        {
            // Names the save folder after the executing assembly, inside the user's
            // ApplicationData folder.
            string appname = Assembly.GetExecutingAssembly().GetName().Name;
            string fullName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), String.Format("{0}/{1}", appname, aPath));
            // Ensures the parent folder exists unless the path already names an existing file;
            // with an empty aPath the path ends in a slash and the folder created is the
            // application folder itself.
            if (!File.Exists(fullName))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(fullName));
            }
            return fullName;
        }

        public static string ProgramPath(string aPath)
        {
            // Resolves aPath against the folder that holds the entry assembly.
            return Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), aPath);
        }

    }
}
