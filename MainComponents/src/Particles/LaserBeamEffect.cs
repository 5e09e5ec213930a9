/*
 * Packages one ParticleSystemLaser as a ParticleEffectManager, so the base class's Update and Draw
 * loops drive it, while color and endpoints are forwarded to that laser system.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MainComponents;

namespace Particles
{
    public class LaserBeamEffect : ParticleEffectManager
    {
        ParticleSystemLaser Beam;
        Camera MyCamera;

        public LaserBeamEffect(Camera camera, Color color)
        {
            Active = true;
            // With DrawNow false the base Draw returns at once, so nothing renders until a caller
            // sets DrawNow to true.
            DrawNow = false;

            MyCamera = camera;
            Beam = new ParticleSystemLaser(camera, color);
            ParticleSystems.Add(Beam);
        }

        public void SetColor(Color color)
        {
            Beam.Color = color;
        }
        public void SetPosition(Vector3 p1, Vector3 p2)
        {
            Beam.SetPosition(p1, p2);
        }
    }
}
