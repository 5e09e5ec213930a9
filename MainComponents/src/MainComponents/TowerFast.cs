/*
 * A tower with the ordinary tower's behaviour but twice the base projectile speed (20 instead of
 * 10), its own name and per-level texture set, and clones that keep the FastTower type.
 */
using System;
using System.Xml;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MainComponents
{
    class TowerFast : TowerOrdinary
    {
        public TowerFast(Cell pos, int team, int level, int energy) : base(pos, team, level, energy)
        {
            Type = ObjectType.FastTower;
        }

		public TowerFast(XmlReader reader) : base(reader)
		{
			Type = ObjectType.FastTower;
		}

		public override int ProjectileSpeed
		{
			get { return 20; }
		}

		public override string GetObjectName()
        {
            return "Fast Tower";
        }

        protected override Texture2D GetTexture()
        {
            return Managers.GraphicManager.TowerFastLevel[Math.Max(0, Level - 1)];
        }

        public override BaseObject Clone()
        {
            return new TowerFast(GridPosition, Team, Level, Energy);
        }

        public override BaseObject Clone(Cell pos_offset)
        {
            // The offset is added to the grid position; the other values are copied as they are.
            return new TowerFast(GridPosition + pos_offset, Team, Level, Energy);
        }
    }
}
