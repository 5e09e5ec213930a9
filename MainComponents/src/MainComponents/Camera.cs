/*
 * Builds orthographic camera matrices for a grid world of Rows by Cols cells scaled by
 * Settings.WorldScale, plus a top-down camera for shadows. UpdateWorldSize sets the world centre
 * and a first shadow projection. Activate or SetCameraView then picks the top or angled view and
 * calls UpdateCameraView, which places position and target around WorldCenter, rebuilds View, then
 * Projection, and raises OnViewChange. The projection is sized so the grid fits the screen minus a
 * GUI margin. Cell is an integer grid coordinate with value equality and arithmetic operators.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Managers;

namespace MainComponents
{
	public class Camera
	{
		public Vector3 Direction { get; private set; }
		public Vector3 Up { get; private set; }
		public Matrix View { get; private set; }
		public Matrix Projection { get; private set; }
		public Matrix ShadowView { get; private set; }
		public Matrix ShadowProjection { get; private set; }

		/// <summary>
		/// A new frustum is built on every read, so it follows the current View and Projection.
		/// </summary>
		public BoundingFrustum GetFrustum { get => new BoundingFrustum(View * Projection); }

		/// <summary>
		/// Lies half a cell before the grid's geometric middle on X and Z; position and target are
		/// both offsets from it.
		/// </summary>
		public Vector3 WorldCenter;
		public Vector3 CameraPosition;
		public Vector3 CameraTarget;

		private float ScreenRatio;
		/// <summary>
		/// Offset of the camera from WorldCenter; UpdateCameraView replaces it for each view mode.
		/// </summary>
		private Vector3 CameraPositionOriginal = new Vector3(1, 1, 1);
		private Vector3 CameraTargetOriginal = new Vector3(0, 0, 0);
		/// <summary>
		/// ShiftX is added to Z and ShiftY to X when the camera is placed.
		/// </summary>
		public float ShiftX;
		public float ShiftY;

		public bool TopView = true;
		public Matrix RotMatrix;

        private int ZoomStep = 1;
        public float Rows;
        public float Cols; 
        private int ZoomRows;
        private int ZoomCols;

        /// <summary>
        /// Raised only at the end of UpdateCameraView, after both matrices are rebuilt.
        /// </summary>
        public event EventHandler<EventArgs> OnViewChange;


		/// <summary>
		/// View and Projection stay at their defaults until Activate, SetCameraView or
		/// UpdateCameraView runs.
		/// </summary>
		public Camera(int rows, int cols)
		{
			UpdateWorldSize(rows, cols);
		}

		public void UpdateWorldSize(float rows, float cols)
		{
            Rows = rows;
            Cols = cols;

            // Columns map to X and rows to Z; with rows 10, cols 20 and scale 1 this gives (10, 0,
            // 5), and Initialize turns it into (9.5, 0, 4.5).
            Vector3 world_center = new Vector3(cols, 0, rows) / 2 * Settings.WorldScale;
            
			Initialize(world_center);
            float dim = rows * 2.5f;
            // With 10 rows and 20 columns dim is 30, so the shadow box is 30 cells tall and 30
            // times the aspect ratio wide; SetProjection later replaces this box.
            dim = Math.Max(rows, cols) * 1.5f;
            ShadowProjection = Matrix.CreateOrthographic(dim * GraphicManager.AspectRatio * Settings.WorldScale, dim * Settings.WorldScale, -20 * Settings.WorldScale, 20 * Settings.WorldScale);
        }

		public void Activate()
		{
            // Reads the graphics device, so it must run only after the device exists.
            ScreenRatio = GraphicManager.Device.Viewport.AspectRatio;

            SetCameraView(TopView);
        }

        public void Activate(bool top_view)
        {
            ScreenRatio = GraphicManager.Device.Viewport.AspectRatio;
            SetCameraView(top_view);
        }

        public void Initialize(Vector3 world_center)
		{
			Up = new Vector3(0, 0, -1);

			// Moves the centre back half a cell on X and Z, so it sits on the middle of a cell
			// rather than on a grid corner.
			WorldCenter.X = world_center.X - 0.5f * Settings.WorldScale;
			WorldCenter.Y = world_center.Y - 0;
			WorldCenter.Z = world_center.Z - 0.5f * Settings.WorldScale;

            RotMatrix = Matrix.CreateFromAxisAngle(Up, 0);  // rotation around north
        }

		public void ChangeCameraView()
		{
			TopView = !TopView;
            UpdateCameraView();
        }
        public void UpdateCameraView()
		{
            // Camera hangs 15 scaled units straight above the centre; with Up along -Z, world -Z
            // points up on screen.
            if(TopView)
            {
                ShiftX = 0;
                ShiftY = 0;
                Up = new Vector3(0, 0, -1);
                CameraPositionOriginal = new Vector3(0, 1, 0) * (float)Settings.WorldScale * 15;
            }
            else
            {
                // Camera sits along (1, 1, 1), so it looks along (-1, -1, -1), and the half-cell
                // shift is added to both position and target.
                ShiftX = 0.5f;
                ShiftY = 0.5f;
                Up = new Vector3(-1, 0, -1);
                CameraPositionOriginal = new Vector3(1, 1, 1) * (float)Settings.WorldScale * 15;
            }

            CameraPosition = CameraPositionOriginal + WorldCenter + new Vector3(ShiftY, 0, ShiftX) * (float)Settings.WorldScale;
            CameraTarget = CameraTargetOriginal + WorldCenter + new Vector3(ShiftY, 0, ShiftX) * (float)Settings.WorldScale;

            // SetView must come first because SetProjection reads Direction in the angled view.
            SetView();
            SetProjection();

            if (OnViewChange != null)
                OnViewChange(this, new EventArgs());
        }
        
        public void SetCameraView(bool top_view)
		{
			TopView = top_view;
            UpdateCameraView();
            SetView();
            SetProjection();
        }

        public void RotateAroundWorldCenter(float rotation)
        {
            // The argument counts quarter turns: 1 gives 90 degrees about the Y axis.
            rotation *= (float)Math.PI/2;
            RotMatrix = Matrix.CreateFromAxisAngle(new Vector3(0, 1, 0), rotation);
            // Only the position is rotated; the target and Up stay unchanged.
            CameraPosition = Vector3.Transform(CameraPositionOriginal, RotMatrix);
            CameraPosition += WorldCenter +  new Vector3(ShiftY, 0, ShiftX);

            SetView();
        }

        public void RotateAroundWorldCenter2(float rotation)
		{
            rotation = (float)Math.PI / 2;
            RotMatrix = Matrix.CreateFromAxisAngle(new Vector3(0, 1, 0), rotation);

            CameraPosition = Vector3.Transform(CameraPositionOriginal, RotMatrix);
            CameraPosition += WorldCenter +  new Vector3(ShiftY, 0, ShiftX);
            SetView();
        }

        public void Zoom(float zoom)
        {
            SetProjection();
        }

        /// <summary>
        /// A negative zoom subtracts ZoomStep from both counters, and zero or a positive value adds
        /// it.
        /// </summary>
        public void ZoomByCell(float zoom)
        {
            int zoom_factor = ZoomStep;
            if(zoom < 0)
                zoom_factor *= -1;
            ZoomRows += zoom_factor;
            ZoomCols += zoom_factor;

            SetProjection();
        }

        /// <summary>
        /// Shifts add up over calls; position and target move together, so the view direction is
        /// kept.
        /// </summary>
        public void Shift(float x, float y)
        {
            ShiftX += x;
            ShiftY += y;

            CameraPosition = CameraPositionOriginal + WorldCenter + new Vector3(ShiftY, 0, ShiftX);
            CameraTarget = CameraTargetOriginal + WorldCenter + new Vector3(ShiftY, 0, ShiftX);
            SetView();
            SetProjection();
        }

        public void SetShadowCameraOffset(Vector3 offset)
        {
            ShadowCameraOffset = offset;
            SetView();
        }
        private Vector3 ShadowCameraOffset = new Vector3(0);
        /// <summary>
        /// Direction is kept normalized here so that SetProjection can use it.
        /// </summary>
        private void SetView()
		{
            Direction = Vector3.Normalize(CameraTarget - CameraPosition);
            View = Matrix.CreateLookAt(CameraPosition, CameraTarget, Up);

            var up = Vector3.Normalize(Up);

            Vector3 center = (CameraTarget + ShadowCameraOffset);
            // The shadow camera looks straight down at the target plus offset, with +Z as up;
            // being orthographic, only the direction of the one-unit offset matters.
            ShadowView = Matrix.CreateLookAt(new Vector3(0, 1, 0) + center, Vector3.Zero + center, new Vector3(0, 0, 1));
        }
        
        public Vector3 Project(Vector3 p3)
        {
            Matrix M = new Matrix(0, 0, p3.X, 0,
                                  0, 0, p3.Y, 0,
                                  0, 0, p3.Z, 0,
                                  0, 0, 0, 1);

            Matrix mp = View * Projection * M;
            // Only the third column of M holds the point, so column 3 of the product is the
            // clip-space point. X and Y are divided by M43 (the w row), and the third value is M33
            // over M43.
            return new Vector3(mp.M13 / mp.M43, mp.M23 / mp.M43, (mp.M33) / mp.M43);
        }

        private void SetProjection()
        {
            // https://community.monogame.net/t/framework-for-testing-2d-isometric-visibility/11772/7

            float screen_width = GraphicManager.Width;
            float screen_height = GraphicManager.Height;

            float screen_w = GraphicManager.Width;
            float screen_h = GraphicManager.Height;
            float min_size = 100;
            // The usable area loses 100 pixels of width and a button row of 102 plus twice
            // GUIButtonGap of height.
            float gui_button_size = 100 + Settings.GUIButtonGap * 2 + 2;
            screen_w = screen_w - min_size;
            screen_h = screen_h - gui_button_size;

            float row = Rows;
            float col = Cols;
            float row_divider = 1;
            float col_divider = 1;
            // Top view cell size: on a 1280x720 screen with gap 10, 20 columns and 10 rows give
            // 1180/20 = 59 and 598/10 = 59.8.
            float w = (screen_w / col) * row_divider;
            float h = (screen_h / row) * col_divider;

            if (TopView == false)
            {
                // For Up (-1, 0, -1) this is about 0.707, and the column factor is 1.732 times
                // 0.707, about 1.225, scaling the tilted grid's screen footprint.
                row_divider = Math.Abs(Vector3.Dot(Vector3.Normalize(Up), new Vector3(1, 0, 0)));
                col_divider = (1/Math.Abs(Vector3.Dot(Vector3.Normalize(Direction), new Vector3(0, 0, 1)))) * Math.Abs(Vector3.Dot(Vector3.Normalize(Up), new Vector3(0, 0, 1)));

                // With 20 columns and 10 rows v is 10 + 5 = 15, and the height divisor uses v + 2
                // = 17.
                float v = Math.Min(col, row) + Math.Abs(col - row)/2;
                w = (screen_w / v) * row_divider;
                h = (screen_h / (v + 2)) * col_divider;
            }

            
            // The smaller fit wins so that the whole grid stays visible; the full screen size
            // divided by it gives the visible extent in world cells.
            float cell_w = Math.Min(w, h);
            float final_w = screen_width / cell_w;
            float final_h = screen_height / cell_w;
            float screen_a = (float)GraphicManager.Device.Viewport.Width / (float)GraphicManager.Device.Viewport.Height;
            final_w = Math.Min(final_h, final_w) * 1;

            float screen_ratio_a2 = final_w * screen_a;


            // With cell size 59 on 720 pixels the box is about 12.2 cells tall and 12.2 times the
            // viewport aspect wide, with a depth of plus or minus 100 scaled units.
            Projection = Matrix.CreateOrthographic(screen_ratio_a2 * Settings.WorldScale, final_w * Settings.WorldScale, -100 * Settings.WorldScale, 100 * Settings.WorldScale);

            //shadow projection
            var s = Math.Max(Rows, Cols);
            // The shadow box covers 1.5 times the larger grid side, so the whole grid casts
            // shadows whatever the main view shows.
            var mul = 1.5f;
            screen_ratio_a2 = s * screen_a;
            ShadowProjection = Matrix.CreateOrthographic(screen_ratio_a2 * Settings.WorldScale * mul, s * Settings.WorldScale * mul, -20 * Settings.WorldScale, 20 * Settings.WorldScale);
        }
	}


    /// <summary>
    /// Integer grid coordinate compared by value; X is the column and Y the row.
    /// </summary>
    public class Cell
    {
        public int X;
        public int Y;

        public Cell()
        {
            X = 0;
            Y = 0;
        }

        public Cell(int x, int y)
        {
            X = x;
            Y = y;
        }

        public Cell(Cell cell)
        {
            X = cell.X;
            Y = cell.Y;
        }

        /// <summary>
        /// The cast truncates toward zero, so (-1.5, 2.7) becomes (-1, 2).
        /// </summary>
        public Cell(Vector2 vec)
        {
            X = (int)vec.X;
            Y = (int)vec.Y;
        }

        public Vector2 V2 { get => new Vector2(X, Y); }
        /// <summary>
        /// Y goes to the world Z axis, matching how the camera lays out the grid.
        /// </summary>
        public Vector3 V3 { get => new Vector3(X, 0, Y);}

        public override string ToString() => "(" + X.ToString() + "," + Y.ToString() + ")";

        public override bool Equals(object obj)
        {

            // If the passed object is null
            if (obj == null)
                return false;

            // Check if obj is an instance of Cell or not
            if (!(obj is Cell))
                return false;

            Cell o = (Cell)obj;

            // Compare the data members and return accordingly
            return X == o.X && Y == o.Y;
        }

        // Another version in which o has been passed with proper type
        public bool Equals(Cell cell)
        {

            // If the passed object is null
            if (cell == null)
                return false;

            return X == cell.X && Y == cell.Y;
        }

        /// <summary>
        /// Two nulls compare equal; a null against a cell is unequal, and otherwise X and Y are
        /// compared.
        /// </summary>
        public static bool operator ==(Cell cell1, Cell cell2)
        {
            // If both are null, or both are same instance, return true.
            if (ReferenceEquals(cell1, cell2))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (cell1 is null || cell2 is null)
            {
                return false;
            }

            // Return true if the fields match
            return cell1.X == cell2.X &&
                   cell1.Y == cell2.Y;
        }

        public static bool operator !=(Cell cell1, Cell cell2)
        {
            return !(cell1 == cell2);
        }

        /// <summary>
        /// A null operand gives a null result, and each operator returns a new Cell.
        /// </summary>
        public static Cell operator +(Cell cell1, Cell cell2)
        {
            if (cell1 is null || cell2 is null)
                return null;
            return new Cell(cell1.X + cell2.X, cell1.Y + cell2.Y);
        }

        public static Cell operator -(Cell cell1, Cell cell2)
        {
            if (cell1 is null || cell2 is null)
                return null;
            return new Cell(cell1.X - cell2.X, cell1.Y - cell2.Y);
        }

        /// <summary>
        /// Integer division truncates toward zero, so (7, -7) / (2, 2) gives (3, -3); a zero
        /// component throws DivideByZeroException.
        /// </summary>
        public static Cell operator /(Cell cell1, Cell cell2)
        {
            if (cell1 is null || cell2 is null)
                return null;
            return new Cell(cell1.X / cell2.X, cell1.Y / cell2.Y);
        }

        public static Cell operator /(Cell cell1, int int_val)
        {
            if (cell1 is null)
                return null;
            return new Cell(cell1.X / int_val, cell1.Y / int_val);
        }

        public static Cell operator *(Cell cell1, int int_val)
        {
            if (cell1 is null)
                return null;
            return new Cell(cell1.X * int_val, cell1.Y * int_val);
        }

        /// <summary>
        /// Manhattan distance: (1, 2) and (4, 0) give 3 + 2 = 5; there is no null check.
        /// </summary>
        public static float Distance(Cell cell1, Cell cell2)
        {
            return System.Math.Abs(cell1.X - cell2.X) + System.Math.Abs(cell1.Y - cell2.Y);
        }
    }
}
