// Replacement for BEPUphysics' Space, written from this project's calls.
using System;
using System.Collections.Generic;
using BEPUphysics.Entities;
using BEPUphysics.Paths.PathFollowing;
using BEPUutilities;

namespace BEPUphysics
{
    /// <summary>
    /// Steps its entities: movers set kinematic velocities, gravity accelerates dynamic bodies,
    /// every body moves by its velocity, then overlapping boxes are pushed apart along the axis of
    /// least overlap, which lets dynamic bodies rest on kinematic ones and on each other.
    /// </summary>
    public class Space
    {
        private const int ContactIterations = 4;
        private readonly List<Entity> entities = new List<Entity>();
        private readonly List<EntityMover> movers = new List<EntityMover>();
        private readonly List<Entity> sorted = new List<Entity>();

        public Vector3 Gravity { get; set; }
        public IReadOnlyList<Entity> Entities { get { return entities; } }

        public void Add(Entity entity)
        {
            entities.Add(entity);
        }

        public void Remove(Entity entity)
        {
            entities.Remove(entity);
        }

        public void Add(EntityMover mover)
        {
            movers.Add(mover);
        }

        public void Remove(EntityMover mover)
        {
            movers.Remove(mover);
        }

        public void Update(float dt)
        {
            if (dt <= 0)
                return;
            foreach (EntityMover mover in movers)
                mover.Update(dt);
            foreach (Entity e in entities)
            {
                if (e.IsDynamic)
                    e.LinearVelocity += Gravity * dt;
                e.Position += e.LinearVelocity * dt;
            }
            // Sorted by the lowest X, so each body only meets those that start before it ends.
            sorted.Clear();
            sorted.AddRange(entities);
            sorted.Sort((a, b) => (a.Position.X - a.HalfExtents.X).CompareTo(b.Position.X - b.HalfExtents.X));
            // Repeated so that a stack settles: pushing one body out can press it into another.
            for (int k = 0; k < ContactIterations; k++)
            {
                for (int i = 0; i < sorted.Count; i++)
                {
                    Entity a = sorted[i];
                    float end = a.Position.X + a.HalfExtents.X;
                    for (int j = i + 1; j < sorted.Count && sorted[j].Position.X - sorted[j].HalfExtents.X < end; j++)
                    {
                        if (a.IsDynamic)
                            Resolve(a, sorted[j]);
                        else if (sorted[j].IsDynamic)
                            Resolve(sorted[j], a);
                    }
                }
            }
        }

        private static void Resolve(Entity a, Entity b)
        {
            Vector3 d = b.Position - a.Position;
            float ox = a.HalfExtents.X + b.HalfExtents.X - Math.Abs(d.X);
            float oy = a.HalfExtents.Y + b.HalfExtents.Y - Math.Abs(d.Y);
            float oz = a.HalfExtents.Z + b.HalfExtents.Z - Math.Abs(d.Z);
            if (ox <= 0 || oy <= 0 || oz <= 0)
                return;

            // n points from a to b along the axis of least overlap.
            float depth;
            Vector3 n;
            if (ox <= oy && ox <= oz)
            {
                depth = ox;
                n = new Vector3(d.X < 0 ? -1 : 1, 0, 0);
            }
            else if (oy <= oz)
            {
                depth = oy;
                n = new Vector3(0, d.Y < 0 ? -1 : 1, 0);
            }
            else
            {
                depth = oz;
                n = new Vector3(0, 0, d.Z < 0 ? -1 : 1);
            }

            float inv_a = 1 / a.Mass;
            float inv_b = b.IsDynamic ? 1 / b.Mass : 0;
            float inv_sum = inv_a + inv_b;
            a.Position -= n * (depth * inv_a / inv_sum);
            b.Position += n * (depth * inv_b / inv_sum);

            Vector3 rel = b.LinearVelocity - a.LinearVelocity;
            float vn = Vector3.Dot(rel, n);
            if (vn >= 0)
                return;
            // The approach speed is removed.
            Vector3 change = n * vn;
            a.LinearVelocity += change * (inv_a / inv_sum);
            b.LinearVelocity -= change * (inv_b / inv_sum);
        }
    }
}
