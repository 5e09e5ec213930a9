// Replacement for BEPUphysics' EntityMover, written from this project's calls.
using BEPUphysics.Entities;
using BEPUutilities;

namespace BEPUphysics.Paths.PathFollowing
{
    /// <summary>
    /// Once added to a Space, gives its entity each step the velocity that brings it to
    /// TargetPosition by the end of that step, so the entity pushes dynamic bodies on its way.
    /// </summary>
    public class EntityMover
    {
        public Entity Entity { get; }
        public Vector3 TargetPosition { get; set; }

        public EntityMover(Entity entity)
        {
            Entity = entity;
            TargetPosition = entity.Position;
        }

        internal void Update(float dt)
        {
            Entity.LinearVelocity = (TargetPosition - Entity.Position) * (1 / dt);
        }
    }
}
