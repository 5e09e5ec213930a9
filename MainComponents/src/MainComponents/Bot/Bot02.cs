/*
 * Computer-controlled team that, at fixed intervals, picks one of its own towers and one opposing
 * tower uniformly at random and sends a select message followed by an attack message between them.
 * Update adds the counter to elapsed_time, and only when it exceeds Settings.ElapsedTimeBot does
 * it split the towers cached by SetWorld into two index lists and draw one index from each.
 */
using GameStateManagement;
using MainComponents.GameObjects;
using System.Collections.Generic;
using System;
using MainComponents.Managers;

namespace MainComponents.Bot
{
    class Bot02 : HandleInput
    {
        int Team;
        World GameWorld;
        GameObjectsManager TowersManager;
        BaseObject[] Towers;
        int elapsed_time = 0;
        public Bot02(World game_world, int team)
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
            if (elapsed_time > Settings.ElapsedTimeBot)
            {
                List<int> friendTower = new List<int>();
                List<int> enemyTower = new List<int>();
                // Each tower lands in exactly one list: those on this bot's Team and all the
                // others.
                for (int i = 0; i < Towers.Length; i++)
                {
                    if (Towers[i].Team == Team)
                    {
                        friendTower.Add(i);
                    }
                    else if (Towers[i].Team != Team)
                    {
                        enemyTower.Add(i);
                    }
                }
                // Without at least one tower on each side nothing is sent, yet the interval is
                // still used up below.
                if (friendTower.Count > 0 && enemyTower.Count > 0)
                {
                    // A new Random is built for each decision; Next(count) returns 0 to count-1,
                    // so both picks stay inside their lists.
                    Random random = new Random();
                    int friend = friendTower[random.Next(friendTower.Count)];
                    int enemy = enemyTower[random.Next(enemyTower.Count)];
                    list.Add(new BaseMessage(MsgType.Select, GameWorld.Towers[friend].GridPosition, GameWorld.Towers[friend].Team));
                    list.Add(new BaseMessage(MsgType.Attack, GameWorld.Towers[enemy].GridPosition, GameWorld.Towers[friend].Team, 1));
                }
                // Keeps the overshoot so later decisions do not drift.
                elapsed_time -= Settings.ElapsedTimeBot;
            }
            return list;
        }
    }
}
