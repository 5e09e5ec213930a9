using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace MyGUI
{
    /// <summary>
    /// One frame of input as the outermost form read it; a control that takes a click clears it.
    /// </summary>
    internal class FormInput
    {
        public Vector2 Mouse;
        public bool MouseClicked;
        public bool Enter;
        public Vector2? Tap;
        public TouchCollection Touches;
        public int Step;
    }

    /// <summary>
    /// A container of controls, which are placed relative to its Position. Forms nest: only the
    /// outermost one is given the input states, and it passes them on to every control inside.
    /// </summary>
    public class Form : Control
    {
        public List<Control> Controls = new List<Control>();
        public Vector2 Position;
        public byte Alpha = 255;
        public bool EnabledMouse;

        /// <summary>
        /// Left/Right (keys or d-pad) move Focus through this form's own controls.
        /// </summary>
        public bool UseGamepad;

        /// <summary>
        /// Whether the mouse or a touch was over one of the controls at the last Update.
        /// </summary>
        public bool MouseOverChild { get; private set; }

        MouseState MousePrev;
        KeyboardState KeyboardPrev;
        GamePadState GamePadPrev;

        public Form(bool enabled_mouse)
            : base("", "", Rectangle.Empty)
        {
            EnabledMouse = enabled_mouse;
        }

        public Control LastControl
        {
            get { return Controls.Count == 0 ? null : Controls[Controls.Count - 1]; }
        }

        public virtual void AddControl(Control control)
        {
            control.Parent = this;
            Controls.Add(control);
        }

        /// <summary>
        /// Lays the controls out again; a plain form leaves them where they were put.
        /// </summary>
        public virtual void UpdateUIGrpahics()
        {
        }

        /// <summary>
        /// A click is a left-button release over a control, a Tap gesture on it, or the release of
        /// Enter or game-pad A while it has Focus.
        /// </summary>
        public void Update(MouseState mouse, KeyboardState keyboard, GamePadState gamepad, TouchCollection touches, GestureSample gesture)
        {
            FormInput input = new FormInput();
            input.Mouse = new Vector2(mouse.X, mouse.Y);
            input.MouseClicked = mouse.LeftButton == ButtonState.Released && MousePrev.LeftButton == ButtonState.Pressed;
            input.Enter = (keyboard.IsKeyUp(Keys.Enter) && KeyboardPrev.IsKeyDown(Keys.Enter))
                || (gamepad.Buttons.A == ButtonState.Released && GamePadPrev.Buttons.A == ButtonState.Pressed);
            if (gesture.GestureType == GestureType.Tap) input.Tap = gesture.Position;
            input.Touches = touches;

            if ((keyboard.IsKeyDown(Keys.Right) && KeyboardPrev.IsKeyUp(Keys.Right))
                || (gamepad.DPad.Right == ButtonState.Pressed && GamePadPrev.DPad.Right == ButtonState.Released))
                input.Step = 1;
            else if ((keyboard.IsKeyDown(Keys.Left) && KeyboardPrev.IsKeyUp(Keys.Left))
                || (gamepad.DPad.Left == ButtonState.Pressed && GamePadPrev.DPad.Left == ButtonState.Released))
                input.Step = -1;

            MousePrev = mouse;
            KeyboardPrev = keyboard;
            GamePadPrev = gamepad;

            HandleInput(Vector2.Zero, true, input);
        }

        internal override bool HandleInput(Vector2 offset, bool mouse_on, FormInput input)
        {
            if (UseGamepad && input.Step != 0 && Controls.Count > 0)
            {
                int index = Controls.FindIndex(c => c.Focus);
                if (index >= 0) Controls[index].Focus = false;
                // With nothing focused, next starts at the first control and previous at the last.
                index = index < 0 ? (input.Step > 0 ? 0 : Controls.Count - 1) : (index + input.Step + Controls.Count) % Controls.Count;
                Controls[index].Focus = true;
            }

            bool over = false;
            // A click handler may add controls, so the count is read on every pass.
            for (int i = 0; i < Controls.Count; i++)
            {
                if (Controls[i].Visible && Controls[i].HandleInput(offset + Position, mouse_on && EnabledMouse, input))
                    over = true;
            }
            MouseOverChild = over;
            return over;
        }

        /// <summary>
        /// Draws inside the caller's SpriteBatch.Begin/End, faded by Alpha.
        /// </summary>
        public void Draw(SpriteBatch sprite_batch)
        {
            Draw(sprite_batch, Vector2.Zero, 1f);
        }

        internal override void Draw(SpriteBatch sprite_batch, Vector2 offset, float alpha)
        {
            alpha *= Alpha / 255f;
            foreach (Control c in Controls)
            {
                if (c.Visible) c.Draw(sprite_batch, offset + Position, alpha);
            }
        }
    }
}
