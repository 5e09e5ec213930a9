namespace MainComponents
{
    using Microsoft.Xna.Framework;

    /// <summary>
    /// Contains various properties and constants used in the game.
    /// </summary>
    internal static class Properties
    {
        /// <summary>
        /// Total number of teams in the game.
        /// </summary>
        public static int TeamsNumber = 5;

        /// <summary>
        /// Number of teams actively participating in the game.
        /// </summary>
        public static int TeamsNumberActive = TeamsNumber - 1;

        /// <summary>
        /// An array of colors representing the colors of each team.
        /// </summary>
        public static Color[] TeamColors = new Color[]{
            new Color(128, 128, 128), // Gray
            new Color(15, 95, 215),   // Blue
            new Color(255, 8, 7),     // Red
            new Color(75, 220, 20),   // Green
            new Color(255, 216, 0),   // Yellow
        };

        /// <summary>
        /// An array of strings representing the colors of each team in string format.
        /// </summary>
        public static string[] TeamColorsString = new string[] {
            "Gray", "Blue", "Red", "Green", "Yellow"
        };

        /// <summary>
        /// An array of vectors representing the colors of each team in vector format.
        /// </summary>
        public static Vector4[] TeamColorsVector = new Vector4[]{
            TeamColors[0].ToVector4(),
            TeamColors[1].ToVector4(),
            TeamColors[2].ToVector4(),
            TeamColors[3].ToVector4(),
            TeamColors[4].ToVector4(),
        };

        /// <summary>
        /// Size of the background texture.
        /// </summary>
        public static Vector2 TextureSizeBakcground = new Vector2(1);
    }
}
