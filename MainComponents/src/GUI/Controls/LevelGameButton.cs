using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Managers;


namespace GUI.Controls
{
    /// <summary>
    /// Simple gui level button that display game info.
    /// </summary>
    public class LevelGameButton : ImageButton, GetLevel
    {

        //Current game level incremented from start.
        public int Level { get; protected set; }
        //Name of the game.
        string Name;
        //File index that can load the game.
        int FileIndex;
        //Current number of participants in the game.
        int PlayersNumber;
        //Maximum number of participants that can join the game.
        int MaxPlayers;
        //String that holds players data.
        string PlayersInfo;
        //Icon to display current level.
        Texture2D LevelIconTexture;
        //Icon to display nuumber of players.
        Texture2D GamepadIconTexture;


        /// <summary>
        /// Layout scratch fields, overwritten on every Draw.
        /// </summary>
        Vector2 right_bottom;
        //Drawing position
        Vector2 text_size;
        Vector2 text_pos;
        Vector2 icon_pos;

        /// <summary>
        /// Create a button showing a game level info.
        /// </summary>
        /// <param name="level">Level object that stores info.s</param>
        public LevelGameButton(MainComponents.GameLevel level)
            : this(level.Name, level.Level, level.PlayersNumber, level.MaxPlayers, level.FileIndex)
        {
        }
        /// <summary>
        /// Create a button showing a game level info.
        /// </summary>
        /// <param name="level">Game level that the button activates.</param>
        /// <param name="max_player">Max</param>
        public LevelGameButton(int level, int max_players, int file_index)
            : this("", level, -1, max_players, file_index)
        {
        }

        /// <summary>
        /// Create a button showing a game level info.
        /// </summary>
        /// <param name="level">Game level that the button activates.</param>
        /// <param name="max_player">Max</param>
        public LevelGameButton(int level, int max_players)
            : this("", level, -1, max_players, level)
        {
        }

        /// <summary>
        /// Create a button showing a game level info.
        /// </summary>
        /// <param name="name">Level name.</param>
        /// <param name="level">Game level that the button activates.</param>
        /// <param name="players">Current number of players in the game.</param>
        /// <param name="max_player">Max number of players that can enter the game.</param>
        public LevelGameButton(string name, int level, int players, int max_players, int file_index)
        {
            Name = name;
            FileIndex = file_index;
            Level = level;
            PlayersNumber = players;
            MaxPlayers = max_players;

            // -1 means there is no player count, so only the maximum is shown. Players 2 with max
            // 4 gives "2/4"; -1 with max 4 gives "4".
            if (PlayersNumber != -1)
                PlayersInfo = PlayersNumber.ToString() + "/" + MaxPlayers.ToString();
            else
                PlayersInfo = MaxPlayers.ToString();

            // Read from GraphicManager, so its content must be loaded before a button is
            // constructed.
            LevelIconTexture = GraphicManager.LevelIcon;
            GamepadIconTexture = GraphicManager.GamepadIcon;

        }

        public MainComponents.GameLevel GetLevel()
        {
            return new MainComponents.GameLevel(Name, Level, PlayersNumber, MaxPlayers, FileIndex);
        }

        public override void Draw(GameStateManagement.GameScreen screen)
        {
            // The base draws the image, border and caption first, and the level details go on top.
            base.Draw(screen);
            SpriteBatch sprite_batch = screen.ScreenManager.SpriteBatch;
            SpriteFont font = screen.ScreenManager.FontButtonLevelInfo;
            float vertical_offset = 12f;
            float hor_offset = 5f;
            float hor_text_padding = 3;
            //Level name
            text_pos = new Vector2(Border.X + BorderThickness + 1, Border.Y + BorderThickness + 1);
            // The name sits at the top-left, one pixel inside the border thickness.
            sprite_batch.DrawString(font, Name, text_pos, CurrentColor * Alpha);

            text_size = font.MeasureString(PlayersInfo);
            // The anchor is 5 px left of the right edge and 12 px above the bottom. For a border
            // at (0,0,700,35), the anchor is (695,23).
            right_bottom.X = Border.X + Border.Width-hor_offset;
            right_bottom.Y = Border.Y + Border.Height - vertical_offset;

            // The player text is right-aligned to the anchor and centred on its line, one pixel
            // lower.
            text_pos.X = right_bottom.X - text_size.X;
            text_pos.Y = right_bottom.Y - text_size.Y / 2f + 1;

            icon_pos.X = text_pos.X - hor_text_padding - GamepadIconTexture.Width;
            // Integer division: an icon 15 px tall is raised by 7.
            icon_pos.Y = right_bottom.Y - GamepadIconTexture.Height / 2;
            sprite_batch.DrawString(font, PlayersInfo, text_pos, CurrentColor * Alpha);
            sprite_batch.Draw(GamepadIconTexture, icon_pos, null, CurrentColor * Alpha);

            text_size = font.MeasureString(Level.ToString());
            // The level number goes 9 px (three paddings) left of the gamepad icon.
            text_pos = new Vector2(icon_pos.X - text_size.X - hor_text_padding*3, right_bottom.Y - text_size.Y / 2f + 1);
            // The level icon's position uses the gamepad icon's width and height.
            icon_pos = new Vector2(text_pos.X - hor_text_padding - GamepadIconTexture.Width, right_bottom.Y - GamepadIconTexture.Height / 2);
            sprite_batch.DrawString(font, Level.ToString(), text_pos, CurrentColor * Alpha);
            sprite_batch.Draw(LevelIconTexture, icon_pos, null, CurrentColor * Alpha);
        }
    }
}
