using System;
using Microsoft.Xna.Framework;
using MainComponents.GameObjects.GridCells;

namespace MainComponents.GameObjects
{
    public class AsteroidToxic : AsteroidBase
    {
        public AsteroidToxic(Cell target, int world_elapsed_time_total, int latency, int time) : base(target, world_elapsed_time_total, latency)
        {
            Type = ObjectType.ToxicAsteroid;
            // Energy holds the duration passed to ToxicDamage.
            Energy = time;
        }
        public override void DamageObject(BaseObject obj)
        {
            if (obj is IAsteroidDamageable)
            {
                (obj as IAsteroidDamageable).ToxicDamage(Energy);
            }

        }

        public override string GetObjectInfo()
        {
            return "";
        }

        public override string GetObjectName()
        {
            return "Toxic Asteroid";
        }
    }
}
