/*
 * Runs a tower that charges an attack timer while idle. When the timer passes its limit, the tower
 * emits damage messages aimed at up to AttackMax enemy objects. Update accumulates the time.
 * UpdateAttack is then called with a list sorted by energy, so the first eligible entries become
 * the targets. Level sets the damage and how quickly the timer refills.
 */
using MainComponents.Graphic3D;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Xml;
using Microsoft.Xna.Framework.Graphics;
using MainComponents.Managers;

namespace MainComponents
{
    /// <summary>
    /// attack tower - periodically sends damage messages to enemy objects
    /// </summary>
    public class TowerAttack : TowerOrdinary, IAttack
    {
        private int ElapsedAttackTime;
        private int AttackMax;
        private int AttackDamage;
        private int AttackTimerLimit = 300;
        
        public TowerAttack(Cell cell, int team, int level, int health) : base(cell, team, level, health)
        {
                Type = ObjectType.AttackTower;
                // Twice as tall as a cell. With Center.Y at Scale/2, it spans from -Scale/2 to 1.5
                // Scale.
                Size = new Vector3(Scale, 2 * Scale, Scale);
                Center = new Vector3(Center.X, Scale / 2, Center.Z);
                
             }
            
        public TowerAttack(System.Xml.XmlReader reader): base(reader)
        {
            Type = ObjectType.AttackTower;
            Size = new Vector3(Scale, 2 * Scale, Scale);
            Center = new Vector3(Center.X, Scale / 2, Center.Z);
        }

        public override void InitializeGeometry()
        {
            Geometry3D.Add(new CubeTower(Center, Color, Size, GetTexture(), Color.White));
        }

        public override string GetObjectInfo()
        {
            string s = "";
            s += "Attacks number:" + AttackMax.ToString() + "\n";
            s += "Attack damage:" + AttackDamage.ToString() + "\n";
            return base.GetObjectInfo() + s;
        }

        public override string GetObjectName()
        {
            return "Attack Tower";
        }

        protected override int EnergyGenerationSpeedCalc(int level = 0)
        {
            // Returns the largest int as the generation value for every level.
            return int.MaxValue;
        }

        protected override void SetLevel()
        {
            base.SetLevel();
            AttackMax = 4;
            // Example: level 1 gives damage 5 and limit 600, while level 3 gives damage 15 and
            // limit 500, so higher levels attack more often.
            AttackDamage = Level * 5;
            AttackTimerLimit = 600 - (Level - 1) * 50;
        }

        public override void Update(MyGameTime game_time)
        {
            base.Update(game_time);
            // Time counts only in the Idle state, so a tower that is not Idle does not charge.
            if (State != TowerState.Idle) return;

            ElapsedAttackTime += game_time.UpdateCounter;
        }

        public List<BaseMessage> UpdateAttack(BaseObject[] towers_sorted_by_energy)
        {
            List<BaseMessage> messages = new List<BaseMessage>();
            if (ElapsedAttackTime > AttackTimerLimit)
            {
                // Subtracting the limit rather than resetting to zero carries the overshoot into
                // the next cycle.
                ElapsedAttackTime -= AttackTimerLimit;
                int attacks = 0;
                foreach (var t in towers_sorted_by_energy)
                {
                    if (attacks >= AttackMax) break;
                    // Skips bosses, team 0 objects and the tower's own team. Each match gets one
                    // message at its grid position carrying the tower's team, ID and damage.
                    if (!(t is BossBase) && t.Team != 0 && t.Team != Team)
                    {
                        messages.Add(new BaseMessage(MsgType.AttackBoss, t.GridPosition, Team, ID, AttackDamage, 0, 0));
                        attacks++;
                    }
                }
            }
            return messages;
        }

        public override BaseObject Clone()
        {
            return new TowerAttack(GridPosition, Team, Level, Energy);
        }

        public override BaseObject Clone(Cell pos_offset)
        {
            // Copies level and energy, placed at GridPosition shifted by pos_offset.
            return new TowerAttack(GridPosition + pos_offset, Team, Level, Energy);
        }

    }
}
