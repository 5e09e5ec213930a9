using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Managers;

namespace GUI.Controls
{
    /// <summary>
    /// Simple gui level button that display game info.
    /// </summary>
    public class LevelButton : Button, GetLevel
    {

        string Name;
        //Game level
        public int Level {get; protected set;}
        //Game file number
        int FileIndex;
        //Number of players
        int PlayersNumber;
        //Max players
        int MaxPlayers;
        /// <summary>
        /// Create a button showing a game level info.
        /// </summary>
        /// <param name="level">Level object that stores info.s</param>
        public LevelButton(MainComponents.GameLevel level)
            : this(level.Name, level.Level, level.PlayersNumber, level.MaxPlayers, level.FileIndex)
        {
        }

        /// <summary>
        /// Create a button showing a game level info.
        /// </summary>
        /// <param name="level">Game level number.</param>
        /// <param name="max_player">Max</param>
        public LevelButton(int level, int max_players)
            : this("", level, -1, max_players, level)
        {
        }

        /// <summary>
        /// Create a button showing a game level info.
        /// </summary>
        /// <param name="level">Game level that the button activates.</param>
        /// <param name="max_player">Max number of players that can enter the game.</param>
        public LevelButton(int level, int max_players, int file_index)
            : this("", level, -1, max_players, file_index)
        {
        }

        /// <summary>
        /// Create a button showing a game level info.
        /// </summary>
        /// <param name="name">Level name.</param>
        /// <param name="level">Game level that the button activates.</param>
        /// <param name="players">Current number of players in the game.</param>
        /// <param name="max_player">Max number of players that can enter the game.</param>
        public LevelButton(string name, int level, int players, int max_players, int file_index)
        {
            // Constructors without a player count pass -1 for players. The two-argument form also
            // uses the level as the file index.
            Name = name;
            FileIndex = file_index;
            Level = level;
            PlayersNumber = players;
            MaxPlayers = max_players;
            // The size is fixed at 700x35 whatever the caption length.
            Size = new Vector2(700, 35);
            // SetFont replaces this with the screen manager's small font each time the button is
            // drawn.
            Font = GraphicManager.FontMenuSmall;

            // Built once here and rebuilt nowhere in this class. For example, name "A", players 2
            // and max 4 give "game: A - players: 2/4".
            string txt = string.Format("game: {0} - players: {1}/{2}", Name, PlayersNumber, MaxPlayers);

            Text = txt;
            DrawBorder = true;

        }

        /// <summary>
        /// Button.Draw calls this every draw. It overrides the regular menu font the base would
        /// use.
        /// </summary>
        protected override void SetFont(GameStateManagement.GameScreen screen)
        {
            Font = screen.ScreenManager.FontMenuSmall;
        }

        public MainComponents.GameLevel GetLevel()
        {
            // Returns a new GameLevel on every call, carrying the constructor's values.
            return new MainComponents.GameLevel(Name, Level, PlayersNumber, MaxPlayers, FileIndex);
        }

    }
}
