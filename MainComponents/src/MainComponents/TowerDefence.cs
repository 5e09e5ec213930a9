/*
 * A tower that shields nearby cells by picking out enemy projectiles inside its zone. SetLevel
 * sets the recharge time, the zone radius and the number of projectiles it can track at once, then
 * adds laser beams and recomputes the active zone cells and background cubes.
 * AttackProjectilesInZone keeps the tracked list in step with the projectiles the caller reports
 * for the zone each frame. SetBackground and SetParticleManager store statics used by every
 * defence tower, so both must be set before any tower's level is applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using GameBackground;
using MainComponents.Graphic3D;
using Particles;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MainComponents
{
    public class TowerDefence : TowerOrdinary
    {
        // Tower parameters
        private Vector3 LaserTowerSize = new Vector3(50);

        /// <summary>
        /// Overwritten by RechargeTimeCalc whenever the level is set.
        /// </summary>
        private int RechargeTime = 1500; //Time between defence projectiles activation
        private int ElapsedRechargeTime;

        public int DefenceRadius { get; protected set; }

        public int AvailableDefenceProjectiles { get; protected set; }
        /// <summary>
        /// Equal to Level, so a level 3 tower tracks up to three projectiles and keeps three beams.
        /// </summary>
        protected int MaxProjectiles;
        protected int DefenceDamage = 1;
        /// <summary>
        /// One cell beyond DefenceRadius: 5 cells for the default radius of 4.
        /// </summary>
        private float MaxDefenceDistance;

        // Tower Graphics 
        protected Graphic3D.BaseObject3D LaserTower;

        /// <summary>
        /// Projectiles currently targeted; never longer than MaxProjectiles after
        /// AttackProjectilesInZone returns.
        /// </summary>
        private List<ProjectileBase> ProjectilesUnderAttack;

        //GameBackground
        private static GroundManager Background;
        protected List<CubeBackground> BackgroundCubes;

        //Laser Beams
        private List<LaserBeamEffect> LaserBeam = new List<LaserBeamEffect>();
        //Laser Beam Particle Effects
        private static ParticleManager ParticleManager;

        private float angle;


        public TowerDefence(Cell cell, int team, int level, int energy) : base(cell, team, level, energy)
        {
            Type = ObjectType.DefenceTower;
            // Runs after the base constructor, so the tracked list and recharge values are reset
            // after the base has applied team and level.
            Initialize();
         }

        public TowerDefence(XmlReader reader) : base(reader)
        {
            Type = ObjectType.DefenceTower;
            Initialize();
        }

        private void Initialize()
        {
            ProjectilesUnderAttack = new List<ProjectileBase>();
            // The laser tower part is sized to half the world scale on every axis.
            LaserTowerSize = new Vector3(Settings.WorldScale / 2);

            RechargeTime = 1500; //Time between defence projectiles activation
            ElapsedRechargeTime = 0;
            DefenceDamage = 1;//shield damage value
        }

        public static void SetBackground(GroundManager background)
        {
            Background = background;
        }

        public static void SetParticleManager(ParticleManager particle_manager)
        {
            ParticleManager = particle_manager;
        }

        public override string GetObjectName()
        {
            return "Defence Tower";
        }

        protected override void SetLevel()
        {
            base.SetLevel();

            // At level 2 this gives a recharge of 51 and, through the overridden calc, a
            // generation period of 4800.
            RechargeTime = RechargeTimeCalc();
            DefenceRadius = DefenceRadiusCalc();
            MaxProjectiles = Level;
            DefenceDamage = 1;//shield damage by hit
            MaxDefenceDistance = DefenceRadius + 1;
            AvailableDefenceProjectiles = MaxProjectiles;

            // Needs the static ParticleManager to be set already.
            SetupLaserBeams();

            // Needs the static Background to be set already.
            GetDefenceCells();//Set Active Zone and Background Cubes
        }

        protected override Texture2D GetTexture()
        {
            return Managers.GraphicManager.TowerDefenceLevel[Math.Max(0, Level - 1)];
        }

        protected override void SetTeam()
        {
            base.SetTeam();

            if (LaserTower != null)
                LaserTower.Color = Color;

            SetupLaserBeamsColor();
        }

        private void SetupLaserBeams()
        {
            // Only slots from the current count up to MaxProjectiles are filled, so existing beams
            // are kept and only missing ones are added.
            for (int i = LaserBeam.Count; i < MaxProjectiles; i++)
            {
                LaserBeam.Add(ParticleManager.AddLaserBeam(Properties.TeamColors[Team]));
            }
        }

        private void SetupLaserBeamsColor()
        {
            for (int i = 0; i < LaserBeam.Count; i++)
            {
                LaserBeam[i].SetColor(Properties.TeamColors[Team]);
            }
        }

        protected override int EnergyGenerationSpeedCalc(int level = 0)
        {
            // Ignores the level argument and uses the current Level, so the base's next-level tick
            // rate equals the current one. Level 3 gives 5000 - 2*200 = 4600.
            return 5000 - (Level - 1) * 200;
        }

        protected virtual int DefenceRadiusCalc()
        {
            return 4;
        }

        protected virtual int RechargeTimeCalc()
        {
            // Drops 9 per level: 60 at level 1, 33 at level 4.
            return 60 - (Level - 1) * 9;
        }

        /// <summary>
        /// The caller passes the projectiles found in the zone this frame. Tracked ones that
        /// vanished from that list or moved out of range are dropped first, then enemy projectiles
        /// in range fill the free slots in list order.
        /// </summary>
        public virtual void AttackProjectilesInZone(List<ProjectileBase> projectiles_in_defence_zone)
        {
            if (projectiles_in_defence_zone.Count > 0)
            {
                //remove projectiles out of zone from previous frame
                for (int i = ProjectilesUnderAttack.Count - 1; i > -1; i--)
                {
                    if (!projectiles_in_defence_zone.Contains(ProjectilesUnderAttack[i]))
                    {
                        ProjectilesUnderAttack.RemoveAt(i);
                    }
                    else
                    {
                        // Range is MaxDefenceDistance cells in world units, shrunk by half the
                        // projectile's width. With radius 4, a world scale of 10 and a projectile
                        // 2 wide, the limit is 5*10 - 1 = 49.
                        if (DistanceToTower(ProjectilesUnderAttack[i]) > MaxDefenceDistance * Settings.WorldScale - ProjectilesUnderAttack[i].Size.X / 2)
                        {
                            ProjectilesUnderAttack.RemoveAt(i);
                        }
                    }
                }

                //add projectiles to focus
                for (int i = 0; i < projectiles_in_defence_zone.Count; i++)
                {
                    // Stops as soon as every slot is used, so later projectiles in the list are
                    // not considered.
                    if (MaxProjectiles <= ProjectilesUnderAttack.Count)
                    {
                        break;
                    }

                    if (projectiles_in_defence_zone[i].Team != Team &&
                        !ProjectilesUnderAttack.Contains(projectiles_in_defence_zone[i]) &&
                        DistanceToTower(projectiles_in_defence_zone[i]) < MaxDefenceDistance * Settings.WorldScale - projectiles_in_defence_zone[i].Size.X / 2)
                    {
                        ProjectilesUnderAttack.Add(projectiles_in_defence_zone[i]);
                    }
                }
            }
            else
            {
                // An empty zone clears every target.
                for (int i = ProjectilesUnderAttack.Count - 1; i > -1; i--)
                {
                    ProjectilesUnderAttack.RemoveAt(i);
                }
            }
        }

        private void GetDefenceCells()
        {
            Dictionary<Cell, float> dist = new Dictionary<Cell, float>();
            Cell curr;
            // Without a grid position, ActiveZone and BackgroundCubes keep their previous values.
            if (GridPosition == null) return;
            // Scans a square of cells within DefenceRadius on each axis; the lower bounds are
            // clipped at 0, the upper bounds are not.
            for (int i = Math.Max(0, GridPosition.X - DefenceRadius); i <= GridPosition.X + DefenceRadius; i++)
                for (int j = Math.Max(0, GridPosition.Y - DefenceRadius); j <= GridPosition.Y + DefenceRadius; j++)
                {
                    curr = new Cell(i, j);
                    dist.Add(curr, Vector2.Distance(curr.V2, GridPosition.V2));
                }

            // Sorts cells by Euclidean distance to the tower cell, so ActiveZone lists the nearest
            // cells first.
            var col = from pair in dist
                      orderby pair.Value
                      select pair.Key;

            ActiveZone = col.ToList();

            BackgroundCubes = new List<CubeBackground>();

            foreach (var item in ActiveZone)
            {
                // Cells with no background cube, such as those past the grid edge, are left out of
                // BackgroundCubes.
                if (Background.GetCube(item) != null)
                {
                    CubeBackground tile = Background.GetCube(item);
                    if(tile != null) BackgroundCubes.Add(tile);
                }
            }
        }

        public void HideTopLayer()
        {
        }

        private float DistanceToTower(ProjectileBase projectile)
        {
            // Takes the larger of the X and Y gaps, so the range is a square around the tower
            // rather than a circle.
            return Math.Max(Math.Abs(projectile.Center.X - Center.X), Math.Abs(projectile.Center.Y - Center.Y));
        }

        public override void Draw(Effect effect)
        {
            base.Draw(effect);
        }

        public override BaseObject Clone()
        {
            // Copies grid position, team, level and current energy, but not tracked projectiles or
            // timers.
            return new TowerDefence(GridPosition, Team, Level, Energy);
        }

        //Clone with offset
        public override BaseObject Clone(Cell pos_offset)
        {
            return new TowerDefence(GridPosition + pos_offset, Team, Level, Energy);
        }
    }

}
