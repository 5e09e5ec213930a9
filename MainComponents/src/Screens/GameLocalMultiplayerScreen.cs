/*
 * Runs a campaign level as a local multiplayer match, with an empty controller list and a pause
 * request that does nothing; each stop check pushes a victory screen for any team holding all
 * energy whose TotalTowersNumExceptOne count is zero.
 */
using Input;
using MainComponents;
using Managers;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace Screens
{
    class GameLocalMultiplayerScreen : GameCampaignScreen
    {
        public GameLocalMultiplayerScreen(int level)
            : base(level)
        {
        }

        protected override void InitilizeGameControllers()
        {
            GameInput = new List<HandleInput>();
        }

        public override void ShowPauseScreen(PlayerIndex? player_index)
        {
        }

        protected override void StopCondition(MyGameTime game_time)
        {
            // The loop starts at 1, so team 0 is never checked and teams 1 to TeamsNumber - 1 are.
            for (int i = 1; i < Properties.TeamsNumber; i++)
            {
                if (MyWorld.TotalTeamEnergy(i) == MyWorld.TotalEnergy() && MyWorld.TotalTowersNumExceptOne(i) == 0)
                {
                    ScreenManager.AddScreen(new VictoryLocalMultiplayerScreen(Level, i), ControllingPlayer, false, true, 0);
                }
            }
        }
    }
}
