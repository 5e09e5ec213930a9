using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MyGUI
{
    /// <summary>
    /// A texture (or a plain box) with its text centred on it. An empty Bounds is sized by the
    /// FormAutoFill it is added to.
    /// </summary>
    public class Button : Control
    {
        protected Texture2D Texture;

        public Button(string name, string text)
            : this(name, text, Rectangle.Empty)
        {
        }

        public Button(string name, string text, Rectangle bounds, Texture2D texture = null)
            : base(name, text, bounds)
        {
            Texture = texture;
        }

        /// <summary>
        /// The focused or hovered control is drawn untinted, the others in InactiveColor.
        /// </summary>
        protected virtual Color Tint()
        {
            return Focus || MouseOver ? Color.White : InactiveColor;
        }

        internal override void Draw(SpriteBatch sprite_batch, Vector2 offset, float alpha)
        {
            Rectangle area = Bounds;
            area.Offset(offset);
            // The focused or hovered control also grows by an eighth.
            if (Focus || MouseOver) area.Inflate(area.Width / 16, area.Height / 16);

            if (Texture != null)
                sprite_batch.Draw(Texture, area, Tint() * alpha);
            else
                sprite_batch.Draw(Managers.GraphicManager.Pixel, area, Tint() * (alpha * 0.35f));

            DrawText(sprite_batch, area, alpha);
        }
    }
}
