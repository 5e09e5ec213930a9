/*
 * Defines a flat hazard at ground level that harms projectiles of other teams. Initialize puts it
 * one scale below zero, turns off its ground drawing, and makes its attack active from the start.
 * AttackAction applies toxic damage only when the projectile belongs to another team and overlaps
 * the field vertically. The field reports its cell as free and counts as ground, so other objects
 * can share its cell.
 */
namespace MainComponents
{
    using System;
    using System.Linq;
    using Graphic3D;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using System.Xml;

    /// <summary>
    /// Obstacle with no footprint at ground.
    /// </summary>
    public class ObstacleToxicField : ObstacleActive
    {
        public ObstacleToxicField(Cell cell)
            : base(cell)
        {
        }

        public ObstacleToxicField(Cell cell, int[] teams_all, int activity_timer, int start_pause_timer)
            : base(cell, teams_all, activity_timer, start_pause_timer)
        {
        }

        public ObstacleToxicField(XmlReader reader) : base(reader)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            Type = ObjectType.ToxicField;
            DrawGround = false;
            AnimationInitDirection = -1;
            IsAttackActive = true;
            _color = Color.Lime;
            Center = new Vector3(Center.X, -1 * Scale, Center.Z);
        }

        public override bool IsGround()
        {
            return true;
        }

        /// <summary>
        /// Initialize 3d geometry.
        /// </summary>
        public override void InitializeGeometry()
        {
            base.InitializeGeometry();
            Geometry3D.Last().IsStatic = true;
        }

        public override AreaStatus CellStatus()
        {
            return AreaStatus.Free;
        }

        protected override void AttackAction(ProjectileBase projectile)
        {
            // This is a vertical overlap test: the gap between the two centers must not exceed the
            // sum of their half-heights. Example: half-heights 5 and 2 allow a Y gap of up to 7.
            if (Team != projectile.Team && Math.Abs(Center.Y - projectile.Center.Y) <= Size2.Y + projectile.Size2.Y)
            {
                // ActivityTimer is passed as the argument to ToxicDamage.
                projectile.ToxicDamage(ActivityTimer);
            }
        }

        protected override void ChangeState()
        {
        }

        public override string GetObjectName()
        {
            return "Toxic Obstacle";
        }

        protected override void UpdateAttackState(MyGameTime game_time)
        {
        }

        public override BaseObject Clone()
        {
            // The team list and both timers go into the clone, so it is configured the same way at
            // its new cell.
            return new ObstacleToxicField(GridPosition, TeamAll, ActivityTimer, StartDelayTimer);
        }

        public override BaseObject Clone(Cell pos_offset)
        {
            return new ObstacleToxicField(GridPosition + pos_offset, TeamAll, ActivityTimer, StartDelayTimer);
        }
    }
}
