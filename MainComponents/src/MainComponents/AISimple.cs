/*
 * A simple computer opponent for one team that acts at most once every five seconds. On each turn
 * it gathers the team's towers and measures the distance from each to every tower of another team.
 * The enemy tower in the closest pair becomes the single target. Each own tower with energy of at
 * least 2 then emits a Select message followed by an Attack message on that target, in tower
 * order, until their counted energy exceeds the target's.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;


namespace MainComponents
{
    public class AISimple
    {
        int Team;
        BaseObject[] Towers;
        /// <summary>
        /// Starts at the interval, so the first update with any elapsed time acts at once.
        /// </summary>
        int ElapsedTime = 5000;
        public AISimple(World game_world, int team)
        {
            Team = team;
            Towers = game_world.Towers;
        }

        public List<BaseMessage> Update(GameTime game_time)
        {
            List<BaseMessage> Messages = new List<BaseMessage>();

            ElapsedTime += (int)game_time.ElapsedGameTime.TotalMilliseconds;
            // A turn resets the timer; between turns an empty list is returned.
            if (ElapsedTime > 5000) ElapsedTime = 0; else return Messages;

            List<TowerBase> ActiveTowers = new List<TowerBase>();
            List<KeyValuePair<float, TowerBase>> OppTowersByDistance = new List<KeyValuePair<float, TowerBase>>();
            int amount = 0;
            for (int i = 0; i < Towers.Length; i++)
            {
                // Every entry of Towers is cast to TowerBase, so any other type throws
                // InvalidCastException.
                if (((TowerBase)Towers[i]).Team == Team)
                {
                    ActiveTowers.Add((TowerBase)Towers[i]);
                    amount += ((TowerBase)Towers[i]).Energy;
                }
            }
            if (ActiveTowers.Count == 0)
            {
                return Messages;
            }
            // One entry per own/enemy pair, so an enemy tower appears once for each own tower.
            // After the ascending sort, entry 0 is the enemy tower nearest to any own tower.
            for (int i = 0; i < ActiveTowers.Count; i++)
            {
                for (int j = 0; j < Towers.Length; j++)
                {
                    if (((TowerBase)Towers[j]).Team != Team)
                    {
                        float dist = Vector3.Distance(ActiveTowers[i].Center, Towers[j].Center);
                        OppTowersByDistance.Add(new KeyValuePair<float, TowerBase>(dist, (TowerBase)Towers[j]));
                    }
                }
            }
            OppTowersByDistance.Sort(delegate (KeyValuePair<float, TowerBase> firstPair,
                KeyValuePair<float, TowerBase> nextPair)
            {
                return firstPair.Key.CompareTo(nextPair.Key);
            });

            int attack_amount = 0;
            // With no enemy towers, no messages are sent.
            if (OppTowersByDistance.Count > 0)
            {
                foreach (TowerBase t in ActiveTowers)
                {
                    if (t.Energy >= 2)
                    {
                        // Half of each tower's energy counts, rounded down, so 7 counts as 3. The
                        // check follows the messages, so the tower that crosses the threshold
                        // still attacks. Against energy 5, towers with 4, 6 and 8 bring the count
                        // to 2, 5, then 9, and all three attack.
                        attack_amount += t.Energy / 2;
                        Messages.Add(new BaseMessage(MsgType.Select, t.GridPosition, Team, -1, -1,0,0));
                        Messages.Add(new BaseMessage(MsgType.Attack, OppTowersByDistance[0].Value.GridPosition, Team, 1, -1, 0, 0));
                        if (attack_amount > OppTowersByDistance[0].Value.Energy)
                        {
                            break;
                        }
                    }
                }
            }
            return Messages;
        }
    }
}
