/*
 * Pairs a projectile amount category with an energy value.
 */
using Microsoft.Xna.Framework;

namespace MainComponents
{
    public class ProjectileEnergy
    {
        public ProjectilesAmount EnergyType;
        public int Energy;

        public ProjectileEnergy()
        {
        }
    }
}
