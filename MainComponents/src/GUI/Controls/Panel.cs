/*
 * Lays out child controls in a row, a column or a grid and treats them as one control. Add places
 * each child at the panel position plus a cell offset taken from its index, then resizes the panel
 * to the children's bounding box. Moving the panel shifts every child by the same delta. Taps,
 * input, updates, alpha and drawing are passed on to the children. After input, one active
 * radio-style child can switch the others off.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using GUI.Controls;
using GameStateManagement;

namespace GUI.Controls
{
    enum GUILocation { TopLeft, TopCenter, TopRight, BottomLeft, BottomCenter, BottomRight, LeftCetnter, RightCenter }
    enum GUIOrientation { Horizontal, Vertical }
    class Panel : GUIControl
    {
        #region Fields

        public Vector2 ObjectSize;
        public Vector2 Gap;
        GUIOrientation MyOrientation;
        List<GUIControl> Controls;
        Vector2 ScreenSize;
        bool ContainsRadioButton;
        GUIControl _active_control;
        bool IsSizeFixed;
        Vector2 GridSize;
        #endregion
        #region Properties

        public GUIControl ActiveControl { get => _active_control; protected set => _active_control = value; }
        /// <summary>
        /// Each child moves by the difference between the new and old panel position, so children
        /// keep their offsets. For example, moving from (0,0) to (240,0) takes a child at (110,0)
        /// to (350,0). The children move before _position is written, so the delta uses the old
        /// value.
        /// </summary>
        public override Vector2 Position 
        { 
            get => _position; 
            set 
            {
                Vector2 dif = value - _position;
                foreach (GUIControl controle in Controls)
                {
                    controle.Position += dif;
                }
                _position = value;
                PositionSetter();
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Builds a single unbounded row or column, and Size comes only from CalculateSize as
        /// children are added. Controls must exist before Position is set, because the Position
        /// setter walks the list.
        /// </summary>
        public Panel(
            GUIOrientation orientation,
            Vector2 obj_size,
            Vector2 gap,
            Vector2 screen_size,
            Vector2 position = new Vector2())
        {
            _active_control = null;
            Gap = gap;
            ScreenSize = screen_size;
            IsSizeFixed = false;
            ContainsRadioButton = false;
            Controls = new List<GUIControl>();
            Position = position;
            ObjectSize = obj_size;
            MyOrientation = orientation;
            if(orientation == GUIOrientation.Horizontal)
            {
                // Treats the column count as Int32.MaxValue, held as a float, so every child stays
                // in row 0. For Count = 5, 5 % 2147483648 = 5, and 5 / 2147483648 truncates to 0.
                GridSize = new Vector2(Int32.MaxValue, 1);
            }
            else
            {
                GridSize = new Vector2(1, Int32.MaxValue);
            }
        }
        public Panel(GUIOrientation orientation, 
            Vector2 grid_size, 
            Vector2 obj_size,
            Vector2 gap,
            Vector2 screen_size,
            Vector2 position = new Vector2())
        {
            _active_control = null;
            Gap = new Vector2(0, 0);
            IsSizeFixed = false;
            ContainsRadioButton = false;
            Controls = new List<GUIControl>();
            ScreenSize = screen_size;
            ObjectSize = obj_size;
            Position = position;
            MyOrientation = orientation;
            Gap = gap;
            GridSize = grid_size;
            // Gives the full grid extent. A grid of (3,2) with cells of (100,50) and a gap of
            // (10,5) gives (320,105). The first Add replaces this with the bounding box of the
            // children actually present.
            Size = grid_size * obj_size + (grid_size - new Vector2(1)) * Gap;

        }
        #endregion

        public override void SetAlpha(float alpha)
        {
            Alpha = alpha;
            foreach (var control in Controls)
            {
                control.SetAlpha(alpha);
            }
        }
        /// <summary>
        /// Snaps the panel to an edge or centre of ScreenSize using its current Size, then adds
        /// offset. For example, TopCenter with a screen width of 800 and a size of 320 sets X to
        /// 240. Both assignments go through the Position setter, so the children follow each move.
        /// </summary>
        public void SetLocation(GUILocation location, Vector2 offset = new Vector2())
        {
            switch (location)
            {
                case GUILocation.TopLeft:
                    Position = new Vector2();
                    break;
                case GUILocation.TopCenter:
                    Position = new Vector2((ScreenSize.X - Size.X) / 2, 0);
                    break;
                case GUILocation.TopRight:
                    Position = new Vector2(ScreenSize.X - Size.X, 0);
                    break;
                case GUILocation.BottomLeft:
                    Position = new Vector2(0, ScreenSize.Y - Size.Y);
                    break;
                case GUILocation.BottomCenter:
                    Position = new Vector2((ScreenSize.X - Size.X) / 2, ScreenSize.Y - Size.Y);
                    break;
                case GUILocation.BottomRight:
                    Position = new Vector2(ScreenSize.X - Size.X, ScreenSize.Y - Size.Y);
                    break;
                case GUILocation.LeftCetnter:
                    Position = new Vector2(0, (ScreenSize.Y - Size.Y) / 2);
                    break;
                case GUILocation.RightCenter:
                    Position = new Vector2(ScreenSize.X - Size.X, (ScreenSize.Y - Size.Y) / 2);
                    break;
                default:
                    Position = new Vector2();
                    break;
            }
            Position = Position + offset;
        }
        public override void Update(GameTime game_time)
        {
            foreach(var button in Controls)
            {
                button.Update(game_time);
            }
        }
        /// <summary>
        /// A nonzero ObjectSize resizes the child first. Its cell index is Controls.Count before
        /// the child is appended, so the first child sits exactly at the panel position.
        /// </summary>
        public void Add(GUIControl control)
        {
            if(ObjectSize != Vector2.Zero)
            {
                control.Size = ObjectSize;
            }
            Vector2 controle_position = Position;

            if (Controls.Count > 0)
            {
                int x, y;
                if (MyOrientation == GUIOrientation.Horizontal)
                {
                    // Horizontal fills GridSize.X cells per row and then wraps, and vertical does
                    // the same per column. With GridSize.Y = 2, the fourth child (Count 3) gets y
                    // = 1 and x = (int)1.5 = 1.
                    x = (int)(Controls.Count % GridSize.X);
                    y = (int)(Controls.Count / GridSize.X);
                }
                else
                {
                    y = (int)(Controls.Count % GridSize.Y);
                    x = (int)(Controls.Count / GridSize.Y);
                }
                // The third horizontal child, with cells of (100,50) and a gap of (10,0), lands
                // 2*100 + 2*10 = 220 to the right of the panel.
                controle_position.X += x * ObjectSize.X + x * Gap.X;
                controle_position.Y += y * ObjectSize.Y + y * Gap.Y;
            }
            control.Position = controle_position;
            Controls.Add(control);

            if (control is IRadioControl)
            {
                ContainsRadioButton = true;
            }
            if (!IsSizeFixed)
            {
                CalculateSize();
            }
        }

        /// <summary>
        /// Sets Size to the width and height of the children's bounding box, but does not move
        /// Position to its corner. It needs at least one child, which Add provides before calling
        /// it.
        /// </summary>
        private void CalculateSize()
        {
            float x_min = Controls[0].Position.X;
            float y_min = Controls[0].Position.Y;
            float x_max = Controls[0].Position.X + Controls[0].Size.X;
            float y_max = Controls[0].Position.Y + Controls[0].Size.Y;

            for (int i = 1; i < Controls.Count; ++i)
            {
                if (Controls[i].Position.X < x_min)
                    x_min = Controls[i].Position.X;
                if (Controls[i].Position.Y < y_min)
                    y_min = Controls[i].Position.Y;
                if (Controls[i].Position.X + Controls[i].Size.X > x_max)
                    x_max = Controls[i].Position.X + Controls[i].Size.X;
                if (Controls[i].Position.Y + Controls[i].Size.Y > y_max)
                    y_max = Controls[i].Position.Y + Controls[i].Size.Y;
            }

            Size = new Vector2(x_max - x_min, y_max - y_min);
        }
        /// <summary>
        /// The first child in Add order that accepts the tap ends the search. The panel's own
        /// bounds are not tested, and its Tapped event is not raised here.
        /// </summary>
        public override bool HandleTap(Vector2 tap)
        {
            foreach (var control in Controls)
            {
                if (control.HandleTap(tap))
                {
                    return true;
                }
            }
            return false;
        }

        public override bool HandleInput(InputState input)
        {
            GUIControl active = null;
            bool return_value = false;

            foreach (var control in Controls)
            {
                return_value = control.HandleInput(input);
                if (return_value)
                {
                    // Every child receives the input. Among those that handled it, the last
                    // radio-style child that is now active is chosen.
                    if(control is IRadioControl)
                        if((control as IRadioControl).IsActive)
                            active = control;
                }
            }
            
            // Makes the chosen child the only active radio child and records it as ActiveControl.
            // Nothing changes when no radio child became active.
            if (active != null && ContainsRadioButton)
            {
                foreach (var control in Controls)
                {
                    if (control is IRadioControl)
                    {
                        if (control != active)
                        {
                            (control as IRadioControl).IsActive = false;
                        }
                        else
                        {
                            (control as IRadioControl).IsActive = true;
                            _active_control = control;
                        }
                    }
                }
            }
            return return_value;
        }

        /// <summary>
        /// Draws only the children, with no border or background for the panel itself.
        /// </summary>
        public override void Draw(SpriteBatch sprite_batch, SpriteFont font)
        {
            foreach(var control in Controls)
            {
                control.Draw(sprite_batch, font);
            }
        }
    }
}
