/*
 * A laser that covers either its whole row or its whole column of the world grid and kills any
 * foreign-team projectile inside that line. Both candidate zones are built once from WorldCols and
 * WorldRows. Each ChangeState steps through the configured orientation list and points ActiveZone
 * at the matching list. Draw shows the matching beam only while the attack is active. Team changes
 * recolour both beams, and the orientation list is read from numbered XML attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MainComponents.Graphic3D;
using System.Runtime;
using MainComponents.Managers;

namespace MainComponents
{
    class ObstacleLaser1D : ObstacleActive
    {
        protected int StateIndex;
        /// <summary>
        /// Orientation sequence cycled by ChangeState. After LoadStates it always holds at least
        /// one entry.
        /// </summary>
        protected Orientation1D[] StateAll;
        protected Orientation1D State;
        private List<Cell> ActiveZoneH, ActiveZoneV;
        private PlaneStretchable LaserH, LaserV;
        private int WorldRows, WorldCols;
        /// <summary>
        /// Passed as the third argument of SetPosition for both beams.
        /// </summary>
        private readonly float Z = 500;
        public ObstacleLaser1D(Cell cell, int[] teams_all, Orientation1D[] state_all, int activity_timer, int start_pause_timer, 
            int world_rows, int world_cols) : base(cell, teams_all, activity_timer, start_pause_timer)
        {
            Type = ObjectType.Laser1D;
            StateAll = state_all;
            State = StateAll[StateIndex];
            WorldRows = world_rows;
            WorldCols = world_cols;
            // Both zones are built before UpdateActiveZone picks one, which is why WorldRows and
            // WorldCols are assigned first.
            InitActiveZone();
            UpdateActiveZone();
        }
        public ObstacleLaser1D(XmlReader reader, int world_rows, int world_cols) : base(reader)
        {
            Type = ObjectType.Laser1D;
            LoadStates(reader);
            State = StateAll[StateIndex];
            WorldRows = world_rows;
            WorldCols = world_cols;
            InitActiveZone();
            UpdateActiveZone();
        }
        protected override void Initialize()
        {
            base.Initialize();
            StateIndex = 0;
            Center = new Vector3(Center.X, -1 * Scale, Center.Z);
            _color = Color.Azure;
        }

        private void InitActiveZone()
        {
            // The row zone holds every column at this cell's Y, and the column zone below holds
            // every row at this cell's X. Example: WorldCols 4 at cell (2,1) gives (0,1), (1,1),
            // (2,1), (3,1).
            ActiveZoneH = new List<Cell>();
            for (int i = 0; i < WorldCols; i++)
            {
                ActiveZoneH.Add(new Cell(i, GridPosition.Y));
            }
            ActiveZoneV = new List<Cell>();
            for (int i = 0; i < WorldRows; i++)
            {
                ActiveZoneV.Add(new Cell(GridPosition.X, i));
            }
        }

        public override void InitializeGeometry()
        {
            LaserH = new PlaneStretchable(new Vector3(4f), Properties.TeamColors[Team], 
                Vector3.One * Settings.WorldScale, GraphicManager.LaserH);
            LaserV = new PlaneStretchable(new Vector3(4f), Properties.TeamColors[Team],
                Vector3.One * Settings.WorldScale, GraphicManager.LaserH);
            // Each beam is stretched from the first to the last cell of its line, so it spans the
            // full grid wherever the obstacle sits.
            Cell pos1 = new Cell(GridPosition);
            pos1.X = 0;
            Cell pos2 = new Cell(GridPosition);
            pos2.X = WorldCols - 1;
            LaserH.SetPosition(pos1.V3 * Settings.WorldScale, pos2.V3 * Settings.WorldScale, Z);
            pos1 = new Cell(GridPosition);
            pos1.Y = 0;
            pos2 = new Cell(GridPosition);
            pos2.Y = WorldRows - 1;
            LaserV.SetPosition(pos1.V3 * Settings.WorldScale, pos2.V3 * Settings.WorldScale, Z);
        }
        protected override void AttackAction(ProjectileBase projectile)
        {
            if (Team != projectile.Team)
            {
                projectile.Damage(projectile.Energy);       //Убивает одним выстрелом
            }
        }

        public override bool AttackProjectile(ProjectileBase projectile)
        {
            // Tests each cell of the current zone. dis is the larger of the X and Z distances from
            // the cell's world position, so each cell behaves as a square. A hit is counted below
            // half the projectile's Size.X, or failing that below half its Size.Y, and the first
            // hit ends the search. Example: offsets 5 and -8 give dis 8, a hit for Size.X 20.
            foreach (var zone_pos in ActiveZone)
            {
                Vector3 projectile_pos = projectile.Center - zone_pos.V3 * Settings.WorldScale;
                float dis = MathF.Max(Math.Abs(projectile_pos.X), Math.Abs(projectile_pos.Z));
                if (dis < projectile.Size.X / 2)
                {
                    AttackAction(projectile);
                    return true;
                }
                if(dis < projectile.Size.Y / 2)
                {
                    AttackAction(projectile);
                    return true;
                }
            }
            return false;
        }
        protected override void ChangeState()
        {
            base.ChangeState();
            // Wraps to 0 after the last entry. Example: with {Horizontal, Vertical} the index goes
            // 0, 1, 0.
            StateIndex = ++StateIndex % StateAll.Length;
            State = StateAll[StateIndex];
            UpdateActiveZone();
        }

        private void UpdateActiveZone()
        {
            // Any other Orientation1D value leaves ActiveZone unchanged.
            if(State == Orientation1D.Horizontal)
            {
                ActiveZone = ActiveZoneH;
            }
            else if(State == Orientation1D.Vertical)
            {
                ActiveZone = ActiveZoneV;
            }
        }
        protected override void ChangeTeam()
        {
            base.ChangeTeam();
            // Both beams are recoloured, including the hidden one, so a later orientation switch
            // shows the current owner's colour.
            LaserH.Color = Properties.TeamColors[Team];                                         
            LaserV.Color = Properties.TeamColors[Team];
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
            return "1D Laser Obstacle";
        }

        public override BaseObject Clone()
        {
            return new ObstacleLaser1D(GridPosition, TeamAll, StateAll, ActivityTimer, StartDelayTimer, WorldRows, WorldCols);
        }
        public override BaseObject Clone(Cell pos_offset)
        {
            return new ObstacleLaser1D(GridPosition + pos_offset, TeamAll, StateAll, ActivityTimer, StartDelayTimer, WorldRows, WorldCols);
        }

        public override void Draw(Effect effect)
        {
            // base.Draw is not called, so the current beam is the only thing drawn, and nothing is
            // drawn while the attack is inactive.
            if (IsAttackActive)
            {
                if(State == Orientation1D.Horizontal)
                {
                    LaserH.Draw(effect);
                }
                else if (State == Orientation1D.Vertical)
                {
                    LaserV.Draw(effect);
                }
            }
        }
        protected void LoadStates(XmlReader reader)
        {
            // Reads State0, State1 and so on up to Settings.MaxObstacleStates, stopping at the
            // first missing or unparseable attribute. A missing attribute gives null, which makes
            // Enum.Parse throw and ends the loop.
            StateAll = new Orientation1D[Settings.MaxObstacleStates];
            int i = 0;
            for (i = 0; i < StateAll.Length; i++)
            {
                try
                {
                    var st = (Orientation1D)Enum.Parse(typeof(Orientation1D), reader["State" + i.ToString()]);
                    StateAll[i] = st;
                }
                catch
                {
                    break;
                }
            }
            // Keeps only the entries read. With none, it uses a one-entry array holding the enum's
            // default value, so StateAll[0] is still valid. Example: State0 and State1 present
            // with State2 missing gives i = 2 and two entries.
            if (i != 0)
            {
                StateAll = StateAll.Take(i).ToArray();
            }
            else
            {
                StateAll = new Orientation1D[1];
            }
        }
    }
}
