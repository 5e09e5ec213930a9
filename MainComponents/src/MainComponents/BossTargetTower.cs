/*
 * Boss tower that strikes enemy towers on a timer. Update accumulates time only while Idle.
 * UpdateAttack then returns one AttackBoss message per eligible tower, up to AttackMax, taken in
 * the order of the array passed in. Level sets the number of targets, the damage and the attack
 * period.
 */
using System;
using System.Collections.Generic;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MainComponents
{
    class BossTargetTower : BossBase, IAttack
    {
        int AttackMax;
        int AttackDamage;

        int ElapsedAttackTime;
        int AttackTimerLimit;

        public BossTargetTower(Cell grid_pos, int team, int level, int energy) : base(grid_pos, team, level, energy)
        {
            Type = ObjectType.TargetTowerBoss;
            Initialize();
        }

        public BossTargetTower(System.Xml.XmlReader reader): base(reader)
        {
            Type = ObjectType.TargetTowerBoss;
            Initialize();
        }


        void Initialize()
        {
            EnergyStep = 0;

            ElapsedAttackTime = 0;
            AttackTimerLimit = 10000;
            Size = new Vector3(Scale, Scale * 2, Scale);
            Center = new Vector3(Center.X, Scale / 2, Center.Y);


        }

        protected override void SetLevel()
        {
            base.SetLevel();

            
            // Level 3 gives 6 targets, damage 15 and a period of 600 - 2 * 50 = 500.
            AttackMax = Level * 2;
            AttackDamage = Level * 5;
            AttackTimerLimit = 600 - (Level - 1) * 50;
        }

        public override string GetObjectInfo()
        {
            string res = "";

            res += "ID:" + ID.ToString() + "\n";
            res += "Level:" + Level.ToString() + "\n";
            res += "Team:" + Team.ToString() + "\n";
            res += "Energy:" + Energy.ToString() + "\n";


            return res;
        }

        public override string GetObjectName()
        {
            return "Boss (Attacks strongest tower)";
        }

        /// <summary>
        /// Every projectile amount and latency gets the same fixed damage.
        /// </summary>
        public override int GetEnergy(ProjectilesAmount amount, int latency)
        {
            return AttackDamage;
        }

        public override void Update(MyGameTime game_time)
        {
            base.Update(game_time);

            if (State != TowerState.Idle)
            {
                return;
            }

            ElapsedAttackTime += game_time.UpdateCounter;
        }


        public List<BaseMessage> UpdateAttack(BaseObject[] towers_sorted_by_energy)
        {
            List<BaseMessage> msgs = new List<BaseMessage>();

            // Subtracting the limit instead of resetting keeps the overshoot: 520 elapsed with a
            // 500 limit leaves 20 toward the next attack.
            if (ElapsedAttackTime > AttackTimerLimit)
            {
                ElapsedAttackTime -= AttackTimerLimit;

                int counter = 0;
                foreach (BaseObject tower in towers_sorted_by_energy)
                {
                    if (counter >= AttackMax)
                    {
                        break;
                    }

                    // Skips other bosses, neutral team 0 and its own team; skipped towers do not
                    // count toward AttackMax.
                    if ((tower is BossBase) || (tower.Team == 0) || (tower.Team == Team))
                    {
                        continue;
                    }

                    msgs.Add(new BaseMessage(MsgType.AttackBoss, tower.GridPosition, Team, ID, AttackDamage));
                    counter++;
                }
            }

            return msgs;


        }

        public override BaseObject Clone()
        {
            return new BossTargetTower(GridPosition, Team, Level, Energy);
        }

        public override BaseObject Clone(Cell pos_offset)
        {
            return new BossTargetTower(GridPosition + pos_offset, Team, Level, Energy);
        }
    }
}
