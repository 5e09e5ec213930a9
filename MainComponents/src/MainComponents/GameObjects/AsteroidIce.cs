/*
 * Light-blue asteroid that stores its time argument in Energy and, on a hit, passes it to
 * FreezeDamage of any target implementing IAsteroidDamageable. Its single cube is the
 * Geometry3D[0] that the base Update moves.
 */
using System;
using Microsoft.Xna.Framework;

namespace MainComponents.GameObjects
{
    public class AsteroidIce : AsteroidBase
    {
        public AsteroidIce(Cell target, int world_elapsed_time_total, int latency, int time) : base(target, world_elapsed_time_total, latency)
        {
            Type = ObjectType.IceAsteroid;
            Color = Color.LightBlue;
            Energy = time;
        }
        public override void InitializeGeometry()
        {
            Vector3 size = new Vector3(1) * Scale;
            Geometry3D.Add(new Graphic3D.CubeActive(Center, Color, size));
        }
        public override string GetObjectInfo()
        {
            return "";
        }
        public override string GetObjectName()
        {
            return "Ice Asteroid";
        }
        public override void DamageObject(BaseObject obj)
        {
            // Other targets are left unchanged, but the base collision methods still kill the
            // asteroid.
            if (obj is IAsteroidDamageable)
            {
                (obj as IAsteroidDamageable).FreezeDamage(Energy);
            }
        }
    }
}
