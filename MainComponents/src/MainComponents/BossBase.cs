/*
 * Abstract base for boss towers: each one draws as a single CubeTower, marks its cell as occupied
 * and is written to XML under a "Boss" element. Projectiles from other teams lower its energy and
 * projectiles from its own team raise it.
 */
using System.Xml;

using Microsoft.Xna.Framework;

using MainComponents.Graphic3D;
using Managers;
namespace MainComponents
{
    public abstract class BossBase : TowerBase
    {
        public BossBase(Cell cell, int team, int level, int health)
            : base(cell, team, level, health)
        {
        }

        public BossBase(XmlReader reader) : base(reader)
        {

        }


        public override void InitializeGeometry()
        {
            Geometry3D.Add(new CubeTower(Center, Color, Size, GetTexture(), Color.White));
        }

        public override AreaStatus CellStatus()
        {
            return AreaStatus.Occupied;
        }

        /// <summary>
        /// Energy can drop below zero by one hit; it is then clamped to 0 and the boss goes
        /// Inactive, while exactly 0 leaves the state unchanged.
        /// </summary>
        public override void Damage(ProjectileBase projectile)
        {
            if (projectile.Team != Team)
            {
                Energy -= projectile.Energy;
                if (Energy < 0)
                {
                    this.State = TowerState.Inactive;
                    Energy = 0;
                }
            }
            else
            {
                Energy += projectile.Energy;
            }
        }






        protected override void SaveObjectClass(XmlWriter writer)
        {
            writer.WriteStartElement("Boss", "");
        }
    }
}
