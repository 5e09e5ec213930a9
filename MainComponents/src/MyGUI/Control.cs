using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace MyGUI
{
    public delegate void EHandler(Control sender);

    /// <summary>
    /// Base of every MyGUI widget. Bounds is relative to the Position of the form holding the
    /// control.
    /// </summary>
    public class Control
    {
        // Set by the start project, like MainComponents.Settings.Platform/Device.
        public static string Platform = Environment.OSVersion.Platform.ToString();
        public static string Device = "";

        public string Name;
        public string Text;
        public Color TextColor = Color.White;
        public Color InactiveColor = Color.Gray;
        public bool Focus;
        public bool MouseOver;
        public bool Visible = true;
        public Rectangle Bounds;

        /// <summary>
        /// Null draws with GraphicManager.FontMenu.
        /// </summary>
        protected SpriteFont Font;

        internal Form Parent;

        /// <summary>
        /// Kept apart from MouseOver, which the screens clear themselves, so enter and leave fire
        /// once per crossing.
        /// </summary>
        bool PointerInside;

        public event EHandler onClick;
        public event EHandler onMouseEnter;
        public event EHandler onMouseLeave;

        public Control(string name, string text, Rectangle bounds)
        {
            Name = name;
            Text = text;
            Bounds = bounds;
        }

        protected virtual void Click()
        {
            onClick?.Invoke(this);
        }

        /// <summary>
        /// Raises the enter/leave/click events for one frame of input; returns whether the mouse or
        /// a touch is over the control. Each click (mouse, tap, Enter) goes to one control only.
        /// </summary>
        internal virtual bool HandleInput(Vector2 offset, bool mouse_on, FormInput input)
        {
            Rectangle area = Bounds;
            area.Offset(offset);

            bool inside = mouse_on && area.Contains(input.Mouse);
            if (inside != PointerInside)
            {
                PointerInside = inside;
                // When the mouse is switched off the pointer is just forgotten, with no event.
                if (mouse_on)
                {
                    MouseOver = inside;
                    (inside ? onMouseEnter : onMouseLeave)?.Invoke(this);
                }
            }

            bool touched = false;
            foreach (TouchLocation touch in input.Touches)
            {
                if (touch.State != TouchLocationState.Released && area.Contains(touch.Position))
                    touched = true;
            }

            if (inside && input.MouseClicked)
            {
                input.MouseClicked = false;
                Click();
            }
            else if (input.Tap.HasValue && area.Contains(input.Tap.Value))
            {
                input.Tap = null;
                Click();
            }
            else if (Focus && input.Enter)
            {
                input.Enter = false;
                Click();
            }
            return inside || touched;
        }

        internal virtual void Draw(SpriteBatch sprite_batch, Vector2 offset, float alpha)
        {
        }

        /// <summary>
        /// Centres Text in the area, scaled down when it would not fit.
        /// </summary>
        protected void DrawText(SpriteBatch sprite_batch, Rectangle area, float alpha)
        {
            if (string.IsNullOrEmpty(Text)) return;

            SpriteFont font = Font ?? Managers.GraphicManager.FontMenu;
            Vector2 size = font.MeasureString(Text);
            float scale = Math.Min(1f, Math.Min(area.Width / size.X, area.Height / size.Y));
            sprite_batch.DrawString(font, Text, area.Center.ToVector2(), TextColor * alpha, 0, size / 2, scale, SpriteEffects.None, 0);
        }
    }
}
