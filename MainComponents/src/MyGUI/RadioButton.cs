using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MyGUI
{
    /// <summary>
    /// A check box that, when clicked, becomes the only checked radio button of its form.
    /// </summary>
    public class RadioButton : CheckBox
    {
        /// <summary>
        /// Read by the constructor, so they must be set before the buttons are created.
        /// </summary>
        public static Texture2D TextureDefault;
        public static SpriteFont FontDefault;

        public RadioButton(string name, string text)
            : base(name, text, Rectangle.Empty, TextureDefault)
        {
            Font = FontDefault;
        }

        protected override void Click()
        {
            if (Parent != null)
            {
                foreach (Control c in Parent.Controls)
                {
                    if (c is RadioButton radio) radio.Checked = false;
                }
            }
            // CheckBox.Click flips it back on.
            Checked = false;
            base.Click();
        }
    }
}
