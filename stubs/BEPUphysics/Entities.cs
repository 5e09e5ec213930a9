// Replacement for BEPUphysics' entities, written from this project's calls.
using BEPUphysics.PositionUpdating;
using BEPUutilities;

namespace BEPUphysics.Entities
{
    /// <summary>
    /// A body with an axis-aligned box as its collision shape. Without mass it is kinematic: it
    /// moves only by its velocity (set by an EntityMover) and nothing pushes it. With mass it is
    /// dynamic: gravity pulls it and contacts push it.
    /// </summary>
    public class Entity
    {
        public Vector3 Position { get; set; }
        public Vector3 LinearVelocity { get; set; }
        /// <summary>
        /// Drawn through WorldTransform only; collisions ignore the rotation.
        /// </summary>
        public Matrix3x3 OrientationMatrix { get; set; } = Matrix3x3.Identity;
        /// <summary>
        /// Kept for the callers; every contact is resolved by overlap after each step either way.
        /// </summary>
        public PositionUpdateMode PositionUpdateMode { get; set; }
        public float Mass { get; }
        public bool IsDynamic { get { return Mass > 0; } }
        internal Vector3 HalfExtents;

        protected Entity(Vector3 position, Vector3 half_extents, float mass)
        {
            Position = position;
            HalfExtents = half_extents;
            Mass = mass;
        }

        public Matrix WorldTransform
        {
            get
            {
                Matrix3x3 o = OrientationMatrix;
                Vector3 p = Position;
                return new Matrix
                {
                    M11 = o.M11, M12 = o.M12, M13 = o.M13,
                    M21 = o.M21, M22 = o.M22, M23 = o.M23,
                    M31 = o.M31, M32 = o.M32, M33 = o.M33,
                    M41 = p.X, M42 = p.Y, M43 = p.Z, M44 = 1
                };
            }
        }
    }
}

namespace BEPUphysics.Entities.Prefabs
{
    /// <summary>
    /// Centred on position, with full side lengths width (X), height (Y) and length (Z).
    /// </summary>
    public class Box : Entity
    {
        public Box(Vector3 position, float width, float height, float length)
            : this(position, width, height, length, 0)
        {
        }

        public Box(Vector3 position, float width, float height, float length, float mass)
            : base(position, new Vector3(width / 2, height / 2, length / 2), mass)
        {
        }
    }

    /// <summary>
    /// Kinematic; it collides as its bounding cube.
    /// </summary>
    public class Sphere : Entity
    {
        public Sphere(Vector3 position, float radius)
            : base(position, new Vector3(radius, radius, radius), 0)
        {
        }
    }
}

namespace BEPUphysics.PositionUpdating
{
    public enum PositionUpdateMode
    {
        Continuous
    }
}
