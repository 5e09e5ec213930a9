/*
 * Button that paints a texture, or a chosen source rectangle of it, stretched over its Border
 * before the base Button draws the border and centred caption over it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace GUI.Controls
{
    public class ImageButton : Button
    {
        protected Texture2D Texture;
        /// <summary>
        /// Rectangle portion of the texture to use as visual representative of the gui
        /// control.
        /// </summary>
        protected Rectangle TextureSource;

        public ImageButton() : base("")
        {
            // With no texture, Draw skips the image and the control draws like a plain Button.
            Texture = null;
            TextureSource = new Rectangle();
            DrawBorder = true;
        }

        public ImageButton(Texture2D texture, string title) : base(title)
        {
            Texture = texture;
            // Texture.Bounds selects the whole texture as the source.
            TextureSource = Texture.Bounds;
            DrawBorder = true;
        }

        public ImageButton(Texture2D texture, Rectangle texture_source,  string title) : base(title)
        {
            Texture = texture;
            TextureSource = texture_source;
            DrawBorder = true;
        }

        public override void Draw(GameStateManagement.GameScreen screen)
        {
            if (Texture != null)
            {
                // Draw image.
                screen.ScreenManager.SpriteBatch.Draw(
                    Texture,
                    Border,
                    TextureSource,
                    Color.White * Alpha);
            }
            // Called after the image so the border and caption land on top of it.
            base.Draw(screen);
        }

    }
}
