/*
 * Moves a tower that harms enemy projectiles back and forth along a list of grid cells, starting
 * at the waypoint given by InitPathIndex. Cells are turned into world positions in PathScaled.
 * Each update steps toward CenterNext and advances CurrentPathIndex at waypoints. At either end it
 * switches team, wraps on a closed loop or reverses, and may pause for ActivityTimer milliseconds.
 * Size, speed, path and start index are saved as XML attributes, with sizes stored as percentages
 * of Scale and a missing start index read as 0.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using MainComponents.Graphic3D;
using Graphics = Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna;
using System.Linq;
using System;
using System.Xml;
using Managers;

namespace MainComponents
{
    public class ObstaclePyramid : ObstacleActive, IMovingObejct {

        private bool DrawPath = true;
        /// <summary>
        /// Index of the waypoint last reached; adding PathDirection (+1, -1 or 0) gives the index
        /// of CenterNext in PathScaled.
        /// </summary>
        protected int CurrentPathIndex;
        protected int PathDirection;
        protected Vector3 CenterNext;
        public List<Cell> Path { get; protected set; }

        protected PlaneActive[] PathPlanes;

        private Vector3[] PathScaled;
        /// <summary>
        /// Vertical shift subtracted from every scaled waypoint. It must be computed before SetPath
        /// so that PathScaled uses it.
        /// </summary>
        private float YOffset;
        private float EndPathDelayTimer;
        /// <summary>
        /// Milliseconds left in the pause at a path end; while positive the tower stays put.
        /// </summary>
        private float ElapsedEndPathTimer = 0f;

        public ObstaclePyramid(Cell cell,
                               int speed,
                               int size_x, int size_y, int size_z,
                               List<Cell> path,
                               int[] teams_all,
                               int activity_timer,
                               int start_pause_timer,
                               int init_index) : base(cell, teams_all, activity_timer, start_pause_timer) {
            Type = ObjectType.Pyramid;
            Speed = speed;
            EndPathDelayTimer = activity_timer;
            // InitPathIndex and YOffset are set before SetPath, which places the tower at the
            // start index and offsets every scaled waypoint.
            InitPathIndex = init_index;
            size_x = size_x * Scale / 100;
            size_y = size_y * Scale / 100;
            size_z = size_z * Scale / 100;
            Size = new Vector3(size_x, size_y, size_z);
            // Example: Scale 100 and Size.Y 40 give (100 - 40) / 2 = 30, minus
            // Settings.GeometgryYOffset.
            YOffset = (Scale - Size.Y) / 2f - Settings.GeometgryYOffset;
            SetPath(path);
            UpdateDirection();
        }

        public ObstaclePyramid(XmlReader reader) : base(reader) {
            Type = ObjectType.Pyramid;
            // LoadSize runs first because it computes YOffset, which SetPath (called from
            // LoadPath) subtracts from the scaled waypoints.
            LoadSize(reader);
            LoadSpeed(reader);
            LoadPath(reader);
            // The start index is read after the path, so SetPath placed the tower using the
            // earlier InitPathIndex; the block below repositions it.
            LoadInitIndex(reader);
            if (Path != null) {
                CurrentPathIndex = InitPathIndex;
                PathDirection = 1;
                // Path[].V3 * Scale lacks the offset that PathScaled carries, so Y is lowered
                // after this block.
                Center = Path[CurrentPathIndex].V3 * Scale;
                if (CurrentPathIndex + PathDirection >= Path.Count) PathDirection = -1;
                if (Path.Count == 1) PathDirection = 0;
                CenterNext = PathScaled[CurrentPathIndex + PathDirection];
                UpdateDirection();
            }
            Center.Y -= YOffset;
            EndPathDelayTimer = ActivityTimer;
        }

        /// <summary>
        /// Puts the tower at InitPathIndex heading forward, or backward when that index is the last
        /// cell. A single-cell path gets direction 0 so that CenterNext is the start point.
        /// </summary>
        protected override void Initialize() {
            PathPlanes = new PlaneActive[0];

            base.Initialize();

            CurrentPathIndex = InitPathIndex;
            PathDirection = 1;
            Color = Color.White;

            if (Path != null) {
                Center = Path[CurrentPathIndex].V3 * Scale;
                if (CurrentPathIndex + PathDirection >= Path.Count) PathDirection = -1;
                if (Path.Count == 1) PathDirection = 0;
                CenterNext = PathScaled[CurrentPathIndex + PathDirection];
                UpdateDirection();
            }
            Center.Y -= YOffset;
        }

        /// <summary>
        /// Entry 0 of Geometry3DPosOffset and Geometry3DSize is the tower, followed by one entry
        /// per path marker with its offset from the current Center.
        /// </summary>
        public override void InitializeGeometry() {
            Color = new Color(255, 255, 255, 255);
            Color color_base = new Color(200, 200, 200);
            Geometry3D = new List<BaseObject3D>();
            Geometry3D.Add(new CubeTower(Center,
                                         Color, Size, GraphicManager.KillerTexture, color_base));
            Geometry3D.Last().Bloom = true;
            Geometry3D.Last().DirectionalLight = true;
            Geometry3DPosOffset.Add(Vector3.Zero);
            Geometry3DSize.Add(Size);

            PathPlanes = new PlaneActive[Path.Count()];
            Vector3 plane_size = new Vector3(0.5f, 1, 0.5f) * Settings.WorldScale;
            for (int i = 0; i < Path.Count(); i++) {
                Vector3 pos = Path[i].V3 * new Vector3(Settings.WorldScale, 0, Settings.WorldScale) + new Vector3(0, 1f, 0);
                PathPlanes[i] = new PlaneActive(pos, Color, plane_size, GraphicManager.ActiveTower, false);

                Geometry3DPosOffset.Add(pos - Center);
                Geometry3DSize.Add(Size);
            }
        }

        /// <summary>
        /// Stores the path, builds PathScaled with the current YOffset and shares the list as
        /// ActiveZone. When InitPathIndex lies inside the path, the tower moves onto that waypoint;
        /// with more than one cell it heads forward unless it starts on the last cell. Existing
        /// geometry is moved too, so the drawn model follows the new start, while the markers are
        /// rebuilt only by InitializePathGraphics.
        /// </summary>
        public void SetPath(List<Cell> path) {
            Path = path;
            PathScaled = new Vector3[Path.Count];
            for (int i = 0; i < Path.Count; i++) {
                PathScaled[i] = Path[i].V3 * Scale;
                PathScaled[i].Y -= YOffset;
            }
            if (Path.Count > 1) {
                if (CurrentPathIndex + PathDirection >= Path.Count) PathDirection = -1;
                CenterNext = PathScaled[CurrentPathIndex + PathDirection];
            }
            if (InitPathIndex < Path.Count) {
                CurrentPathIndex = InitPathIndex;
                Center = PathScaled[CurrentPathIndex];
                if (Path.Count > 1) {
                if (CurrentPathIndex + PathDirection >= Path.Count) PathDirection = -1;
                CenterNext = PathScaled[CurrentPathIndex + PathDirection];
                UpdateDirection();
                }
                if(Geometry3D!=null && Geometry3D.Count > 0)
                    Geometry3D[0].Position = Center;
            }
            ActiveZone = Path;
        }

        public void InitializePathGraphics() {
            PathPlanes = new PlaneActive[Path.Count()];
            for (int i = 0; i < Path.Count(); i++) {
                PathPlanes[i] = new PlaneActive(Path[i].V3 * new Vector3(Settings.WorldScale, 0, Settings.WorldScale) + new Vector3(0, 1f, 0),
                                                      Color,
                                                      new Vector3(0.5f, 1, 0.5f) * Settings.WorldScale, GraphicManager.ActiveTower, false);
            }
        }

        /// <summary>
        /// Unit vector from the current waypoint to the next. A zero vector, as from two equal
        /// consecutive cells, is left as it is because normalizing it would divide by a zero
        /// length. Returns false without change when the next index is outside the path.
        /// </summary>
        protected bool UpdateDirection() {
            int index = CurrentPathIndex + PathDirection;
            if (index > -1 && index < Path.Count) {
                MoveDirection = Path[index].V3 - Path[CurrentPathIndex].V3;
                if(MoveDirection.X != 0 || MoveDirection.Y != 0 || MoveDirection.Z != 0 )
                    MoveDirection.Normalize();
                return true;
            }
            return false;
        }

        public override bool IsGround() { return false; }

        public override AreaStatus CellStatus() {
            return AreaStatus.Free;
        }

        /// <summary>
        /// Returns to InitPathIndex. PathScaled already carries YOffset, so Center needs no
        /// separate adjustment.
        /// </summary>
        public override void Restart() {
            base.Restart();
            CurrentPathIndex = InitPathIndex; 
            PathDirection = 1;
            if (Path != null) {
                Center = PathScaled[CurrentPathIndex];
                if (CurrentPathIndex + PathDirection >= Path.Count) PathDirection = -1;
                if (Path.Count == 1) PathDirection = 0;
                CenterNext = PathScaled[CurrentPathIndex + PathDirection];
                UpdateDirection();
            }
        }

        protected override void SetTeam() {
            base.SetTeam();
            for(int i = 0; i < PathPlanes.Count(); i++) {
                PathPlanes[i].Color = Properties.TeamColors[Team];
            }
        }

        public override void Update(MyGameTime game_time) {
            base.Update(game_time);
        }

        protected override void ChangeState() {
        }

        protected override void UpdateActiveState(MyGameTime game_time) {
            // A path with zero or one cell keeps the tower still. The distance below is measured
            // on all three axes, although the step changes only X and Z.
            if (Path.Count <= 1) return;
            float time = game_time.ElapsedTimeMilliseconds;
            Vector3 move = AmountToMove(time);
            float move_length = move.Length();
            float distance_to_next = Vector3.Distance(Center, CenterNext);
            
            // During the pause nothing moves, but the geometry is still set to Center at the end.
            if(ElapsedEndPathTimer > 0) {
                ElapsedEndPathTimer -= game_time.ElapsedTimeMilliseconds;
            }else{
                ElapsedEndPathTimer = 0;
                if (move_length > distance_to_next) {

                    int index = CurrentPathIndex + PathDirection;

                    // Only interior indices advance without further action; reaching index 0 or
                    // the last index is an end of the path.
                    if (index > 0 && index < Path.Count - 1) {
                        CurrentPathIndex = index;
                        GridPosition = Path[CurrentPathIndex];
                    } else {
                        ChangeTeam();
                        // Equal first and last cells form a loop: restart from index 0 moving
                        // forward.
                        if (Path[0] == Path.Last()) {
                            CurrentPathIndex = 0;
                            PathDirection = 1;
                        } else {
                            if (ActivityTimer > 0) {
                                ElapsedEndPathTimer = ActivityTimer;
                                // Making the distance equal to the step leaves no remainder, so
                                // the tower stops exactly on the end cell for the pause.
                                distance_to_next = move_length;
                            }
                            PathDirection *= -1;
                            CurrentPathIndex = index;
                        }
                    }

                    UpdateDirection();
                    // Remainder example: a step of 6 with 4 left to the waypoint puts Center on
                    // the waypoint plus one third of a new step along the updated direction.
                    Center = CenterNext + AmountToMove(time) * (move_length - distance_to_next) / move_length;
                    CenterNext = PathScaled[CurrentPathIndex + PathDirection];

                } else {
                    Center.X += move.X;
                    Center.Z += move.Z;
                }
            }
            Geometry3D[0].Position = Center;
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
        /// An enemy projectile is damaged by its own full energy.
        /// </summary>
        protected override void AttackAction(ProjectileBase projectile) {
            if (Team != projectile.Team) {
                projectile.Damage(projectile.Energy);
            }
        }

        /// <summary>
        /// Recovers sizes as rounded percentages of Scale and passes the same Path list instance
        /// and InitPathIndex, so the copy shares the path and starts at the same waypoint.
        /// </summary>
        public override BaseObject Clone() {
            var x = (int)Math.Round((Size.X * 100f / Scale));
            var y = (int)Math.Round((Size.Y * 100f / Scale));
            var z = (int)Math.Round((Size.Z * 100f / Scale));
            return new ObstaclePyramid(GridPosition, (int)Speed, x, y, z, Path, TeamAll, ActivityTimer, StartDelayTimer, InitPathIndex);
        }

        /// <summary>
        /// Returns shifted copies of every cell; the source list is not changed.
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
            return "Pyramid Obstacle";
        }

        /// <summary>
        /// Only a nonzero X or Y offset creates a shifted path; otherwise the clone shares this
        /// path list.
        /// </summary>
        public override BaseObject Clone(Cell pos_offset) {
            List<Cell> path = Path;
            if (pos_offset.X != 0 || pos_offset.Y != 0)
                path = UpdatePath(Path, pos_offset);
            var x = (int)Math.Round((Size.X * 100f / Scale));
            var y = (int)Math.Round((Size.Y * 100f / Scale));
            var z = (int)Math.Round((Size.Z * 100f / Scale));
            return new ObstaclePyramid(GridPosition + pos_offset, (int)Speed, x, y, z, path, TeamAll, ActivityTimer, StartDelayTimer, InitPathIndex);
        }

        /// <summary>
        /// If writing the start index throws, InitPathIndex is reset to 0 in memory, and the
        /// attributes already written stay.
        /// </summary>
        public override void SaveObjectParams(XmlWriter writer) {
            base.SaveObjectParams(writer);
            SaveSize(writer);
            SaveSpeed(writer);
            SavePath(writer);
            try {
                SaveInitIndex(writer);
            } catch {
                InitPathIndex = 0;
            }
        }

        /// <summary>
        /// Reads PathLength and then Path1 to PathN, each as "x,y"; for example, PathLength 2 with
        /// Path1 "1,2" and Path2 "4,2" gives cells (1,2) and (4,2).
        /// </summary>
        protected void LoadPath(XmlReader reader) {
            List<Cell> path = new List<Cell>();
            int i = 1;
            int path_length = Int32.Parse(reader["PathLength"]);
            for (i = 1; i <= path_length; i++) {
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
        /// A file without an InitIndex attribute gives null from the reader, so the parse throws
        /// and the index falls back to 0. An unparsable value is treated the same way.
        /// </summary>
        protected void LoadInitIndex(XmlReader reader) {
            try {
                InitPathIndex = Int32.Parse(reader["InitIndex"]);
            } catch {
                InitPathIndex = 0;
            }
        }

        /// <summary>
        /// Percentages become world units via Settings.WorldScale, and YOffset is recomputed from
        /// the new height so that a following LoadPath uses it.
        /// </summary>
        protected void LoadSize(XmlReader reader) {
            int size_x = Int32.Parse(reader["SizeX"]);
            int size_y = Int32.Parse(reader["SizeY"]);
            int size_z = Int32.Parse(reader["SizeZ"]);
            Size = new Vector3(size_x, size_y, size_z) / 100 * Settings.WorldScale;
            YOffset = (Scale - Size.Y) / 2f - Settings.GeometgryYOffset;

        }

        /// <summary>
        /// Writes the 1-based attribute layout read back by LoadPath.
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

        protected void SaveInitIndex(XmlWriter writer) {
            writer.WriteAttributeString("InitIndex", (InitPathIndex).ToString());
        }

        /// <summary>
        /// Inverse of the constructor's scaling, rounded to whole percentages.
        /// </summary>
        protected void SaveSize(XmlWriter writer) {
            var x = (int)Math.Round((Size.X * 100f/ Scale));
            var y = (int)Math.Round((Size.Y * 100f / Scale));
            var z = (int)Math.Round((Size.Z * 100f / Scale));
            writer.WriteAttributeString("SizeX", x.ToString());
            writer.WriteAttributeString("SizeY", y.ToString());
            writer.WriteAttributeString("SizeZ", z.ToString());
        }
    }
}
