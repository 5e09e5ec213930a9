/*
 * Defines per-particle state that advances once per Update call by a time step dt. Particle3DPoint
 * integrates acceleration into velocity and velocity into position, and changes rotation, scale
 * and opacity at constant rates. Owners poll Active to learn when a particle has faded or shrunk
 * away. Particle3DLine adds a second position, and its Update leaves all state unchanged.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Particles
{
    public class Particle3DPoint : Particle3D
    {
        public Vector3 Position; 
        public Vector3 Velocity; 
        public Vector3 Acceleration;
        public Vector3 Scale;
        public Vector3 ScaleSpeed;
        public float Rotation;
        public float RotationSpeed;
        public float Opacity;
        public float OpasitySpeed;

        /// <summary>
        /// Active turns false once opacity is 0.05 or less, or the scale vector's length is 0.05 or
        /// less.
        /// </summary>
        public override bool Active { get { return Opacity > 0.05 && Scale.Length() > 0.05f; } }

        public void Initialize(Vector3 position, Vector3 velocity, Vector3 acceleration,
            Vector3 scale, Vector3 scale_speed, float rotation, float rotation_speed, 
            float opacity, float opacity_speed)
        {
            Position = position;
            Velocity = velocity;
            Acceleration = acceleration;
            Scale = scale;
            ScaleSpeed = scale_speed;
            RotationSpeed = rotation_speed;
            Opacity = opacity;
            OpasitySpeed = opacity_speed;
            Rotation = rotation;
        }

        public override void Update(float dt)
        {
            // Velocity is updated before position, so the new velocity moves the particle. For
            // example, with velocity 0, acceleration 10 and dt 0.1, velocity becomes 1 and
            // position moves by 0.1.
            Velocity += Acceleration * dt;
            Position += Velocity * dt;
            Rotation += RotationSpeed * dt;
            Scale += ScaleSpeed * dt;
            // The clamp keeps opacity between 0 and 1 even with a large dt or a large
            // OpasitySpeed.
            Opacity = MathHelper.Clamp(Opacity + OpasitySpeed * dt, 0, 1);


            // If any scale component goes negative, the whole scale becomes zero, and Active then
            // reports false.
            if (Scale.X < 0 || Scale.Y < 0 || Scale.Z < 0)
            {
                Scale = Vector3.Zero;
            }
        }
    }

    public class Particle3DLine : Particle3DPoint
    {
        public Vector3 Position1;

        public override void Update(float dt)
        {
        }
    }

    public abstract class Particle3D
    {
        public abstract bool Active { get; }

        public abstract void Update(float dt);
    }

    class ParticleCache
    { 
    }
}
