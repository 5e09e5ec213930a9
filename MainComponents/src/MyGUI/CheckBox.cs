using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MyGUI
{
    /// <summary>
    /// A button whose Checked flips before its onClick handlers run; unchecked it is drawn dimmed.
    /// </summary>
    public class CheckBox : Button
    {
        public bool Checked;

        public CheckBox(string name, string text, Rectangle bounds, Texture2D texture = null)
            : base(name, text, bounds, texture)
        {
        }

        protected override void Click()
        {
            Checked = !Checked;
            base.Click();
        }

        protected override Color Tint()
        {
            return Checked ? base.Tint() : base.Tint() * 0.4f;
        }
    }
}
