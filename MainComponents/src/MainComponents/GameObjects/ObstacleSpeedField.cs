/*
 * Ground-level field built on the gravity field obstacle. It reuses the base projectile handling
 * with SpeedMultiplayer 5 and AnimationInitDirection -1. ChangeState and UpdateAttackState are
 * overridden as empty, so the field only reacts through AttackAction, and only to projectiles at a
 * matching height. The clones and the XML constructor carry over the grid position, teams and both
 * timers.
 */
using MainComponents.Graphic3D;
using System.Collections.Generic;
using System.Xml;
using Microsoft.Xna.Framework;
using System.Linq;
using MainComponents.Managers;

namespace MainComponents.GameObjects
{
    class ObstacleSpeedField : ObstacleGravityField
    {
        public ObstacleSpeedField(Cell cell) : base(cell)
        {

        }

        public ObstacleSpeedField(Cell cell, int[] teams_all, int activity_timer, int start_pause_timer) : base(cell, teams_all, activity_timer, start_pause_timer)
        {

        }

        public ObstacleSpeedField(XmlReader reader) : base(reader)
        {
        }

        protected override void Initialize()
        {
            // The base runs first so that the type, direction, multiplier and colour set after it
            // are the ones kept.
            base.Initialize();
            this.Type = ObjectType.SpeedField;
            AnimationInitDirection = -1;
            SpeedMultiplayer = 5;
            Color = Color.White;
        }
        public override bool IsGround()
        {
            return true;
        }
        public override void InitializeGeometry()
        {
            // The list is replaced, so any geometry the base built is dropped; the offset and size
            // lists each get one entry for this cube.
            Geometry3D = new List<BaseObject3D>();
            Geometry3D.Add(new CubeBackground(this.Center, Color, Size,
                            GraphicManager.IceTexture[0], Color.White, true));
            Geometry3D.Last().AmbientColor = new Color(50, 50, 50);
            Geometry3D.Last().DirectionalLight = true;
            Geometry3D.Last().IsStatic = true;
            
            Geometry3DPosOffset.Add(Vector3.Zero);
            Geometry3DSize.Add(Size);
        }
        public override AreaStatus CellStatus()
        {
            return AreaStatus.Free;
        }
        protected override void ChangeState()
        {
            
        }
        protected override void UpdateAttackState(MyGameTime game_time)
        {
        }
        protected override void AttackAction(ProjectileBase projectile)
        {
            // Vertical-overlap test: with centres at Y 0 and 3 and Size2.Y values of 1 and 1.5,
            // the gap of 3 exceeds 2.5 and the projectile passes unaffected.
            if (System.Math.Abs(Center.Y - projectile.Center.Y) <= this.Size2.Y + projectile.Size2.Y)
            {
                base.AttackAction(projectile);
            }
        }

        public override string GetObjectName()
        {
            return "Speed Field Obstacle";
        }

        public override BaseObject Clone()
        {
            // Only grid position, teams and the two timers go into the copy.
            return new ObstacleSpeedField(GridPosition, TeamAll, ActivityTimer, StartDelayTimer);
        }

        public override BaseObject Clone(Cell pos_offset)
        {
            // Same as Clone, with the grid position shifted by pos_offset.
            return new ObstacleSpeedField(GridPosition + pos_offset, TeamAll, ActivityTimer, StartDelayTimer);
        }

        public override void SaveObjectParams(XmlWriter writer)
        {
            base.SaveObjectParams(writer);
        }
    }
}
