/*
 * Builds a windmill-like obstacle: arms of spheres radiate from a hub, spin at a set speed and can
 * carry the hub back and forth along a path of grid cells. The hub point CenterRef is shared
 * state. MoveAlongPath moves it, MoveBlades then rebuilds every sphere position from it, and
 * UpdateActiveZone turns those positions into occupied cells, in that order each active frame.
 * InitializeGeometry must run before any update, because the update and collision code index the
 * sphere list and the direction array it creates. Parameters round-trip through XML attributes,
 * and clones are made by feeding the current values back into the full constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using GameEngine.DesktopGL;

namespace MainComponents {
    class ObstacleMill : ObstacleActive, IMovingObejct {
        /// <summary>
        /// The sign of MoveDirection.X is what MoveBlades uses for spin direction: any value of 1
        /// or more spins one way, and 0 or a negative value spins the other.
        /// </summary>
        public int RotationDir {
            get => _rotation_dir;
            set {
                _rotation_dir = value;
                if (value >= 1) {
                    MoveDirection.X = 1.0f;
                    MoveDirection.Y = 1.0f;
                    MoveDirection.Z = 1.0f;
                } else {
                    MoveDirection.X = -1.0f;
                    MoveDirection.Y = -1.0f;
                    MoveDirection.Z = -1.0f;
                }
            }
        }
        /// <summary>
        /// Grid cells the hub travels through. PathScaled holds the same points in world units,
        /// index for index.
        /// </summary>
        public List<Cell> Path;
        protected int CurrentPathIndex;
        /// <summary>
        /// +1 walks forward through Path, -1 walks backward, and 0 means a single-cell path with no
        /// movement.
        /// </summary>
        protected int PathDirection;
        /// <summary>
        /// World-space point the hub is heading to. It is always PathScaled[CurrentPathIndex +
        /// PathDirection].
        /// </summary>
        protected Vector3 CenterNext;
        Graphic3D.PlaneActive[] PathPlanes;
        Vector3[] PathScaled;
        protected Vector3 PathMoveDirection;
        public int ChangeRotDirAtPathEnd;
        public float BladerCenterSpeed;
        /// <summary>
        /// Milliseconds left to wait at a path end before moving again. Zero or less means the hub
        /// is free to move.
        /// </summary>
        float ElapsedEndPathTimer;

        public int BladesNb, ElementsPerBlade, BladeLength, Orientation , RotationAxisInd, UseCenter, SkipBlades;
        private int _rotation_dir;
        public int OrientationAxisInd = 1;
        private float TotalOrientation;
        private float BladeCompDist;
        private float AngleBetweenBlades;
        private List<Graphic3D.BaseObject3D> BladeComponents;
        /// <summary>
        /// Unit vector per blade, indexed by blade number. MoveBlades rotates these in place every
        /// frame, so they accumulate rotation until InitBladeOrientation rebuilds them.
        /// </summary>
        private Vector3[] BladeDirection;
        /// <summary>
        /// CenterRef is the hub every arm starts from. CenterTmp is scratch space used to walk
        /// outward along an arm.
        /// </summary>
        private Vector3 CenterRef, CenterTmp;
        /// <summary>
        /// Vertical shift so the spheres sit centred in a cell of height Scale.
        /// </summary>
        private float YOffset;

        public ObstacleMill(Cell cell)
            : base(cell) {
            Type = ObjectType.Mill;
            TotalOrientation = 0.0f;
        }
        public ObstacleMill(Cell cell, int[] teams_all, int activity_timer, int start_pause_timer, int speed, int size,
                int blades_nb, int elems_per_blade, int blade_length, int orientation, int direction,
                int rotation_ax = 0, int orientation_ax = 0, int use_center = 1, int skip_blades = 1,
                List<Cell> path = null, int path_speed = 50, int path_change_rot_dir = 0)
            : base(cell, teams_all, activity_timer, start_pause_timer) {
            Type = ObjectType.Mill;
            TotalOrientation = 0.0f;
            RotationAxisInd = rotation_ax;
            OrientationAxisInd = orientation_ax;
            UseCenter = use_center;
            SkipBlades = skip_blades;

            Speed = speed;
            // Size is given in percent of Settings.WorldScale: size 50 gives each axis half a
            // WorldScale.
            Size = new Vector3(size) * Settings.WorldScale / 100;
            YOffset = (Scale - Size.Y) / 2.0f - Settings.GeometgryYOffset;

            BladesNb = blades_nb;
            ElementsPerBlade = elems_per_blade;
            BladeLength = blade_length;
            Orientation = orientation;
            // Goes through the property so MoveDirection's sign is set as well.
            RotationDir = direction;
            Center.Y = 0;
            CenterRef = GridPosition.V3 * Scale;
            CenterRef.Y -= YOffset;

            // With no path, the mill stays on its own cell, and MoveAlongPath returns early for
            // single-cell paths.
            if (path == null)
                path = new List<Cell> { cell };
            Speed2 = path_speed;
            ChangeRotDirAtPathEnd = path_change_rot_dir;
            SetPath(path);

            UpdateDirection();
        }

        public ObstacleMill(System.Xml.XmlReader reader)
            : base(reader) {
            Type = ObjectType.Mill;
            TotalOrientation = 0.0f;
            // Places the hub on the start cell and picks a travel direction. Starting on the last
            // cell reverses the direction, and a one-cell path gets direction 0, so CenterNext is
            // the current point.
            if (Path != null) {
                CurrentPathIndex = InitPathIndex;
                PathDirection = 1;
                Center = Path[CurrentPathIndex].V3 * Scale;
                if (CurrentPathIndex + PathDirection >= Path.Count)
                    PathDirection = -1;
                if (Path.Count == 1)
                    PathDirection = 0;
                CenterNext = PathScaled[CurrentPathIndex + PathDirection];
                UpdateDirection();
            }
        }

        /// <summary>
        /// PathScaled must be rebuilt whenever Path changes, because MoveAlongPath reads targets
        /// only from it. CenterNext is refreshed only when there is a second point to head for.
        /// </summary>
        public void SetPath(List<Cell> path) {
            Path = path;
            PathScaled = new Vector3[Path.Count];
            for (int i = 0; i < Path.Count; i++)
                PathScaled[i] = Path[i].V3 * Scale;
            if (Path.Count > 1)
                CenterNext = PathScaled[CurrentPathIndex + PathDirection];
            // ActiveZone becomes the same list object as Path here. InitializeGeometry later
            // replaces it with a list of per-sphere cells.
            ActiveZone = Path;
            UpdateDirection();
        }

        /// <summary>
        /// Sets PathMoveDirection to the unit vector from the current path cell to the next one;
        /// for example, a difference of length 3 is scaled to length 1. Returns false and leaves
        /// the old direction when the next index falls outside the path.
        /// </summary>
        protected bool UpdateDirection() {
            int next_index = CurrentPathIndex + PathDirection;
            if (next_index > -1 && next_index < Path.Count) {
                PathMoveDirection = Path[next_index].V3 - Path[CurrentPathIndex].V3;
                // A zero difference (two identical consecutive cells) is left as is rather than
                // normalized, which would divide by a zero length.
                if (PathMoveDirection.X != 0 || PathMoveDirection.Y != 0 || PathMoveDirection.Z != 0)
                    PathMoveDirection.Normalize();
                return true;
            }
            return false;
        }

        protected override void LoadObjectParams(System.Xml.XmlReader reader) {
            base.LoadObjectParams(reader);
            Speed = float.Parse(reader["Speed"]);
            int size = int.Parse(reader["Size"]);
            Size = new Vector3(size) * Settings.WorldScale / 100;
            BladesNb = int.Parse(reader["BladesNb"]);
            ElementsPerBlade = int.Parse(reader["ElementsPerBlade"]);
            BladeLength = int.Parse(reader["BladeLength"]);
            Orientation = int.Parse(reader["Orientation"]);
            RotationDir = int.Parse(reader["Direction"]);
            // A missing attribute makes int.Parse throw, and then all four values fall back to
            // defaults together, including any that were read successfully before the failure.
            try {
                UseCenter = int.Parse(reader["UseCenter"]);
                RotationAxisInd = int.Parse(reader["RotationAxisInd"]);
                OrientationAxisInd = int.Parse(reader["OrientationAxisInd"]);
                SkipBlades = int.Parse(reader["SkipBlades"]);
            } catch {
                UseCenter = 1;
                RotationAxisInd = 0;
                OrientationAxisInd = 0;
                SkipBlades = 1;
            }
            // If the path or either of the two path attributes is missing, the object falls back
            // to a stationary one-cell path on its own grid position.
            try {
                LoadPath(reader);
                Speed2 = float.Parse(reader["PathSpeed"]);
                ChangeRotDirAtPathEnd = int.Parse(reader["ChangeRotationDirectionAtPathEnd"]);
            } catch {
                List<Cell> L = new List<Cell> { GridPosition };
                SetPath(L);
                Speed2 = 0;
                ChangeRotDirAtPathEnd = 0;
            }
            YOffset = (Scale - Size.Y) / 2.0f;
            Center.Y = 0;
            CenterRef = GridPosition.V3 * Scale;
            CenterRef.Y -= YOffset;
        }

        /// <summary>
        /// Reads PathLength and then attributes Path1..PathN, each holding "x,y". For example
        /// PathLength="2" Path1="3,4" Path2="3,7" gives cells (3,4) and (3,7). A missing or
        /// malformed entry throws to the caller.
        /// </summary>
        protected void LoadPath(System.Xml.XmlReader reader) {
            List<Cell> path = new List<Cell>();
            int i = 1;
            int path_length = int.Parse(reader["PathLength"]);
            for (i = 1; i <= path_length; i++) {
                string[] pnt = reader["Path" + i.ToString()].Split(',');
                int x = int.Parse(pnt[0]);
                int y = int.Parse(pnt[1]);
                path.Add(new Cell(x, y));
            }
            SetPath(path);
        }

        /// <summary>
        /// Puts the hub back on the first path cell with no pending end pause. It then rebuilds the
        /// blade directions, because MoveBlades has been rotating them in place.
        /// </summary>
        public override void Restart() {
            base.Restart();
            if (Path != null) {
                CurrentPathIndex = 0;
                PathDirection = 1;
                ElapsedEndPathTimer = 0;
                Center = PathScaled[CurrentPathIndex];
                if (CurrentPathIndex + PathDirection >= Path.Count)
                    PathDirection = -1;
                if (Path.Count == 1)
                    PathDirection = 0;
                CenterNext = PathScaled[CurrentPathIndex + PathDirection];
                UpdateDirection();
            }
            TotalOrientation = 0.0f;
            InitBladeOrientation();
        }
        protected override void AttackAction(ProjectileBase projectile) {
            base.AttackAction(projectile);
            return;
        }
        protected override void Initialize() {
            // An empty array lets Draw loop safely before InitializeGeometry creates the real
            // planes.
            PathPlanes = new Graphic3D.PlaneActive[0]; ;
            base.Initialize();
            Type = ObjectType.Mill;
            TotalOrientation = 0.0f;
            // Converts per-second speeds into per-millisecond ones, since frame times are in
            // milliseconds.
            SpeedMultiplayer = 0.001f;
            Center.Y = 0;
            CenterRef = GridPosition.V3 * Scale;
            CenterRef.Y -= YOffset;
            Color = new Color(255, 255, 255, 225);
            PathDirection = 1;
            if (Path != null) {
                Center = Path[CurrentPathIndex].V3 * Scale;
                if (CurrentPathIndex + PathDirection >= Path.Count)
                    PathDirection = -1;
                if (Path.Count == 1)
                    PathDirection = 0;
                CenterNext = PathScaled[CurrentPathIndex + PathDirection];
                UpdateDirection();
            }
        }

        /// <summary>
        /// Relies on ActiveZone holding exactly one cell per sphere, in the same order, as built by
        /// InitializeGeometry. Adding 0.5 before truncating rounds non-negative coordinates to the
        /// nearest cell: 2.6 cells becomes 3.
        /// </summary>
        private void UpdateActiveZone() {
            for (int i = 0; i < BladeComponents.Count; i++) {
                int cell_x = (int)(BladeComponents[i].Position.X / Scale + 0.5f);
                int cell_z = (int)(BladeComponents[i].Position.Z / Scale + 0.5f);
                ActiveZone[i].X = cell_x;
                ActiveZone[i].Y = cell_z;
            }
        }

        /// <summary>
        /// Creates one textured sphere per arm element and records each sphere's cell and its
        /// offset from the hub. It then adds a ground marker plane per path cell. BladeComponents
        /// and Geometry3D are the same list.
        /// </summary>
        public override void InitializeGeometry() {
            Geometry3D = new List<Graphic3D.BaseObject3D>();
            BladeComponents = Geometry3D;
            ActiveZone = new List<Cell>();
            // Spacing between spheres on an arm, in cells: BladeLength 5 with 3 elements gives
            // (4/2)/2 = 1.0.
            BladeCompDist = (BladeLength - 1.0f) / (ElementsPerBlade - 1) / 2.0f;
            // 360 / BladesNb is integer division, so 4 blades give 90 degrees and 7 give 51, then
            // converted to radians.
            AngleBetweenBlades = 360 / BladesNb * (float)Math.PI / 180;
            float arg = -(float)Orientation * (float)Math.PI / 180;

            BladeDirection = new Vector3[BladesNb];
            for (int i = 0; i < BladesNb; i++) {
                // Every SkipBlades-th arm, counting from 0, is left empty but still uses up its
                // angle slot. With SkipBlades above 1, arm 0 is one of them, so the shared hub
                // sphere it would create is never added.
                if (SkipBlades > 1 && i % SkipBlades == 0) {
                    arg -= AngleBetweenBlades;
                    continue;
                }
                CenterTmp = CenterRef;
                // RotationAxisInd picks the plane the arms spread in: 0 uses the horizontal X/Z
                // plane, 1 the Y/Z plane, and 2 or any other value the X/Y plane.
                if (RotationAxisInd == 0) {
                    BladeDirection[i] = new Vector3(0, 0, -1);
                    RotateY(ref BladeDirection[i], arg);

                } else if (RotationAxisInd == 1) {

                    BladeDirection[i] = new Vector3(0, 0, -1);
                    RotateX(ref BladeDirection[i], arg);
                } else if (RotationAxisInd == 2) {
                    BladeDirection[i] = new Vector3(-1, 0, 0);
                    RotateZ(ref BladeDirection[i], arg);
                } else {
                    BladeDirection[i] = new Vector3(-1, 0, 0);
                    RotateZ(ref BladeDirection[i], arg);
                }

                for (int j = 0; j < ElementsPerBlade; j++) {
                    // The hub sphere is created only by arm 0, and only when UseCenter is not 0.
                    // Every other arm skips its first element but still steps outward, so arms
                    // share the hub rather than stacking spheres on it.
                    if ((i > 0 && j == 0) || (UseCenter == 0 && i == 0 && j == 0)) {
                        CenterTmp.X += BladeDirection[i].X * BladeCompDist * Scale;
                        CenterTmp.Y += BladeDirection[i].Y * BladeCompDist * Scale;
                        CenterTmp.Z += BladeDirection[i].Z * BladeCompDist * Scale;
                        continue;
                    }
                    BladeComponents.Add(new Graphic3D.Icosphere(CenterTmp, Color, Size / 2, Managers.GraphicManager.MillTexture, Color.White));
                    BladeComponents.Last().AmbientColor = new Color(128, 128, 128);
                    BladeComponents.Last().DirectionalLight = true;
                    BladeComponents.Last().Bloom = true;
                    BladeComponents.Last().TextureBloom = Managers.GraphicManager.MillBloomTexture;
                    ActiveZone.Add(new Cell((int)(CenterTmp.X / Scale + 0.5f), (int)(CenterTmp.Z / Scale + 0.5f)));
                    Geometry3DPosOffset.Add(CenterTmp - CenterRef);
                    Geometry3DSize.Add(Size / 2);
                    CenterTmp.X += BladeDirection[i].X * BladeCompDist * Scale;
                    CenterTmp.Y += BladeDirection[i].Y * BladeCompDist * Scale;
                    CenterTmp.Z += BladeDirection[i].Z * BladeCompDist * Scale;
                }
                arg -= AngleBetweenBlades;
            }
            // Path planes are not added to Geometry3D, but their offsets and sizes go after the
            // sphere entries. Loops over Geometry3D.Count therefore never reach them.
            PathPlanes = new Graphic3D.PlaneActive[Path.Count()];
            Vector3 scale = new Vector3(0.5f, 1.0f, 0.5f) * Settings.WorldScale;
            for (int i = 0; i < Path.Count(); i++) {
                Vector3 pos = Path[i].V3 * new Vector3(Settings.WorldScale, 0, Settings.WorldScale) + new Vector3(0, 1.0f, 0);
                PathPlanes[i] = new Graphic3D.PlaneActive(pos, Color, scale, Managers.GraphicManager.ActiveTower);
                Geometry3DPosOffset.Add(pos - Center);
                Geometry3DSize.Add(Size);
            }
        }
        /// <summary>
        /// Rebuilds only the path marker planes from the current Path, without touching the offset
        /// and size lists.
        /// </summary>
        public void InitializePathGraphics() {
            PathPlanes = new Graphic3D.PlaneActive[Path.Count()];
            for (int i = 0; i < Path.Count(); i++) {
                PathPlanes[i] = new Graphic3D.PlaneActive(Path[i].V3 * new Vector3(Settings.WorldScale, 0, Settings.WorldScale) + new Vector3(0, 1.0f, 0), Color, new Vector3(0.5f, 1.0f, 0.5f) * Settings.WorldScale, Managers.GraphicManager.ActiveTower);
            }
        }

        /// <summary>
        /// Repeats the arm layout from InitializeGeometry without creating spheres. The skip rule
        /// and axis choice must stay identical, or MoveBlades will index the wrong spheres.
        /// </summary>
        private void InitBladeOrientation() {
            BladeCompDist = (BladeLength - 1.0f) / (ElementsPerBlade - 1) / 2.0f;
            AngleBetweenBlades = 360 / BladesNb * (float)Math.PI / 180;
            float arg = -(float)Orientation * (float)Math.PI / 180;           
            BladeDirection = new Vector3[BladesNb];
            for (int i = 0; i < BladesNb; i++) {
                if (SkipBlades > 1 && i % SkipBlades == 0) {
                    arg -= AngleBetweenBlades;
                    continue;
                }
                CenterTmp = CenterRef;
                if (RotationAxisInd == 0) {
                    BladeDirection[i] = new Vector3(0, 0, -1);
                    RotateY(ref BladeDirection[i], arg);

                } else if (RotationAxisInd == 1) {

                    BladeDirection[i] = new Vector3(0, 0, -1);
                    RotateX(ref BladeDirection[i], arg);
                } else if (RotationAxisInd == 2) {
                    BladeDirection[i] = new Vector3(-1, 0, 0);
                    RotateZ(ref BladeDirection[i], arg);
                } else {
                    BladeDirection[i] = new Vector3(-1, 0, 0);
                    RotateZ(ref BladeDirection[i], arg);
                }
                arg -= AngleBetweenBlades;
            }
        }
        /// <summary>
        /// Exit animation. The first sphere (the hub when UseCenter is 1) eases down toward the
        /// random depth Zinit. Every sphere is pushed outward along its stored offset by up to
        /// twice that offset as t goes from 0 to 1. It always returns false.
        /// </summary>
        public override bool UpdateFinalAnimation(float t) {
            if (Zinit == 0) {
                var rnd = new Random();
                // Picked once per object: a random depth between -(ZinitMax + 25) and -(ZinitMin +
                // 25).
                Zinit = -(float)rnd.NextDouble() * (ZinitMax - ZinitMin) - ZinitMin - 25.0f;
            }
            for (int i = 0; i < Geometry3D.Count; i++) {
                float y = GameEngine.DesktopGL.Utils.Easing.InSine(t, Center.Y / Scale, Zinit - (Center.Y / Scale - YOffset), 1);
                float val = GameEngine.DesktopGL.Utils.Easing.InSine(t, 0.0f, 1, 1);
                if (i == 0 && UseCenter == 1)
                    Geometry3D[i].Position = new Vector3(Geometry3D[i].Position.X, y * Scale, Geometry3D[i].Position.Z) + Geometry3DPosOffset[i] * val * 2;
                else
                    Geometry3D[i].Position = new Vector3(Geometry3D[i].Position.X, Geometry3D[i].Position.Y, Geometry3D[i].Position.Z) + Geometry3DPosOffset[i] * val * 2;
            }
            return false;
        }

        /// <summary>
        /// Rotates vec in the X/Z plane by angle radians and leaves Y unchanged. For example,
        /// (0,0,-1) rotated by π/2 becomes (-1,0,0). RotateX and RotateZ do the same in the Y/Z and
        /// X/Y planes.
        /// </summary>
        private void RotateY(ref Vector3 vec, float angle) {
            float cos_2 = (float)Math.Cos(angle);
            float sin_2 = (float)Math.Sin(angle);
            float resX = vec.X * cos_2 + vec.Z * sin_2;
            float resZ = -vec.X * sin_2 + vec.Z * cos_2;
            vec.X = resX;
            vec.Z = resZ;
        }
        private void RotateX(ref Vector3 vec, float angle) {
            float cos_2 = (float)Math.Cos(angle);
            float sin_2 = (float)Math.Sin(angle);
            float resY = vec.Y * cos_2 + vec.Z * sin_2;
            float resZ = -vec.Y * sin_2 + vec.Z * cos_2;
            vec.Y = resY;
            vec.Z = resZ;
        }
        private void RotateZ(ref Vector3 vec, float angle) {
            float cos_2 = (float)Math.Cos(angle);
            float sin_2 = (float)Math.Sin(angle);
            float resX = vec.X * cos_2 + vec.Y * sin_2;
            float resY = -vec.X * sin_2 + vec.Y * cos_2;
            vec.X = resX;
            vec.Y = resY;
        }

        /// <summary>
        /// Treats each sphere as a ball of radius Size2.X against obj's axis-aligned box, Center ±
        /// Size2. Each coordinate of the sphere centre is clamped into the box, giving the nearest
        /// box point. A hit is when that point is closer than the radius. It returns on the first
        /// sphere that hits.
        /// </summary>
        public override bool IsIntersect2(BaseObject obj) {
            for (int i = 0; i < BladeComponents.Count; i++) {
                float distX_2;
                if (BladeComponents[i].Position.X < obj.Center.X - obj.Size2.X)
                    distX_2 = obj.Center.X - obj.Size2.X;
                else if (BladeComponents[i].Position.X > obj.Center.X + obj.Size2.X)
                    distX_2 = obj.Center.X + obj.Size2.X;
                else
                    distX_2 = BladeComponents[i].Position.X;

                float distY_2;
                if (BladeComponents[i].Position.Y < obj.Center.Y - obj.Size2.Y)
                    distY_2 = obj.Center.Y - obj.Size2.Y;
                else if (BladeComponents[i].Position.Y > obj.Center.Y + obj.Size2.Y)
                    distY_2 = obj.Center.Y + obj.Size2.Y;
                else
                    distY_2 = BladeComponents[i].Position.Y;

                float distZ_2;
                if (BladeComponents[i].Position.Z < obj.Center.Z - obj.Size2.Z)
                    distZ_2 = obj.Center.Z - obj.Size2.Z;
                else if (BladeComponents[i].Position.Z > obj.Center.Z + obj.Size2.Z)
                    distZ_2 = obj.Center.Z + obj.Size2.Z;
                else
                    distZ_2 = BladeComponents[i].Position.Z;

                float x_2 = BladeComponents[i].Position.X - distX_2;
                float y_2 = BladeComponents[i].Position.Y - distY_2;
                float z_2 = BladeComponents[i].Position.Z - distZ_2;

                if (x_2 * x_2 + y_2 * y_2 + z_2 * z_2 < Size2.X * Size2.X)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Entry animation: every piece rises together from the random depth Zinit to its resting
        /// height, held at its fixed offset from Center. It always returns false.
        /// </summary>
        public override bool UpdateInitAnimation(float t) {
            if (Zinit == 0) {
                var rnd = new Random();
                Zinit = -(float)rnd.NextDouble() * (ZinitMax - ZinitMin) - ZinitMin - 25.0f;
            }
            for (int i = 0; i < Geometry3D.Count; i++) {
                float y = GameEngine.DesktopGL.Utils.Easing.OutSine(t, Zinit, Center.Y / Scale - Zinit - YOffset / Scale, 1);
                Geometry3D[i].Position = new Vector3(Center.X, y * Scale, Center.Z) + Geometry3DPosOffset[i];
            }
            return false;
        }

        /// <summary>
        /// Turns this frame's spin into an angle: Speed 90 over a 16 ms frame gives 90 × 16 × 0.001
        /// = 1.44 degrees, converted to radians. TotalOrientation accumulates these angles for
        /// texture spin.
        /// </summary>
        private void MoveBlades(MyGameTime game_time) {
            float dt = game_time.ElapsedTimeMilliseconds;
            float angle = MoveDirection.X * Speed * dt * SpeedMultiplayer * (float)Math.PI / 180;
            TotalOrientation += angle;
            // k walks BladeComponents in the order InitializeGeometry added the spheres, which is
            // why the skip conditions below must match that method exactly.
            int k = 0;
            for (int i = 0; i < BladesNb; i++) {
                if (SkipBlades > 1 && i % SkipBlades == 0) {
                    continue;
                }
                CenterTmp = CenterRef;
                // Spin axis is OrientationAxisInd, which is chosen separately from
                // RotationAxisInd, the axis used for the initial layout.
                if (OrientationAxisInd == 0)
                    RotateY(ref BladeDirection[i], angle);
                else if (OrientationAxisInd == 1)
                    RotateX(ref BladeDirection[i], angle);
                else
                    RotateZ(ref BladeDirection[i], angle);
                for (int j = 0; j < ElementsPerBlade; j++) {
                    if ((i > 0 && j == 0) || (UseCenter == 0 && i == 0 && j == 0)) {
                        CenterTmp.X += BladeDirection[i].X * BladeCompDist * Scale;
                        CenterTmp.Y += BladeDirection[i].Y * BladeCompDist * Scale;
                        CenterTmp.Z += BladeDirection[i].Z * BladeCompDist * Scale;
                        continue;
                    }
                    BladeComponents[k++].Position = CenterTmp;
                    (BladeComponents[k-1] as Graphic3D.Icosphere).Rotate(TotalOrientation);
                    CenterTmp.X += BladeDirection[i].X * BladeCompDist * Scale;
                    CenterTmp.Y += BladeDirection[i].Y * BladeCompDist * Scale;
                    CenterTmp.Z += BladeDirection[i].Z * BladeCompDist * Scale;
                }
            }
            (BladeComponents[0] as Graphic3D.Icosphere).Rotate(TotalOrientation);
        }

        /// <summary>
        /// Update object params 
        /// </summary>
        public override void Update(MyGameTime game_time) {
            // Calls only the base update; whether UpdateActiveState runs is decided by the base
            // class.
            base.Update(game_time);
        }
        /// <summary>
        /// Order matters: the hub moves first and updates CenterRef, the arms are rebuilt around
        /// the new hub, and occupied cells are recomputed from the new sphere positions.
        /// </summary>
        protected override void UpdateActiveState(MyGameTime game_time) {
            MoveAlongPath(game_time);
            MoveBlades(game_time);
            UpdateActiveZone();
        }
        ///<summary>Move object along the path</summary>
        private void MoveAlongPath(MyGameTime game_time) {
            // A single-cell path has no target to move to.
            if (Path.Count <= 1)
                return;
            float dt = game_time.ElapsedTimeMilliseconds;
            Vector3 move_amount = PathAmountToMove(dt);
            float move_amount_len = move_amount.Length();
            float dist_to_next_pnt = Vector3.Distance(Center, CenterNext);
            // While an end-of-path pause is counting down, the hub does not move.
            if (ElapsedEndPathTimer > 0)
                ElapsedEndPathTimer -= game_time.ElapsedTimeMilliseconds;
            else {
                ElapsedEndPathTimer = 0;
                // If this frame's step would pass the target point, the hub switches to the next
                // segment and carries the leftover distance into it. For example, a step of 0.3
                // with 0.1 left puts the hub 0.2 past the reached point along the new direction.
                if (move_amount_len > dist_to_next_pnt) {
                    int next_target_index = CurrentPathIndex + PathDirection;
                    // Index 0 and the last index count as path ends, so only interior points are
                    // passed through without a turn.
                    if (next_target_index > 0 && next_target_index < Path.Count - 1) {
                        CurrentPathIndex = next_target_index;
                        GridPosition = Path[CurrentPathIndex];
                    } else {
                        ChangeTeam();
                        // When the first and last cells compare equal, the path is treated as a
                        // loop and restarts from index 0 going forward. Otherwise the hub reverses
                        // at the end.
                        if (Path[0] == Path.Last()) {
                            CurrentPathIndex = 0;
                            PathDirection = 1;
                        }
                        else {
                            // Setting the distance equal to the step makes the carried-over
                            // remainder zero, so the hub stops exactly on the end point during the
                            // ActivityTimer pause.
                            if (ActivityTimer > 0) {
                                ElapsedEndPathTimer = ActivityTimer;
                                dist_to_next_pnt = move_amount_len;
                            }
                            PathDirection *= -1;
                            CurrentPathIndex = next_target_index;
                            
                        }
                    }
                    UpdateDirection();
                    // PathAmountToMove is called again after UpdateDirection, so the leftover
                    // distance is applied along the new segment's direction.
                    Center = CenterNext + PathAmountToMove(dt) * (move_amount_len - dist_to_next_pnt) / move_amount_len;
                    CenterNext = PathScaled[CurrentPathIndex + PathDirection];
                } else {
                    Center.X += move_amount.X;
                    Center.Z += move_amount.Z;
                }
            }
            // Only X and Z follow the hub; CenterRef.Y keeps the height offset set at load time.
            CenterRef.X = Center.X;
            CenterRef.Z = Center.Z;
        }

        /// <summary>
        /// Speed2 100 moves the hub one Settings.WorldScale per second: 100 × 0.001 × 1000 ms ×
        /// WorldScale / 100.
        /// </summary>
        protected virtual Vector3 PathAmountToMove(float dt) {
            return PathMoveDirection * Speed2 * SpeedMultiplayer * dt * Settings.WorldScale / 100;
        }
        ///<summary> Process object state, depends on type of object</summary>
        protected override void ChangeState() {
            return;
        }
        public override void Draw(Microsoft.Xna.Framework.Graphics.Effect effect) {
            base.Draw(effect);
            // Path markers are drawn only when editor info is enabled.
            if (!Settings.DrawEditorInfo)
                return;
            for (int i = 0; i < PathPlanes.Count(); i++) {
                PathPlanes[i].Draw(effect);
            }
        }

        /// <summary>
        /// Returns a new list with every cell shifted by pos_offset, leaving the input list
        /// untouched.
        /// </summary>
        private List<Cell> UpdatePath(List<Cell> path, Cell pos_offset) {
            List<Cell> res = new List<Cell>();
            foreach (var pnt in path) {
                Cell cell =  new Cell(pnt) + pos_offset;
                res.Add(cell);
            }
            return res;
        }

        public override bool IsGround() {
            return false;
        }
        public override AreaStatus CellStatus() {
            // Reports the cell as Free regardless of where the blades are.
            return AreaStatus.Free;
        }
        public override string GetObjectName() {
            return "Mill Obstacle";
        }

        public override BaseObject Clone() {
            // Converts Size back to the percent value the constructor expects: Size.X equal to 0.5
            // × WorldScale gives 50.
            int size = (int)(Size.X / Settings.WorldScale * 100);
            // The copy receives this same Path list instance, because SetPath stores the list it
            // is given.
            return new ObstacleMill(GridPosition, TeamAll, ActivityTimer, StartDelayTimer,
                (int)Speed, size, BladesNb, ElementsPerBlade, BladeLength, Orientation, RotationDir,
                RotationAxisInd, OrientationAxisInd, UseCenter, SkipBlades, Path, (int)Speed2, ChangeRotDirAtPathEnd);
        }

        public override BaseObject Clone(Cell pos_offset) {
            // The path list is copied only when there is a nonzero offset; otherwise the clone
            // shares this mill's Path list.
            List<Cell> path = Path;
            if (pos_offset.X != 0 || pos_offset.Y != 0)
                path = UpdatePath(Path, pos_offset);
            int size = (int)(Size.X / Settings.WorldScale * 100);
            return new ObstacleMill(GridPosition + pos_offset, TeamAll, ActivityTimer, StartDelayTimer,
                (int)Speed, size, BladesNb, ElementsPerBlade, BladeLength, Orientation, RotationDir,
                RotationAxisInd, OrientationAxisInd, UseCenter, SkipBlades, path, (int)Speed2, ChangeRotDirAtPathEnd);
        }

        /// <summary>
        /// Writes the path in the format LoadPath reads back: PathLength, then Path1..PathN as
        /// "x,y".
        /// </summary>
        protected void SavePath(System.Xml.XmlWriter writer) {
            writer.WriteAttributeString("PathLength", Path.Count.ToString());
            for (int i = 0; i < Path.Count; i++) {
                writer.WriteAttributeString("Path" + (i + 1).ToString(), Path[i].X.ToString() + "," + Path[i].Y.ToString());
            }
        }

        /// <summary>
        /// Attribute names here must match the keys read in LoadObjectParams, or loading falls back
        /// to its defaults.
        /// </summary>
        public override void SaveObjectParams(System.Xml.XmlWriter writer) {
            base.SaveObjectParams(writer);
            int size = (int)(Size.X / Settings.WorldScale * 100);
            writer.WriteAttributeString("Speed", Speed.ToString());
            writer.WriteAttributeString("Size", size.ToString());
            writer.WriteAttributeString("BladesNb", BladesNb.ToString());
            writer.WriteAttributeString("ElementsPerBlade", ElementsPerBlade.ToString());
            writer.WriteAttributeString("BladeLength", BladeLength.ToString());
            writer.WriteAttributeString("Orientation", Orientation.ToString());
            writer.WriteAttributeString("Direction", RotationDir.ToString());
            writer.WriteAttributeString("UseCenter", UseCenter.ToString());
            writer.WriteAttributeString("RotationAxisInd", RotationAxisInd.ToString());
            writer.WriteAttributeString("OrientationAxisInd", OrientationAxisInd.ToString());
            writer.WriteAttributeString("SkipBlades", SkipBlades.ToString());
            writer.WriteAttributeString("PathSpeed", Speed2.ToString());
            writer.WriteAttributeString("ChangeRotationDirectionAtPathEnd", ChangeRotDirAtPathEnd.ToString());
            SavePath(writer);
        }
    }
}
