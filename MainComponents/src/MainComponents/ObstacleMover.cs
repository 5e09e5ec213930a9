/*
 * Moves a flat platform back and forth along a list of grid cells. It carries enemy projectiles
 * that touch it and kills those caught near its first cell when they are not riding it. Path cells
 * are converted once into world positions in PathScaled. Each update steps toward CenterNext and
 * advances CurrentPathIndex at each waypoint. At either end of the path it switches team, then
 * either wraps around a closed loop or reverses, possibly pausing for ActivityTimer milliseconds.
 * The displacement of each update is kept in LastMove so AttackAction can shift a riding
 * projectile by the same amount.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using MainComponents.Graphic3D;
using Graphics = Microsoft.Xna.Framework.Graphics;
using System.Linq;
using System.Xml;
using System;
using Managers;

namespace MainComponents
{
    public class ObstacleMover : ObstacleActive, IMovingObejct {

        /// <summary>
        /// Index into Path of the waypoint most recently passed. PathDirection is +1, -1 or 0, and
        /// CurrentPathIndex + PathDirection is the index read from PathScaled for CenterNext.
        /// </summary>
        protected int CurrentPathIndex;
        protected int PathDirection;
        /// <summary>
        /// World position of the waypoint being approached, taken from PathScaled so it already
        /// carries the Y offset.
        /// </summary>
        protected Vector3 CenterNext;
        public List<Cell> Path { get; protected set; }

        /// <summary>
        /// Markers for each path cell, drawn only when editor info is shown and recoloured to the
        /// team colour in SetTeam.
        /// </summary>
        private PlaneActive[] PathPlanes;

        /// <summary>
        /// One entry per path cell: the cell multiplied by Scale, with YOffset subtracted from Y.
        /// Built in SetPath.
        /// </summary>
        private Vector3[] PathScaled;
        private float YOffset;
        private Vector3 CellSize2;

        /// <summary>
        /// Milliseconds left in the pause at a path end. While above zero the platform does not
        /// move and LastMove stays zero.
        /// </summary>
        private float ElapsedEndPathTimer = 0f;

        /// <summary>
        /// Displacement applied to the cube in the last update, passed on to riding projectiles by
        /// AttackAction.
        /// </summary>
        private Vector3 LastMove;

        public ObstacleMover(Cell cell, 
                             int speed, 
                             int size_x, int size_y, int size_z, 
                             List<Cell> path, 
                             int[] teams_all, 
                             int activity_timer, 
                             int start_pause_timer) : base(cell, teams_all, activity_timer, start_pause_timer) {
            Speed = speed;
            // Sizes arrive as percentages of one cell: with Scale 100, size_x 50 becomes 50 world
            // units. Clone and SaveSize invert this with rounding.
            size_x = size_x * Scale / 100;
            size_y = size_y * Scale / 100;
            size_z = size_z * Scale / 100;
            Size = new Vector3(size_x, size_y, size_z);
            Type = ObjectType.Mover;
            CurrentPathIndex = 0;
            PathDirection = 1;
            Color = Color.White;
            SetPath(path);
            UpdateDirection();
        }

        public ObstacleMover(XmlReader reader) : base(reader) {
            Type = ObjectType.Mover;
            LoadPath(reader);
            LoadSpeed(reader);
            LoadSize(reader);
            if (Path != null) {
                CurrentPathIndex = InitPathIndex;
                PathDirection = 1;
                // Path[].V3 * Scale has no vertical offset, unlike PathScaled, so YOffset is
                // subtracted by hand on the next line.
                Center = Path[CurrentPathIndex].V3 * Scale;
                Center.Y -= YOffset;
                // Starting on the last cell makes the first move go backwards. A single-cell path
                // gets direction 0 so that CenterNext is the start point and the index stays in
                // range.
                if (CurrentPathIndex + PathDirection >= Path.Count) PathDirection = -1;
                if (Path.Count == 1) PathDirection = 0;
                CenterNext = PathScaled[CurrentPathIndex + PathDirection];
                UpdateDirection();
                return;
            }
            // Without a path, Center keeps the base position and is only lowered by YOffset.
            Center.Y -= YOffset;
        }

        /// <summary>
        /// Resets to the first waypoint heading forward. PathPlanes is set to an empty array before
        /// base.Initialize, so SetTeam finds an empty array rather than null if it runs before
        /// InitializeGeometry.
        /// </summary>
        protected override void Initialize() {
            Type = ObjectType.Mover;
            DrawGround = false;
            PathPlanes = new PlaneActive[0];

            base.Initialize();

            CurrentPathIndex = 0;
            PathDirection = 1;
            Color = Color.White;

            // Half a cell on each axis, used in AttackProjectile as the half-extent of the first
            // path cell.
            CellSize2 = new Vector3(Scale, Scale, Scale) / 2f;
            // Vertical shift from cell position to platform centre; for example, Scale 100 and
            // Size.Y 20 give 40 + 20 - 10 = 50.
            YOffset = (Scale - Size.Y) / 2f + Size.Y - 10;
            if (Path != null) {
                Center = Path[CurrentPathIndex].V3 * Scale;
                Center.Y -= YOffset;
                if (CurrentPathIndex + PathDirection >= Path.Count) PathDirection = -1;
                CenterNext = PathScaled[CurrentPathIndex + PathDirection];
                UpdateDirection();
                return;
            }
            Center.Y -= YOffset;
        }

        /// <summary>
        /// Geometry3DPosOffset and Geometry3DSize get one entry for the cube and then one per path
        /// marker. Entry 0 is the platform and entry i + 1 belongs to PathPlanes[i], with offsets
        /// taken relative to Center at this moment.
        /// </summary>
        public override void InitializeGeometry() {
            Geometry3D = new List<BaseObject3D>();
            Geometry3D.Add(new CubeBackground(Center, 
                                       Color, 
                                       Size, 
                                       GraphicManager.GetRandomTexure(GraphicManager.PlatformTexture[1]), 
                                       Color.White, 
                                       true));
            Geometry3D.Last().AmbientColor = new Color(25, 25, 25);
            Geometry3DPosOffset.Add(Vector3.Zero);
            Geometry3DSize.Add(Size);

            PathPlanes = new PlaneActive[Path.Count()];
            Vector3 plane_size = new Vector3(0.5f, 1, 0.5f) * Settings.WorldScale;
            for (int i = 0; i < Path.Count(); i++) {
                Vector3 pos = Path[i].V3 * new Vector3(Settings.WorldScale, 10, Settings.WorldScale) + new Vector3(0, 1f, 0);
                PathPlanes[i] = new PlaneActive(pos, Color, plane_size, GraphicManager.ActiveTower, false);

                Geometry3DPosOffset.Add(pos - Center);
                Geometry3DSize.Add(Size);
            }
        }

        /// <summary>
        /// Replaces the path and rebuilds PathScaled with whatever YOffset holds now, so YOffset
        /// must already be right for the scaled positions to match. CenterNext is refreshed only
        /// when there is a second point to head for. The same list is stored as ActiveZone, whose
        /// first cell AttackProjectile tests against.
        /// </summary>
        public void SetPath(List<Cell> path) {
            Path = path;
            PathScaled = new Vector3[Path.Count];
            for (int i = 0; i < Path.Count; i++) {
                PathScaled[i] = Path[i].V3 * Scale;
                PathScaled[i].Y -= YOffset;
            }
            if (Path.Count > 1) {
                CenterNext = PathScaled[CurrentPathIndex + PathDirection];
            }
            ActiveZone = Path;
            UpdateDirection();
        }

        /// <summary>
        /// Rebuilds only the markers, with Y zeroed, and leaves Geometry3D and its offset lists
        /// untouched.
        /// </summary>
        public void InitializePathGraphics() {
            PathPlanes = new PlaneActive[Path.Count()];
            for (int i = 0; i < Path.Count(); i++) {
                PathPlanes[i] = new PlaneActive(Path[i].V3 * new Vector3(Settings.WorldScale, 0, Settings.WorldScale) + new Vector3(0,1f,0),
                                                      Color,
                                                      new Vector3(0.5f, 1, 0.5f) * Settings.WorldScale, GraphicManager.ActiveTower, false);
            }
        }

        /// <summary>
        /// Sets MoveDirection to the unit vector from the current cell to the next one and returns
        /// true. When the next index falls outside the path, it returns false and leaves
        /// MoveDirection unchanged.
        /// </summary>
        protected bool UpdateDirection() {
            int index = CurrentPathIndex + PathDirection;
            if (index > -1 && index < Path.Count) {
                MoveDirection = Path[index].V3 - Path[CurrentPathIndex].V3;

                MoveDirection.Normalize();
                return true;
            }
            return false;
        }

        public override bool IsGround() { return true; }

        public override AreaStatus CellStatus() {
            return AreaStatus.Free;
        }

        protected override void SetTeam() {
            base.SetTeam();
            for(int i = 0; i < PathPlanes.Count(); i++) {
                PathPlanes[i].Color = Properties.TeamColors[Team];
            }
        }

        protected override void ChangeState() {
        }

        /// <summary>
        /// Returns to the first waypoint heading forward, with no pause and no pending shift.
        /// PathScaled already includes YOffset, so no separate Y correction is needed here.
        /// </summary>
        public override void Restart() {
            base.Restart();
            CurrentPathIndex = 0;
            PathDirection = 1;
            ElapsedEndPathTimer = 0;

            LastMove = new Vector3();
            
            Center = PathScaled[CurrentPathIndex]; 
            if (CurrentPathIndex + PathDirection >= Path.Count) PathDirection = -1;
            if (Path.Count == 1) PathDirection = 0;
            CenterNext = PathScaled[CurrentPathIndex + PathDirection];
            UpdateDirection();
        }

        protected override void UpdateActiveState(MyGameTime game_time) {
            float time = game_time.ElapsedTimeMilliseconds;
            Vector3 move = AmountToMove(time);
            float move_length = move.Length();
            // Only the horizontal distance counts, since the step below changes only X and Z.
            float distance_to_next = (float)Math.Sqrt((Center.X - CenterNext.X) * (Center.X - CenterNext.X) +
                                                (Center.Z - CenterNext.Z) * (Center.Z - CenterNext.Z));

            // During an end-of-path pause nothing moves, and the cube position is not updated.
            if (ElapsedEndPathTimer > 0) {
                ElapsedEndPathTimer -= game_time.ElapsedTimeMilliseconds;
                LastMove.X = 0;
                LastMove.Y = 0;
                LastMove.Z = 0;
            } else {
                ElapsedEndPathTimer = 0;
                // The step would overshoot the waypoint, so the platform is placed on it and the
                // leftover distance is carried along the new direction.
                if (move_length > distance_to_next) {

                    int index = CurrentPathIndex + PathDirection;

                    // Index 0 and the last index are treated as path ends; only interior waypoints
                    // advance without further action.
                    if (index > 0 && index < Path.Count - 1) {
                        CurrentPathIndex = index;
                        GridPosition = Path[CurrentPathIndex];
                    } else {
                        ChangeTeam();
                        // A path whose first and last cells compare equal is a loop: jump back to
                        // index 0 and keep going forward.
                        if (Path[0] == Path[Path.Count - 1]) {
                            CurrentPathIndex = 0;
                            PathDirection = 1;
                        }  else {
                            if (ActivityTimer > 0) {
                                ElapsedEndPathTimer = ActivityTimer;
                                // Setting move_length to the distance makes the leftover below
                                // zero, so the platform stops exactly on the end cell for the
                                // pause.
                                move_length = distance_to_next;
                            }
                            PathDirection *= -1;
                            CurrentPathIndex = index;
                        }
                    }

                    UpdateDirection();
                    // Leftover example: move_length 5 and distance_to_next 3 leave 2. Center
                    // becomes the waypoint plus 2/5 of a fresh step along the updated direction,
                    // which is 2 units if that step is again 5 long.
                    Center = CenterNext + AmountToMove(time) * (move_length - distance_to_next) / move_length;
                    CenterNext = PathScaled[CurrentPathIndex + PathDirection];

                } else {
                    Center.X += move.X;
                    Center.Z += move.Z;
                }

                // Measured against the cube's previous position, so LastMove also includes any
                // snap onto a waypoint.
                LastMove = Center - Geometry3D[0].Position;
                Geometry3D[0].Position = Center;
            }
        }


        public override bool UpdateInitAnimation(float t) {
            return base.UpdateInitAnimation(t);
        }

        public override bool UpdateFinalAnimation(float t) {
            return base.UpdateFinalAnimation(t);
        }

        public override void Draw(Effect effect) {
            base.Draw(effect);
            // Paths
            if (Settings.DrawEditorInfo) {
                for (int i = 0; i < PathPlanes.Count(); i++) {
                    PathPlanes[i].Draw(effect);
                }
            }
        }

        /// <summary>
        /// Ignored when inactive or when the projectile is on the same team. A touching projectile
        /// is made to ride the platform.
        /// </summary>
        public override bool AttackProjectile(ProjectileBase projectile) {
            if (!IsAttackActive) return false;

            if (projectile.Team == Team) return false;

            if (IsIntersect2(projectile)) {
                AttackAction(projectile);
                return true;
            }

            // The projectile dies when both distances that IntersectionSurface reports against the
            // first path cell exceed its half-size on X and Z, its centre is within the combined
            // half-heights vertically, and it has not been flagged as on the platform.
            float distance1, distance2;
            IntersectionSurface(projectile, ActiveZone[0].V3 * Scale, CellSize2, out distance1, out distance2);

            if(distance1 > projectile.Size2.X && distance2 > projectile.Size2.Z && Math.Abs(Center.Y - projectile.Center.Y) <= (Size2.Y + projectile.Size2.Y)) {
                if (projectile.IsOnPlatform == false) {
                    projectile.Die();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Marks touching enemy projectiles as on the platform without moving them;
        /// AttackProjectile spares projectiles that carry that flag.
        /// </summary>
        public void CheckIsOnPlatform(ProjectileBase projectile) {
            if (!IsAttackActive) return;

            if (projectile.Team == Team) return;

            if (IsIntersect2(projectile)) {
                projectile.SetPlatformFlag();
            }
        }

        protected override void AttackAction(ProjectileBase projectile) {
            projectile.AddShift(LastMove);
            projectile.SetPlatformFlag();
        }

        /// <summary>
        /// Converts Size back to percentages of Scale. The clone receives the same Path list
        /// instance, so later changes to that list affect both objects.
        /// </summary>
        public override BaseObject Clone() {
            int x = (int)Math.Round(Size.X * 100f / Scale);
            int y = (int)Math.Round(Size.Y * 100f / Scale);
            int z = (int)Math.Round(Size.Z * 100f / Scale);
            return new ObstacleMover(GridPosition, (int)Speed, x, y, z, Path, TeamAll, ActivityTimer, StartDelayTimer);
        }

        /// <summary>
        /// Builds a new list of copied cells, each shifted by pos_offset, and leaves the original
        /// path unchanged.
        /// </summary>
        List<Cell> UpdatePath(List<Cell> path, Cell pos_offset) {
            List<Cell> new_path = new List<Cell>();
            foreach (Cell c in path) {
                Cell cell = new Cell(c) + pos_offset;
                new_path.Add(cell);
            }
            return new_path;
        }

        public override string GetObjectName() {
            return "Moving Platform Obstacle";
        }

        /// <summary>
        /// A zero offset reuses the existing Path list. Any X or Y offset produces a shifted copy,
        /// and the grid position moves by the same amount.
        /// </summary>
        public override BaseObject Clone(Cell pos_offset) {
            List<Cell> path = Path;
            if(pos_offset.X != 0 || pos_offset.Y != 0)
                path = UpdatePath(Path, pos_offset);
            int x = (int)Math.Round(Size.X * 100f / Scale);
            int y = (int)Math.Round(Size.Y * 100f / Scale);
            int z = (int)Math.Round(Size.Z * 100f / Scale);
            return new ObstacleMover(GridPosition + pos_offset, (int)Speed, x, y, z, path, TeamAll, ActivityTimer, StartDelayTimer);
        }

        public override void SaveObjectParams(XmlWriter writer) {
            base.SaveObjectParams(writer);
            SaveSize(writer);
            SaveSpeed(writer);
            SavePath(writer);
        }

        /// <summary>
        /// Reads PathLength and then attributes Path1 to PathN, each as "x,y". For example,
        /// PathLength 2 with Path1 "3,4" and Path2 "3,7" gives cells (3,4) and (3,7). A missing or
        /// malformed attribute makes the parse or split throw.
        /// </summary>
        protected void LoadPath(XmlReader reader) {
            List<Cell> path = new List<Cell>();
            int path_length = Int32.Parse(reader["PathLength"]);
            for (int i = 1; i <= path_length; i++) {
                string[] XY = reader["Path" + i.ToString()].Split(',');
                int x = Int32.Parse(XY[0]);
                int y = Int32.Parse(XY[1]);
                path.Add(new Cell(x, y));
            }
            SetPath(path);
        }

        protected void LoadSpeed(XmlReader reader) {
            Speed = Int32.Parse(reader["Speed"]);
        }

        /// <summary>
        /// Turns the stored percentages into world units using Settings.WorldScale.
        /// </summary>
        protected void LoadSize(XmlReader reader) {
            int size_x = Int32.Parse(reader["SizeX"]);
            int size_y = Int32.Parse(reader["SizeY"]);
            int size_z = Int32.Parse(reader["SizeZ"]);
            Size = new Vector3(size_x, size_y, size_z) / 100 * Settings.WorldScale;
        }

        /// <summary>
        /// Writes the 1-based attribute layout that LoadPath reads back.
        /// </summary>
        protected void SavePath(XmlWriter writer) {
            writer.WriteAttributeString("PathLength", Path.Count.ToString());
            for (int i = 0; i < Path.Count; i++) {
                writer.WriteAttributeString("Path" + (i + 1).ToString(), Path[i].X.ToString() + "," + Path[i].Y.ToString());
            }
        }

        protected void SaveSpeed(XmlWriter writer) {
            writer.WriteAttributeString("Speed", Speed.ToString());
        }

        /// <summary>
        /// Rounds back to whole percentages of Scale.
        /// </summary>
        protected void SaveSize(XmlWriter writer) {
            var x = (int)Math.Round((Size.X * 100f / Scale));
            var y = (int)Math.Round((Size.Y * 100f / Scale));
            var z = (int)Math.Round((Size.Z * 100f / Scale));
            writer.WriteAttributeString("SizeX", x.ToString());
            writer.WriteAttributeString("SizeY", y.ToString());
            writer.WriteAttributeString("SizeZ", z.ToString());
        }
    }
}
