/*
 * A cube that patrols a list of grid cells and kills any foreign-team projectile in its active
 * zone, which is the path itself. It turns back at each end of the path, or restarts from the
 * first cell when the first and last cells compare equal. Waypoints are cached in PathScaled as
 * world positions already lowered by YOffset, so YOffset must be set before SetPath runs.
 * CurrentPathIndex, PathDirection and CenterNext together describe the leg being travelled, and
 * the constructors, Initialize and Restart reset them the same way. Reaching an end changes team
 * and, with a positive ActivityTimer, pauses for that long. Size, speed, path and start index
 * round-trip through XML attributes, with size stored as a percentage of a cell.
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
    public class ObstacleKiller : ObstacleActive, IMovingObejct
    {      
        /// <summary>
        /// Index into Path of the waypoint the current leg starts from.
        /// </summary>
        protected int CurrentPathIndex;                             
        /// <summary>
        /// +1 or -1 along Path, or 0 for a single-cell path.
        /// </summary>
        protected int PathDirection;
        /// <summary>
        /// World position of the waypoint the current leg ends at, taken from PathScaled.
        /// </summary>
        protected Vector3 CenterNext;
        /// <summary>
        /// Editor markers, one per path cell, drawn only when Settings.DrawEditorInfo is set.
        /// </summary>
        protected PlaneActive[] PathPlanes;
        public List<Cell> Path { get; protected set; }
        private bool DrawPath = true;
        /// <summary>
        /// Path converted to world space with YOffset already subtracted, indexed in step with
        /// Path.
        /// </summary>
        private Vector3[] PathScaled;
        /// <summary>
        /// Downward shift that lets a cube shorter than a cell keep the same base. Example: Scale
        /// 100 and Size.Y 50 give 25 minus Settings.GeometgryYOffset.
        /// </summary>
        private float YOffset;
        private float EndPathDelayTimer;
        /// <summary>
        /// Counts down the pause at a path end, and the killer does not move while it is above
        /// zero.
        /// </summary>
        private float ElapsedEndPathTimer;
        public ObstacleKiller(Cell cell, int speed, int size_x, int size_y, int size_z, List<Cell> path, 
            int[] teams_all, int activity_timer, int start_pause_timer, int init_index) : base(cell, teams_all, activity_timer, start_pause_timer)
        {
            Type = ObjectType.Killer;
            Speed = speed;
            EndPathDelayTimer = activity_timer;
            InitPathIndex = init_index;
            // Sizes arrive as a percentage of Scale and are computed in integer arithmetic, so
            // fractions are dropped. Example: 50 with Scale 64 becomes 32.
            size_x = size_x * Scale / 100;
            size_y = size_y * Scale / 100;
            size_z = size_z * Scale / 100;
            Size = new Vector3(size_x, size_y, size_z);
            // YOffset is computed before SetPath, which bakes it into PathScaled.
            YOffset = (Scale - Size.Y) / 2 - Settings.GeometgryYOffset;
            SetPath(path);
            UpdateDirection();
            
        }
        public ObstacleKiller(XmlReader reader) : base(reader)
        {
            Type = ObjectType.Killer;
            // LoadSize runs before LoadPath because LoadPath calls SetPath, which needs YOffset.
            LoadSize(reader);
            LoadSpeed(reader);
            LoadPath(reader);
            LoadInitIndex(reader);
            if(Path != null)
            {
                // Starts at InitPathIndex heading forward and turns back if that is the last
                // waypoint. On a single-cell path it stays put, with CenterNext equal to the
                // start.
                CurrentPathIndex = InitPathIndex;
                PathDirection = 1;
                Center = Path[CurrentPathIndex].V3 * Scale;
                if (CurrentPathIndex + PathDirection >= Path.Count)
                {
                    PathDirection = -1;
                }
                    
                if (Path.Count == 1)
                {
                    PathDirection = 0;
                }
                CenterNext = PathScaled[CurrentPathIndex + PathDirection];
                UpdateDirection();
            }
            // Center was taken from the raw cell position, so YOffset is applied here to match
            // PathScaled.
            Center.Y -= YOffset;
            EndPathDelayTimer = ActivityTimer;
        }

        protected override void Initialize()
        {
            // Set to an empty array before base.Initialize, so SetTeam, which walks PathPlanes,
            // finds an array rather than null until InitializeGeometry fills it.
            PathPlanes = new PlaneActive[0];
            base.Initialize();
            CurrentPathIndex = InitPathIndex;
            PathDirection = 1;
            Color = Color.White;
            BlinkColors.Add(Color);
            // Path may still be null here, in which case SetPath places the killer once a path is
            // given.
            if(Path != null)
            {
                Center = Path[CurrentPathIndex].V3 * Scale;
                if (CurrentPathIndex + PathDirection >= Path.Count)
                    PathDirection = -1;
                if (Path.Count == 1)
                    PathDirection = 0;
                CenterNext = PathScaled[CurrentPathIndex + PathDirection];
                UpdateDirection();
            }
            Center.Y -= YOffset;

        }
        public override void InitializeGeometry()
        {
            Geometry3D = new List<BaseObject3D>();          //Определяем геометрию
            Color = new Color(255, 255, 255, 255);
            Color tower_color = new Color(200,200,200);
            Texture = GraphicManager.KillerTexture;
            Geometry3D = new List<BaseObject3D>();
            Geometry3D.Add(new CubeTower(Center, Color, Size, GraphicManager.KillerTexture, tower_color));
            Geometry3D.Last().Bloom = true;
            Geometry3D.Last().DirectionalLight = true;
            Geometry3DPosOffset.Add(new Vector3(0, 0, 0));
            Geometry3DSize.Add(Size);

            // Creates one marker per path cell, one unit above the floor. Each marker's offset
            // from Center and a size are appended to the parallel lists after the tower's entry.
            PathPlanes = new PlaneActive[Path.Count()];
            Vector3 plane_size = new Vector3(0.5f, 1, 0.5f) * Settings.WorldScale;
            for (int i = 0; i < Path.Count(); i++)
            {
                Vector3 pos = Path[i].V3 * new Vector3(Settings.WorldScale, 0, Settings.WorldScale) + new Vector3(0, 1, 0);
                PathPlanes[i] = new PlaneActive(pos, Color, plane_size, GraphicManager.ActiveTower, false);
                Geometry3DPosOffset.Add(pos - Center);
                Geometry3DSize.Add(Size);
            }
        }
        public void SetPath(List<Cell> path)
        {
            // Rebuilds PathScaled from the new path and, if InitPathIndex is a valid index, moves
            // Center and the tower mesh to that waypoint. An out-of-range InitPathIndex leaves
            // Center where it was.
            Path = path;
            PathScaled = new Vector3[Path.Count];
            for (int i = 0; i < Path.Count; i++)
            {
                PathScaled[i] = Path[i].V3 * Scale;
                PathScaled[i].Y -= YOffset;
            }
            // CenterNext is set only when there is a second waypoint to head for.
            if (Path.Count > 1)
            {
                if (CurrentPathIndex + PathDirection >= Path.Count)
                    PathDirection = -1;
                CenterNext = PathScaled[CurrentPathIndex + PathDirection];
            }
            if(InitPathIndex < Path.Count)
            {
                CurrentPathIndex = InitPathIndex;
                Center = PathScaled[CurrentPathIndex];
                if (Path.Count > 1)
                {
                    if (CurrentPathIndex + PathDirection >= Path.Count)
                        PathDirection = -1;
                    CenterNext = PathScaled[CurrentPathIndex + PathDirection];
                    UpdateDirection();
                }
                if(Geometry3D != null && Geometry3D.Count > 0)
                {
                    Geometry3D[0].Position = Center;
                }
                
            }
            // The path cells double as the cells in which this obstacle attacks.
            ActiveZone = Path;
        }
        /// <summary>
        /// Builds the markers without appending to the offset and size lists, unlike
        /// InitializeGeometry.
        /// </summary>
        public void InitializePathGraphics()
        {
            PathPlanes = new PlaneActive[Path.Count()];
            for (int i = 0; i < Path.Count(); i++)
            {
                PathPlanes[i] = new PlaneActive(Path[i].V3 * new Vector3(Settings.WorldScale, 0, Settings.WorldScale) + new Vector3(0, 1, 0),
                                Color, new Vector3(0.5f, 1, 0.5f) * Settings.WorldScale, GraphicManager.ActiveTower, false);                //На каждую клетку активную план
            }
        }
        protected bool UpdateDirection()
        {
            // The direction comes from grid cells rather than world positions and is normalised to
            // unit length. A zero vector, as with PathDirection 0, is left as it is because it
            // cannot be normalised. Returns false when the next index falls outside Path.
            int current_id = CurrentPathIndex + PathDirection;
            if(current_id > -1 && current_id < Path.Count)
            {
                MoveDirection = (Path[current_id].V3 - Path[CurrentPathIndex].V3);
                if (MoveDirection.X != 0 || MoveDirection.Y != 0 || MoveDirection.Z != 0)
                {
                    MoveDirection.Normalize();
                }
                return true;
            }
            return false;
        }
        
        public override bool IsGround()
        {
            return false;
        }

        public override AreaStatus CellStatus()
        {
            return AreaStatus.Free;
        }

        public override void Restart()
        {
            base.Restart();
            CurrentPathIndex = InitPathIndex;
            PathDirection = 1;
            if(Path != null)
            {
                // PathScaled already includes YOffset, so no further shift is applied here, unlike
                // in Initialize.
                Center = PathScaled[CurrentPathIndex];
                if (CurrentPathIndex + PathDirection >= Path.Count)
                    PathDirection = -1;
                if (Path.Count == 1)
                    PathDirection = 0;
                CenterNext = PathScaled[CurrentPathIndex + PathDirection];
                UpdateDirection();
            }
        }

        protected override void SetTeam()
        {
            base.SetTeam();
            // Recolours every path marker to the new owner's colour.
            for (int i = 0; i < PathPlanes.Count(); i++)
            {
                PathPlanes[i].Color = Properties.TeamColors[Team];
            }
        }
        public override void Update(MyGameTime game_time)
        {
            base.Update(game_time);
        }
        protected override void ChangeState()
        {

        }

        protected override void UpdateActiveState(MyGameTime game_time)
        {
            // A single-cell path has no leg to travel.
            if (Path.Count <= 1)
                return;
            Vector3 move_vector;
            float dt = game_time.ElapsedTimeMilliseconds;
            move_vector = AmountToMove(dt);
            float move_len = move_vector.Length();
            // Distance left on the current leg. If this frame's move is longer, the waypoint is
            // passed and the surplus carries over onto the next leg.
            float path_len = Vector3.Distance(Center, CenterNext);
            // While the end-of-path pause runs, the position stays fixed, but blinking and the
            // mesh sync below still happen.
            if (ElapsedEndPathTimer > 0)
            {
                ElapsedEndPathTimer -= game_time.ElapsedTimeMilliseconds;
            }
            else
            {
                ElapsedEndPathTimer = 0;
                if (move_len > path_len)
                {
                    int new_index = CurrentPathIndex + PathDirection;
                    // Interior waypoints simply advance, and index 0 or the last index counts as
                    // an end. Example with 3 cells, starting at 0 and moving forward: new_index 1
                    // is interior. Next, new_index 2 is the last, so the team changes, the
                    // direction becomes -1, CurrentPathIndex becomes 2 and CenterNext is cell 1.
                    if (new_index > 0 && new_index < Path.Count - 1)
                    {
                        CurrentPathIndex = new_index;
                        GridPosition = Path[CurrentPathIndex];
                        
                    }
                    else
                    {
                        ChangeTeam();
                        // When the first and last entries compare equal, the killer restarts at
                        // index 0 moving forward instead of turning round.
                        if (Path[0] == Path.Last())
                        {
                            CurrentPathIndex = 0;
                            PathDirection = 1;
                        }
                        else
                        {
                            if(ActivityTimer > 0)
                            {
                                ElapsedEndPathTimer = ActivityTimer;
                                // Setting path_len to move_len makes the carried-over surplus
                                // zero, so the killer stops exactly on the end waypoint for the
                                // pause.
                                path_len = move_len;
                            }
                            PathDirection *= -1;
                            CurrentPathIndex = new_index;
                        }
                        
                    }
                    UpdateDirection();
                    // move_len exceeds path_len on this branch, so it is positive and the division
                    // is defined. AmountToMove is called again after UpdateDirection has set the
                    // new MoveDirection.
                    Center = CenterNext + AmountToMove(dt) * (move_len - path_len) / move_len;
                    CenterNext = PathScaled[CurrentPathIndex + PathDirection];
                }
                else
                {
                    // Only X and Z advance, so the height stays at the level shifted by YOffset.
                    Center.X += move_vector.X;
                    Center.Z += move_vector.Z;
                }
            }
            BlinkColor();
            // Keeps the tower mesh on Center every frame, whether paused or not.
            Geometry3D[0].Position = Center;
        }
        public override bool UpdateInitAnimation(float t)
        {
            return base.UpdateInitAnimation(t);
        }
        public override bool UpdateFinalAnimation(float t)
        {
            return base.UpdateFinalAnimation(t);
        }
        public override void Draw(Effect effect)
        {
            base.Draw(effect);
            if (Settings.DrawEditorInfo)
            {
                for (int i = 0; i < PathPlanes.Count(); i++)
                {
                    PathPlanes[i].Draw(effect);
                }
            }
        }
        protected override void AttackAction(ProjectileBase projectile)
        {
            if(Team != projectile.Team)
            {
                projectile.Damage(projectile.Energy);       //Убивает одним выстрелом
            }
        }
        public override BaseObject Clone()
        {
            // Converts Size back into the percentage the constructor expects, rounding to whole
            // numbers. Example: 32 with Scale 64 gives 50.
            int size_x = (int)Math.Round(Size.X * 100 / Scale);
            int size_y = (int)Math.Round(Size.Y * 100 / Scale);
            int size_z = (int)Math.Round(Size.Z * 100 / Scale);
            return new ObstacleKiller(GridPosition, (int)Speed, size_x, size_y, size_z, Path, TeamAll, ActivityTimer, 
                StartDelayTimer, InitPathIndex);
        }
        private List<Cell> UpdatePath(List<Cell> path, Cell pos_offset)
        {
            List<Cell> new_path = new List<Cell>();
            foreach(var pos in path)
            {
                Cell new_pos = new Cell(pos) + pos_offset;
                new_path.Add(new_pos);
            }
            return new_path;
        }
        public override string GetObjectName()
        {
            return "Killer Obstacle";
        }
        public override BaseObject Clone(Cell pos_offset)
        {
            List<Cell> new_path = Path;
            // With no X or Y offset, the same Path list object is passed to the clone. Otherwise
            // each cell is copied and shifted by UpdatePath.
            if(pos_offset.X != 0 || pos_offset.Y != 0)
            {
                new_path = UpdatePath(Path, pos_offset);
            }
            int size_x = (int)Math.Round(Size.X * 100 / Scale);
            int size_y = (int)Math.Round(Size.Y * 100 / Scale);
            int size_z = (int)Math.Round(Size.Z * 100 / Scale);
            return new ObstacleKiller(GridPosition + pos_offset, (int)Speed, size_x, size_y, size_z, 
                new_path, TeamAll, ActivityTimer, StartDelayTimer, InitPathIndex);
        }
        public override void SaveObjectParams(XmlWriter writer)
        {
            base.SaveObjectParams(writer);
            SaveSize(writer);
            SaveSpeed(writer);
            SavePath(writer);
            // If writing InitIndex throws, the exception is swallowed and InitPathIndex is reset
            // to 0.
            try
            {
                SaveInitIndex(writer);
            }
            catch
            {
                InitPathIndex = 0;
            }
        }
        protected void LoadPath(XmlReader reader)
        {
            List<Cell> path = new List<Cell>();
            int i = 1;
            // Cells are read from the attributes Path1 to PathN as "x,y", counted from 1 to match
            // SavePath. A missing attribute or a malformed number throws.
            int path_length = Int32.Parse(reader["PathLength"]);
            for (i = 1; i <= path_length; i++)
            {
                var xy = reader["Path" + i.ToString()].Split(',');
                int grid_x = int.Parse(xy[0]);
                int grid_y = int.Parse(xy[1]);
                path.Add(new Cell(grid_x, grid_y));
            }
            SetPath(path);
        }
        protected void LoadSpeed(XmlReader reader)
        {
           
            Speed = Int32.Parse(reader["Speed"]);

        }
        protected void LoadInitIndex(XmlReader reader)
        {
            try
            {
                // A missing or non-numeric InitIndex falls back to 0.
                InitPathIndex = Int32.Parse(reader["InitIndex"]);
            }
            catch
            {
                InitPathIndex = 0;
            }
        }
        protected void LoadSize(XmlReader reader)
        {
            
            int x = Int32.Parse(reader["SizeX"]);
            int y = Int32.Parse(reader["SizeY"]);
            int z = Int32.Parse(reader["SizeZ"]);
            // Converts the stored percentage with float arithmetic against Settings.WorldScale,
            // then refreshes YOffset for the SetPath call that follows.
            Size = new Vector3(x, y, z) / 100 * Settings.WorldScale;
            YOffset = (Scale - Size.Y) / 2 - Settings.GeometgryYOffset;
        }

        protected void SavePath(XmlWriter writer)
        {
            writer.WriteAttributeString("PathLength", Path.Count.ToString());
            for (int i = 0; i < Path.Count; i++)
            {
                writer.WriteAttributeString("Path" + (i + 1).ToString(), Path[i].X.ToString() + "," + Path[i].Y.ToString());
            }
        }
        protected void SaveSpeed(XmlWriter writer)
        {
           writer.WriteAttributeString("Speed", Speed.ToString());
        }
        protected void SaveInitIndex(XmlWriter writer)
        {
            writer.WriteAttributeString("InitIndex", InitPathIndex.ToString());
        }
        protected void SaveSize(XmlWriter writer)
        {
            // Inverse of LoadSize, rounded to whole percent.
            int x = (int)Math.Round(Size.X * 100 / Scale);
            int y = (int)Math.Round(Size.Y * 100 / Scale);
            int z = (int)Math.Round(Size.Z * 100 / Scale);
            writer.WriteAttributeString("SizeX", x.ToString());
            writer.WriteAttributeString("SizeY", y.ToString());
            writer.WriteAttributeString("SizeZ", z.ToString());

        }
    }
}
