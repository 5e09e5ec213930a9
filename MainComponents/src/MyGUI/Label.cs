/*
 * Draws only the control's text, at its bounds shifted by the offset it is drawn at, with the
 * given alpha.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MyGUI
{
    /// <summary>
    /// Text centred in a rectangle, with no background.
    /// </summary>
    public class Label : Control
    {
        public Label(string name, string text, Vector2 position, int width, int height)
            : base(name, text, new Rectangle((int)position.X, (int)position.Y, width, height))
        {
        }

        internal override void Draw(SpriteBatch sprite_batch, Vector2 offset, float alpha)
        {
            Rectangle area = Bounds;
            // Rectangle is a struct, so only this copy moves and Bounds keeps its own position.
            area.Offset(offset);
            DrawText(sprite_batch, area, alpha);
        }
    }
}
