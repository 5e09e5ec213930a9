using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MainComponents;

namespace Particles
{
    /// <summary>
    /// One group of particles in a ParticleEffectManager, drawn with the effect it is handed.
    /// </summary>
    public abstract class ParticleSystem
    {
        /// <summary>
        /// An effect stays active while one of its systems is.
        /// </summary>
        public bool Active { get; protected set; } = true;

        public virtual void Update(GameTime game_time)
        {
        }

        public abstract void DrawBlur(Effect effect);
    }

    /// <summary>
    /// A laser: one LaserBeam billboard stretched from one point to the other. It stays active
    /// until its owner drops it.
    /// </summary>
    public class ParticleSystemLaser : ParticleSystem
    {
        LaserBeam Beam;
        Color _color;

        public Color Color
        {
            get { return _color; }
            set
            {
                _color = value;
                Beam.SetColor(value);
            }
        }

        public ParticleSystemLaser(Camera camera, Color color)
        {
            Beam = new LaserBeam(camera, color);
            _color = color;
        }

        public void SetPosition(Vector3 p1, Vector3 p2)
        {
            Beam.SetPosition(p1, p2);
        }

        public override void DrawBlur(Effect effect)
        {
            Beam.DrawBlur(effect);
        }
    }
}
