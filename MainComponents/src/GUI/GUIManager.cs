/*
 * Holds a flat list of GUI controls and passes each per-frame call to every one in the order they
 * were added: Update, HandleInput, alpha changes and Draw with a shared SpriteBatch and font.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GUI.Controls;

namespace GUI
{
    public class GUIManager
    {
        List<GUIControl> Controls;
        public GUIManager()
        {
            Controls = new List<GUIControl>();
        }

        public void Update(GameTime gameTime)
        {
            foreach (GUIControl control in Controls)
                control.Update(gameTime);
        }

        public void HandleInput(GameStateManagement.InputState input)
        {
            // Each control sees the same input; the bool each returns is ignored, so one handling
            // a click does not stop the rest.
            foreach (GUIControl control in Controls)
                control.HandleInput(input);
        }

        public void UpdateAlpha(float alpha)
        {
            foreach (GUIControl control in Controls)
                control.SetAlpha(alpha);
        }

        public void Add(GUIControl control)
        {
            Controls.Add(control);
        }

        public void Draw(SpriteBatch sprite_batch, SpriteFont font)
        {
            foreach (GUIControl control in Controls)
                control.Draw(sprite_batch, font);
        }
    }
}
