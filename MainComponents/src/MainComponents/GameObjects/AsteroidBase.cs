/*
 * Shared behaviour for falling asteroids that strike a single grid cell. The constructor places
 * the body 20 * Scale above the target cell. Update first waits AppearingTime milliseconds, then
 * drops it straight down with growing speed until it passes below Y = 0 and dies. While it falls,
 * TowerCollison and ProjectileCollision check for hits; a hit applies the subclass's DamageObject
 * effect and kills the asteroid, and that also turns collisions off.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace MainComponents.GameObjects
{
    public abstract class AsteroidBase : BaseObject
    {
        protected float AppearingTimeInitial, AppearingTime;
        protected float Speed, MaxSpeed, Accelertion;
        protected Vector3 Direction;
        protected ActiveObjectState State { get; set; }
        
        public AsteroidBase(Cell target, int world_elapsed_time_total, int latency) : base()
        {
            ElapsedTime = 0;
            // Speed and Accelertion are units per Update call rather than per millisecond, so the
            // fall rate depends on how often Update runs.
            Speed = 10.0f;
            MaxSpeed = 500.0f;
            Accelertion = 10.0f;
            AppearingTimeInitial = 500.0f;
            
            this.Size = new Vector3(1) * Scale;
            this.State = ActiveObjectState.Appearing;
            float zOffset = 0, xOffset = 0;
            this.GridPosition = target;
            // Grid X maps to world X and grid Y to world Z; with both offsets zero, the body
            // starts directly above the cell's scaled position.
            this.Center = new Vector3(target.X * Scale + xOffset, 20 * Scale, target.Y * Scale + zOffset);
            Direction = new Vector3(0, -1, 0);
            this.AppearingTime = this.AppearingTimeInitial;
        }

        public override AreaStatus CellStatus()
        {
            return AreaStatus.Free;
        }

        public bool IsDead()
        {
            if (this.State != ActiveObjectState.Dead)
                return false;
            return true;
        }
        public override void Die()
        {
            this.State = ActiveObjectState.Dead;
            this.CanCollide = false;
        }

        public abstract void DamageObject(BaseObject obj);
        public override void Update(MyGameTime game_time)
        {
            ElapsedTime += game_time.ElapsedTimeMilliseconds;
            switch (State)
            {
                case ActiveObjectState.Appearing:
                    // This class switches CanCollide on only here, once the appearing delay has
                    // passed, together with the move to Moving.
                    if (ElapsedTime > AppearingTime)
                    {
                        CanCollide = true;
                        State = ActiveObjectState.Moving;
                    }
                    break;
                case ActiveObjectState.Moving:
                    Vector3 delta_center = Direction * Speed;
                    Center += delta_center;
                    // Speed grows by 10 per moving update from 10: after the 49th it reaches 500
                    // and is clamped, and Accelertion drops to 0 so it stays there.
                    Speed += Accelertion;
                    if (Speed >= MaxSpeed)
                    {
                        Speed = MaxSpeed;
                        Accelertion = 0;
                    }
                    // Geometry3D[0] must exist; the shown subclasses add their single cube in
                    // InitializeGeometry.
                    Geometry3D[0].Position = Center;
                    if (Center.Y < 0)
                        Die();
                    break;
            }
        }
        
        /// <summary>
        /// The tower must share the asteroid's grid cell before the finer IsIntersect test runs. On
        /// a hit the tower is damaged once and the asteroid dies, so later calls return false.
        /// </summary>
        public bool TowerCollison(TowerBase tower)
        {
            if (!CanCollide)
                return false;
            if (tower.GridPosition == GridPosition)
            {
                if (IsIntersect(tower))
                {
                    DamageObject(tower);
                    Die();
                    return true;
                }
            }
            return false;
        }

        public bool ProjectileCollision(List<ProjectileBase> projectiles)
        {
            if (!CanCollide)
                return false;
            bool is_same_cell = false;
            // Every intersecting projectile is damaged, not only the first; the asteroid dies
            // once, after the loop.
            foreach (ProjectileBase projectile in projectiles)
            {
                if (IsIntersect3(projectile))
                {
                    is_same_cell = true;
                    DamageObject(projectile);
                }
            }
            if (is_same_cell)
            {
                Die();
            }
            return is_same_cell;
        }
    }
}
