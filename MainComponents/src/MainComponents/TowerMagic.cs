/*
 * A tower that, besides its own energy, adds points to a magic energy pool kept per team. The
 * tower's own energy generation stays at the level 1 rate, while the magic period uses the normal
 * level-based rate. Idle updates run the base energy logic first and then count magic time against
 * its own period. The shared EnergyMagic array must be indexable by the tower's team, and it is
 * sized to Settings.MaxTeamsNumber.
 */
using System;
using System.Xml;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MainComponents
{
    class TowerMagic : TowerOrdinary
    {
        /// <summary>
        /// Static and shared by all magic towers, indexed by team; each loaded level starts it afresh,
        /// and towers built, cloned or loaded later keep it.
        /// </summary>
        public static int[] EnergyMagic;

        private int EnergyStepMagic;
        private int ElapsedTimeMagic;
        /// <summary>
        /// Set from the base level table in SetLevel: 500 at level 1, down to 50 at level 4.
        /// </summary>
        private int EnergyUpdateTimeLimitMagic;

        public TowerMagic(Cell cell, int team, int level, int health) : base(cell, team, level, health)
        {
            Type = ObjectType.MagicTower;

            Initialization();
        }

		public TowerMagic(XmlReader reader) : base(reader)
		{
			Type = ObjectType.MagicTower;

			Initialization();
		}

		private void Initialization()
		{
			EnergyStepMagic = 1;
			ElapsedTimeMagic = 0;
			// The array is created again only when missing or of the wrong length, so existing
			// totals carry over to new towers.
			if (EnergyMagic == null || EnergyMagic.Length != Settings.MaxTeamsNumber)
				EnergyMagic = new int[Settings.MaxTeamsNumber];
		}

		public override string GetObjectName()
        {
            return "Magic Tower";
        }
        protected override Texture2D GetTexture()
        {
            return Managers.GraphicManager.TowerMagicLevel[Math.Max(0, Level - 1)];
        }

        public override BaseObject Clone()
        {
            return new TowerMagic(GridPosition, Team, Level, Energy);
        }

        public override BaseObject Clone(Cell pos_offset)
        {
            return new TowerMagic(GridPosition + pos_offset, Team, Level, Energy);
        }

        protected override void SetLevel()
        {
            base.SetLevel();

            // Calls TowerBase's calc with the current Level, for example 125 at level 3, without
            // this class's override.
            EnergyUpdateTimeLimitMagic = base.EnergyGenerationSpeedCalc();
        }

        protected override int EnergyGenerationSpeedCalc(int level = 0)
        {
            // Always the level 1 period of 500, so this tower's own energy regenerates slowly
            // whatever its level.
            return base.EnergyGenerationSpeedCalc(1);
        }

        public override void Update(MyGameTime game_time)
        {
            base.Update(game_time);
        }

        protected override void UpdateTimers(MyGameTime game_time)
        {
            base.UpdateTimers(game_time);

            // Magic time counts in every state, but it is only used, and reduced, in the idle
            // handler.
            ElapsedTimeMagic += game_time.UpdateCounter;
        }

        protected override void UpdateIdleState(MyGameTime game_time)
        {
            base.UpdateIdleState(game_time);

            // Subtracting the period keeps the overshoot, the same way as base generation.
            if (ElapsedTimeMagic > EnergyUpdateTimeLimitMagic)//PERIOD
            {
                ElapsedTimeMagic -= EnergyUpdateTimeLimitMagic;
                // Freezing stops magic gain but toxic does not, and neutral towers add nothing.
                if (FreezeTimer == 0 && Team != 0)
                {
                    EnergyMagic[Team] += EnergyStepMagic;
                }
            }
        }

        public override void DrawText(SpriteBatch sprite_batch, Camera camera)
        {
            string text = "";

            // Shows own energy and the team's magic pool, like "12,40-3".
            if (DrawEnergy)
                text += Energy.ToString() + "," +  EnergyMagic[Team].ToString();

            if (DrawID)
                text += "-" + ID.ToString();

            Vector3 text_pos = new Vector3(Center.X, Center.Y + Size.Y + Settings.WorldScale/10, Center.Z);
            DrawStringIn3D(sprite_batch, Managers.GraphicManager.FontGameObjects, camera, text_pos, text, Color, Settings.WorldScale / 100);
        }
    }
}
