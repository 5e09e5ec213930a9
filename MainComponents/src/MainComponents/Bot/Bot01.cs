/*
 * Drives a computer-controlled team by sending, at fixed intervals, a select message for its own
 * tower with the most energy and then an attack message against the opposing tower with the least
 * energy. Update adds the per-call counter to elapsed_time, and only once that passes
 * Settings.ElapsedTimeBot does it scan the tower array cached by SetWorld. It returns the messages
 * for the caller to process, and an empty list on every other call.
 */
using GameStateManagement;
using MainComponents.GameObjects;
using System.Collections.Generic;
using System;
using MainComponents.Managers;

namespace MainComponents.Bot
{
    class Bot01 : HandleInput
    {
        int Team;
        World GameWorld;
        GameObjectsManager TowersManager;
        BaseObject[] Towers;
        int elapsed_time = 0;
        public Bot01(World game_world, int team)
        {
            SetWorld(game_world);
            this.Team = team;
        }
        public void SetWorld(World game_world)
        {
            this.GameWorld = game_world;
            this.TowersManager = game_world.ObjectsManager;
            this.Towers = TowersManager.Towers;
        }
        public override List<BaseMessage> Update(MyGameTime game_time, InputState input)
        {
            List<BaseMessage> list = new List<BaseMessage>();
            elapsed_time += game_time.UpdateCounter;
            // Strictly greater, so a counter exactly at the threshold waits one more call, and
            // only one decision is made per call even if several intervals have built up.
            if (elapsed_time > Settings.ElapsedTimeBot)
            {
                int friendIndex = -1, enemyIndex = -1;
                // These are sentinels: an own tower is picked only if its Energy exceeds -1, and
                // an enemy only if below Int32.MaxValue; the strict comparisons give ties to the
                // lowest index.
                int FriendMax = -1, EnemyMin = Int32.MaxValue;
                for (int i = 0; i < Towers.Length; i++)
                {
                    if (Towers[i].Team == Team)
                    {
                        if (Towers[i].Energy > FriendMax)
                        {
                            friendIndex = i;
                            FriendMax = Towers[i].Energy;
                        }
                    }
                    // Any tower whose Team differs from this bot's counts as an enemy.
                    if (Towers[i].Team != Team)
                    {
                        if (Towers[i].Energy < EnemyMin)
                        {
                            enemyIndex = i;
                            EnemyMin = Towers[i].Energy;
                        }
                    }
                }
                // Both sides must have a tower; otherwise no messages are sent, but the interval
                // is still consumed below.
                if(friendIndex > -1 && enemyIndex > -1)
                {
                    list.Add(new BaseMessage(MsgType.Select, GameWorld.Towers[friendIndex].GridPosition, GameWorld.Towers[friendIndex].Team));
                    list.Add(new BaseMessage(MsgType.Attack, GameWorld.Towers[enemyIndex].GridPosition, GameWorld.Towers[friendIndex].Team, 1));
                }
                // Subtracting instead of resetting keeps the overshoot: with a threshold of 1000
                // and a counter of 1030, the next interval starts at 30.
                elapsed_time -= Settings.ElapsedTimeBot;
            }
            return list;
        }
    }
}
