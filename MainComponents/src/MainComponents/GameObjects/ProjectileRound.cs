/*
 * Type with only an empty constructor, holding no state and doing nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MainComponents.GameObjects;

namespace MainComponents.GameObjects
{
    class ProjectileRound
    {
        public ProjectileRound()
        {
        }
    }
}
