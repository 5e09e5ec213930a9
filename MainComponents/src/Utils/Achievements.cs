namespace GameEngine.Utils
{
    /// <summary>
    /// The achievement service's names for the game's achievements, by index.
    /// </summary>
    public abstract class Achievements
    {
        public abstract string GetAchivementId(int index);
    }
}
