/*
 * Models an obstacle that, while active, sends a square laser ring outward from its grid cell and
 * hits enemy projectiles that the ring crosses. Construction builds the per-ring cell lists once.
 * Each attack update while active grows Radius by Speed, picks the matching ring as ActiveZone and
 * moves four stretchable planes onto the square's sides. AttackProjectile tests projectiles
 * against the ring's edge, and Draw shows the planes until Radius reaches the scaled maximum. A
 * state change resets Radius to zero for the next cycle.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml;
using MainComponents.Managers;
using MainComponents.Graphic3D;

namespace MainComponents
{
    internal class ObstacleLaser2D : ObstacleActive
    {
        /// <summary>
        /// Index of the ring currently used as ActiveZone; it is -1 until UpdateActiveZone first
        /// runs.
        /// </summary>
        private int ActiveZoneIndex;
        /// <summary>
        /// Ring cell lists indexed by distance in cells from GridPosition, parallel entry for entry
        /// to ActiveZoneDirectionAll.
        /// </summary>
        private List<List<Cell>> ActiveZoneAll;
        private List<List<Cell>> ActiveZoneDirectionAll;
        /// <summary>
        /// For each cell in ActiveZone, the side of the ring it lies on: -1, 0 or 1 per axis, with
        /// both axes set on corners.
        /// </summary>
        public List<Cell> ActiveZoneDirection;
        private List<PlaneStretchable> Lasers;
        private int WorldRows;
        private int WorldCols;

        private int RadiusMax;
        private int RadiusMaxScaled;
        private float Radius;
        private readonly float Z = 1f;


        /// <summary>
        /// RadiusMax is set before InitActiveZone because the number of rings built depends on it.
        /// </summary>
        public ObstacleLaser2D(Cell cell, int[] teams_all, int radius_max, int activity_timer, int start_pause_timer, int world_rows, int world_cols) : base(cell, teams_all, activity_timer, start_pause_timer)
        {
            Type = ObjectType.Laser2D;
            RadiusMax = radius_max;
            RadiusMaxScaled = RadiusMax * Settings.WorldScale;
            WorldRows = world_rows;
            WorldCols = world_cols;
            InitActiveZone();
        }

        /// <summary>
        /// LoadRadiusMax must run before InitActiveZone for the same reason.
        /// </summary>
        public ObstacleLaser2D(XmlReader reader, int world_rows, int world_cols) : base(reader)
        {
            Type = ObjectType.Laser2D;
            LoadRadiusMax(reader);
            WorldRows = world_rows;
            WorldCols = world_cols;
            InitActiveZone();
        }

        protected override void Initialize()
        {
            base.Initialize();
            Radius = 0;
            Speed = 15;
            ActiveZoneIndex = -1;
            Center = new Vector3(Center.X, -1 * Scale, Center.Z);
            _color = Color.Azure;
        }
        private void InitActiveZone()
        {
            Cell cell = new();
            ActiveZoneAll = new List<List<Cell>>();
            ActiveZoneDirectionAll = new List<List<Cell>>();
            // Precomputes at least five square rings around the obstacle, and one per step of
            // RadiusMax; ring j is the border of a (2j+1)x(2j+1) block, so rings hold 1, 8, 16, 24,
            // 32 and more cells.
            for (int j = 0; j < System.Math.Max(5, RadiusMax); j++)
            {
                List<Cell> cells = new();
                List<Cell> cells_direction = new();
                for (int row = GridPosition.X - j; row <= GridPosition.X + j; row++)
                {
                    for (int col = GridPosition.Y - j; col <= GridPosition.Y + j; col++)
                    {
                        // Each axis is -1 on the low border, 1 on the high border and 0 inside.
                        // Cells with both axes at zero lie inside the block and belong to smaller
                        // rings. For j = 0 both checks match on each axis, so the single centre
                        // cell gets direction (1, 1).
                        cell.X = 0;
                        cell.Y = 0;
                        if (row == GridPosition.X - j)
                            cell.X = -1;
                        if (row == GridPosition.X + j)
                            cell.X = 1;
                        if (col == GridPosition.Y - j)
                            cell.Y = -1;
                        if (col == GridPosition.Y + j)
                            cell.Y = 1;

                        if (cell.X != 0 || cell.Y != 0)
                        {
                            cells_direction.Add(cell);
                            cells.Add(new Cell(row, col));
                        }

                    }

                }
                ActiveZoneDirectionAll.Add(cells_direction);
                ActiveZoneAll.Add(cells);
            }
        }

        public override void InitializeGeometry()
        {
            // One plane per square side; UpdateLaserPos addresses them by index 0 to 3. Lasers
            // stays null until this runs, and ChangeTeam and Draw depend on it.
            Lasers = new List<PlaneStretchable>();
            for (int i = 0; i < 4; i++)
            {
                Lasers.Add(new PlaneStretchable(new Vector3(4f), Properties.TeamColors[Team], Vector3.One * Settings.WorldScale, GraphicManager.LaserH));
            }
            
        }

        /// <summary>
        /// Places the planes on the square of half-width Radius around the scaled grid position,
        /// each running corner to corner: index 0 on the +Z side, 1 on the -X side, 2 on the +X
        /// side and 3 on the -Z side.
        /// </summary>
        private void UpdateLaserPos()
        {
            Vector3 pos = GridPosition.V3 * Settings.WorldScale;
            pos.X -= Radius;
            pos.Z += Radius;

            Vector3 to = GridPosition.V3 * Settings.WorldScale;
            to.X += Radius;
            to.Z += Radius;
            Lasers[0].SetPosition(pos, to, Z);

            pos = GridPosition.V3 * Settings.WorldScale;
            pos.X -= Radius;
            pos.Z += Radius;
            to = GridPosition.V3 * Settings.WorldScale;
            to.X -= Radius;
            to.Z -= Radius;
            Lasers[1].SetPosition(pos, to, Z);

            pos = GridPosition.V3 * Settings.WorldScale;
            pos.Z -= Radius;
            pos.X += Radius;
            to = GridPosition.V3 * Settings.WorldScale;
            to.Z += Radius;
            to.X += Radius;
            Lasers[2].SetPosition(pos, to, Z);

            pos = GridPosition.V3 * Settings.WorldScale;
            pos.Z -= Radius;
            pos.X += Radius;
            to = GridPosition.V3 * Settings.WorldScale;
            to.Z -= Radius;
            to.X -= Radius;
            Lasers[3].SetPosition(pos, to, Z);

        }


        public override bool AttackProjectile(ProjectileBase projectile)
        {
            if (!IsAttackActive)
                return false;

            if (projectile.Team == Team)
                return false;

            // Chebyshev distance on X and Z gives how far out on a square ring the projectile
            // sits, matching the laser's shape; height is ignored.
            Vector3 delta = projectile.Center - (GridPosition.V3 * Settings.WorldScale);
            float distance = System.Math.Max(System.Math.Abs(delta.X), System.Math.Abs(delta.Z));

            // Hits when the projectile straddles the laser. With Radius 30 and Size.X and Size.Y
            // of 10, a distance strictly between 25 and 35 counts.
            if (distance > (Radius - (projectile.Size.X / 2)) && distance < (Radius + (projectile.Size.Y / 2)))
            {
                AttackAction(projectile);
                return true;
            }


            return false;
        }

        public override void Update(MyGameTime game_time)
        {
            base.Update(game_time);
        }

        protected override void AttackAction(ProjectileBase projectile)
        {

            base.AttackAction(projectile);

         
        }

        private void UpdateActiveZone()
        {
            ActiveZoneIndex = 0;
            ActiveZone = ActiveZoneAll[0];
            ActiveZoneDirection = ActiveZoneDirectionAll[0];
            // Reads ActiveZoneAll[i] for i up to RadiusMax - 1; at least RadiusMax rings are built.
            for (int i = 1; i < RadiusMax; i++)
            {
                // Thresholds rise with i and the loop never stops early, so the largest ring whose
                // half-cell boundary Radius has passed wins. With WorldScale 10 and Radius 16, i =
                // 1 (5) and i = 2 (15) pass but i = 3 (25) does not, giving ring 2.
                if (Radius > i * Settings.WorldScale - (Settings.WorldScale / 2))
                {
                    ActiveZoneIndex = i;
                    ActiveZone = ActiveZoneAll[i];
                    ActiveZoneDirection = ActiveZoneDirectionAll[i];
                }
            }
        }
        protected override void ChangeTeam()
        {
            base.ChangeTeam();
            for (int i = 0; i < Lasers.Count; i++)
            {
                Lasers[i].Color = Properties.TeamColors[Team];
            }
        }
        protected override void ChangeState()
        {
            base.ChangeState();
            // Each new state starts the ring again from the centre.
            Radius = 0;
        }
        protected override void UpdateAttackState(MyGameTime game_time)
        {
            base.UpdateAttackState(game_time);
            if (!IsActive)
                return;
            // Radius keeps growing by Speed while IsActive, even after hits stop. UpdateActiveZone
            // caps the ring at RadiusMax - 1.
            Radius += Speed;
            if (Radius > RadiusMaxScaled)
            {
                // Past the maximum the ring no longer hits. Draw already hides the planes once
                // Radius reaches RadiusMaxScaled.
                IsAttackActive = false;
            }

            UpdateActiveZone();
            UpdateLaserPos();


        }

        public override bool IsGround()
        {
            return false;
        }
        public override AreaStatus CellStatus()
        {
            return AreaStatus.Free;
        }

        public override string GetObjectName()
        {
            return "2D Laser Obstacle";
        }
        public override BaseObject Clone()
        {
            // Builds a new obstacle from configuration only, so Radius and Lasers are not copied,
            // and the clone needs InitializeGeometry before it is drawn or recolored.
            return new ObstacleLaser2D(GridPosition, TeamAll, RadiusMax, ActivityTimer, StartDelayTimer, WorldRows, WorldCols);
        }
        public override BaseObject Clone(Cell pos_offset)
        {
            // Offsetting GridPosition before construction builds the clone's rings around its new
            // cell.
            return new ObstacleLaser2D(GridPosition + pos_offset, TeamAll, RadiusMax, ActivityTimer, StartDelayTimer, WorldRows, WorldCols);
        }
        public override void Draw(Effect effect)
        {
            if (IsActive && Radius < RadiusMaxScaled)
            {
                for (int i = 0; i < Lasers.Count; i++)
                {
                    Lasers[i].Draw(effect);
                }
            }
        }
        protected void LoadRadiusMax(XmlReader reader)
        {
            // int.Parse throws if the attribute is missing or not an integer. RadiusMaxScaled is
            // updated alongside so the two stay in step.
            RadiusMax = int.Parse(reader["RadiusMax"]);
            RadiusMaxScaled = RadiusMax * Settings.WorldScale;
        }

    }
}
