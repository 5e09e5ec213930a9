using System;
using Microsoft.Xna.Framework;

namespace MainComponents.GameObjects
{
    public class AsteroidNeutron : AsteroidBase
    {
        /// <summary>
        /// Never assigned or read in the shown code.
        /// </summary>
        int Radius;
        public AsteroidNeutron(Cell target, int world_elapsed_time_total, int latency, int energy) : base(target, world_elapsed_time_total, latency)
        {
            Type = ObjectType.NeutronAsteroid;
            Color = Color.White;
            Energy = energy;
            
        }
        public override void InitializeGeometry()
        {
            Vector3 size = new Vector3(1) * Scale;
            Geometry3D.Add(new Graphic3D.CubeActive(Center, Color, size));
        }
        public override void DamageObject(BaseObject obj)
        {
            if (obj is IAsteroidDamageable)
            {
                (obj as IAsteroidDamageable).NeutronDamage();
            }
        }

        public override string GetObjectInfo()
        {
            return "";
        }

        public override string GetObjectName()
        {
            return "Neutron Asteroid";
        }
        public override void Update(MyGameTime game_time)
        {
            ElapsedTime += game_time.ElapsedTimeMilliseconds;
            switch (State)
            {
                case ActiveObjectState.Appearing:
                    if (ElapsedTime > AppearingTime)
                    {
                        CanCollide = true;
                        State = ActiveObjectState.Moving;
                    }
                    break;
                case ActiveObjectState.Moving:
                    // Always falls straight down and ignores Direction.
                    Center.Y -= Speed;
                    Speed += Accelertion;
                    if (Speed > MaxSpeed)
                    {
                        // Held just below MaxSpeed so the strict greater-than check is not met
                        // again.
                        Speed = MaxSpeed - 0.001f;
                        Accelertion = 0f;
                    }
                    Geometry3D[0].Position = Center;
                    // Обработка потери видимости объекта 
                    if (Center.Y < 0)
                        Die();
                    break;
            }
        }
    }
}
