using System;
using System.Collections.Generic;
using BEPUphysics;
using BEPUphysics.Entities.Prefabs;
using GameBackground;
using MainComponents.Graphic3D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MainComponents.Physics
{
    /// <summary>
    /// The world's physics. Ground tiles and the meshes of obstacles and projectiles are kinematic
    /// bodies that follow their objects through their movers (a body without a mover stays put).
    /// A destroyed projectile breaks into eight dynamic bits that fly, fall, rest on those bodies
    /// and on each other, and vanish after BitLifeTime seconds.
    /// </summary>
    public class PhysicalSpace
    {
        private const float BitLifeTime = 5f;
        private Space Space = new Space();
        /// <summary>
        /// In order of creation, so the oldest bits are at the front; BitDieTimes holds the time
        /// at which each one vanishes.
        /// </summary>
        private readonly List<BaseObject3D> Bits = new List<BaseObject3D>();
        private readonly List<float> BitDieTimes = new List<float>();
        private readonly Random Random = new Random();
        private float Time;
        private float FinalAnimationT;

        public int Size { get { return Space.Entities.Count; } }

        public PhysicalSpace()
        {
            Space.Gravity = new BEPUutilities.Vector3(0, -9.81f * Settings.WorldScale, 0);
        }

        /// <summary>
        /// Only visible tiles get bodies; hidden ones are holes that bits fall through.
        /// </summary>
        public void CreateGround(GroundManager ground)
        {
            foreach (CubeBackground[] row in ground.Cubes)
                foreach (CubeBackground cube in row)
                    if (cube != null && cube.IsVisible)
                        AddBox(cube);
        }

        public void AddObjects(List<BaseObject3D> objects)
        {
            foreach (BaseObject3D o in objects)
                Add(o);
        }

        public void AddObjects(ProjectileBase projectile)
        {
            AddObjects(projectile.Geometry3D);
        }

        /// <summary>
        /// Takes the projectile's bodies out and splits its cube into 2x2x2 bits, each thrown
        /// outward from the centre and upward.
        /// </summary>
        public void AddProjectileBits(ProjectileBase projectile)
        {
            RemoveObjects(projectile.Geometry3D);
            Vector3 size = projectile.Size / 2;
            for (int i = 0; i < 8; i++)
            {
                Vector3 offset = (new Vector3(i & 1, (i >> 1) & 1, i >> 2) - new Vector3(0.5f)) * size;
                Vector3 position = projectile.Center + offset;
                var cube = new CubeTower(position, projectile.Color, size);
                cube.IsVisible = true;
                cube.PhysicsMover = null;
                cube.PhysicsBox = new Box(new BEPUutilities.Vector3(position.X, position.Y, position.Z), size.X, size.Y, size.Z, 1);
                // In cells per second: 2 outward, 3 up, and up to 1 at random on each axis.
                Vector3 velocity = (Vector3.Normalize(offset) * 2 + new Vector3(NextRandom(), 3 + NextRandom(), NextRandom())) * Settings.WorldScale;
                cube.PhysicsBox.LinearVelocity = new BEPUutilities.Vector3(velocity.X, velocity.Y, velocity.Z);
                Space.Add(cube.PhysicsBox);
                Bits.Add(cube);
                BitDieTimes.Add(Time + BitLifeTime);
                SetBitWorld(cube);
            }
        }

        public void AddBox(CubeBackground cube)
        {
            if (cube != null)
                Add(cube);
        }

        public void RemoveObject(CubeBackground cube)
        {
            if (cube != null)
                Remove(cube);
        }

        public void RemoveObjects(List<BaseObject3D> objects)
        {
            foreach (BaseObject3D o in objects)
                Remove(o);
        }

        public void Update(MyGameTime game_time)
        {
            float dt = game_time.ElapsedTimeMilliseconds / 1000f;
            Space.Update(dt);
            Time += dt;
            while (Bits.Count > 0 && BitDieTimes[0] <= Time)
            {
                Space.Remove(Bits[0].PhysicsBox);
                Bits.RemoveAt(0);
                BitDieTimes.RemoveAt(0);
            }
            foreach (BaseObject3D bit in Bits)
                SetBitWorld(bit);
        }

        /// <summary>
        /// The world is not updated during the final animation, so the bits sink here, by the
        /// same eased drop (InSine over t in 0..1) as the ground tiles, 25 cells in all.
        /// </summary>
        public void UpdateFinalAnimation(float t)
        {
            // A smaller t than last time means a new animation has started.
            if (t < FinalAnimationT)
                FinalAnimationT = 0;
            float drop = (MathF.Cos(t * MathF.PI / 2) - MathF.Cos(FinalAnimationT * MathF.PI / 2)) * 25 * Settings.WorldScale;
            FinalAnimationT = t;
            foreach (BaseObject3D bit in Bits)
            {
                bit.PhysicsBox.Position += new BEPUutilities.Vector3(0, drop, 0);
                SetBitWorld(bit);
            }
        }

        public void Draw(Effect effect)
        {
            foreach (BaseObject3D bit in Bits)
                bit.Draw(effect);
        }

        /// <summary>
        /// Empties the space; it can be called more than once.
        /// </summary>
        public void Dispose()
        {
            Space = new Space { Gravity = Space.Gravity };
            Bits.Clear();
            BitDieTimes.Clear();
        }

        private void Add(BaseObject3D o)
        {
            if (o.PhysicsBox == null || o.PhysicsInitialized)
                return;
            Space.Add(o.PhysicsBox);
            if (o.PhysicsMover != null)
                Space.Add(o.PhysicsMover);
            o.PhysicsInitialized = true;
        }

        private void Remove(BaseObject3D o)
        {
            if (!o.PhysicsInitialized)
                return;
            Space.Remove(o.PhysicsBox);
            if (o.PhysicsMover != null)
                Space.Remove(o.PhysicsMover);
            o.PhysicsInitialized = false;
        }

        private void SetBitWorld(BaseObject3D cube)
        {
            cube.SetWord(Matrix.CreateScale(cube.Size) * MathConverter.Convert(cube.PhysicsBox.WorldTransform));
        }

        private float NextRandom()
        {
            return (float)Random.NextDouble() * 2 - 1;
        }
    }
}

// Icosphere.cs names this BEPUphysics namespace in a using line and uses nothing from it.
namespace BEPUphysics.Materials
{
}
