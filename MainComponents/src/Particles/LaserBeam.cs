/*
 * Wraps a single CustomAxisBillboard that uses the GraphicManager.LaserH texture, and passes color
 * changes, beam endpoints and drawing straight through to it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MainComponents;
using MainComponents.Graphic3D;
using Managers;

namespace Particles
{
    public class LaserBeam
    {
        CustomAxisBillboard Beam;

        public LaserBeam(Camera camera, Color color)
        {
            Beam = new CustomAxisBillboard(camera, new Vector3(4), color, Vector3.One, GraphicManager.LaserH);
        }

        protected string TextureName()
        {
            return "";
        }

        protected void InitializeConstants() { }

        public void SetColor(Color color)
        {
            Beam.Color = color;
        }
        /// <summary>
        /// Both endpoints go to the billboard, which spans the beam between p1 and p2.
        /// </summary>
        public void SetPosition(Vector3 p1, Vector3 p2)
        {
            Beam.SetPosition(p1, p2);
        }

        /// <summary>
        /// Draws the billboard with whatever effect the caller has already set up.
        /// </summary>
        public void DrawBlur(Effect effect)
        {
            Beam.Draw(effect);
        }
    }
}
