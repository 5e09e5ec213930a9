using Microsoft.Xna.Framework;
using Particles;

namespace MainComponents
{
    /// <summary>
    /// Makes the world's particle effects; whoever asks for one keeps, updates and draws it.
    /// </summary>
    public class ParticleManager
    {
        /// <summary>
        /// The world has no camera, so the beam gets none: its CustomAxisBillboard then skips
        /// turning itself to the segment from one point to the other.
        /// </summary>
        public LaserBeamEffect AddLaserBeam(Color color)
        {
            return new LaserBeamEffect(null, color);
        }
    }
}
