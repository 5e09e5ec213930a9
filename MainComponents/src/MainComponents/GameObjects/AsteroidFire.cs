/*
 * Red asteroid whose Energy, given at construction, is the amount passed to FireDamage on whatever
 * it hits. InitializeGeometry adds the single cube that the base Update moves through
 * Geometry3D[0].
 */
using System;
using MainComponents.Graphic3D;
using Microsoft.Xna.Framework;
using System.Xml;

namespace MainComponents.GameObjects
{
    public class AsteroidFire : AsteroidBase
    {
        public AsteroidFire(Cell target, int world_elapsed_time_total, int latency, int energy) : base(target, world_elapsed_time_total, latency)
        {
            Type = ObjectType.FireAsteroid;
            Color = Color.Red;
            Energy = energy;
            
        }
        public override void InitializeGeometry()
        {
            Vector3 size = new Vector3(1) * Scale;
            Geometry3D.Add(new CubeActive(Center, Color, size));
        }
        public override void DamageObject(BaseObject obj)
        {
            // Targets that do not implement IAsteroidDamageable take no effect, though the base
            // collision methods still kill the asteroid.
            if (obj is IAsteroidDamageable)
            {
                (obj as IAsteroidDamageable).FireDamage(Energy);
            }
        }

        public override string GetObjectInfo()
        {
            return "";
        }

        public override string GetObjectName()
        {
            return "Fire Asteroid";
        }

        public override void SaveObjectParams(XmlWriter writer)
        {
            base.SaveObjectParams(writer);
        }
    }
}
