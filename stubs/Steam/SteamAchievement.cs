// Plain stand-in for the Steam achievement service, which is not here: it names each achievement
// by its index and talks to no service.
namespace GameEngine.Utils
{
    public class SteamAchievement : Achievements
    {
        public override string GetAchivementId(int index)
        {
            return index.ToString();
        }
    }
}
