/*
 * A black hole cell with no visible mesh that destroys projectiles passing fully over it near
 * floor height, unless they are on a platform. It reports itself as ground but occupied. Its
 * geometry, update and draw overrides are empty, so its only behaviour is the kill check in
 * AttackAction.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Xml;

namespace MainComponents
{
    public class ObstacleHole : ObstacleActive
    {
        public ObstacleHole(Cell cell) : base(cell)
        {
            // Type is assigned after the base constructor has run, so this value replaces whatever
            // the base left there.
            Type = ObjectType.Hole;
        }
        public ObstacleHole(XmlReader reader) : base(reader)
        {
            Type = ObjectType.Hole;
        }
        protected override void Initialize()
        {
            base.Initialize();
            DrawGround = false;
            _color = Color.Black;
            // Places the centre at minus one Scale on Y, and the vertical check in AttackAction is
            // measured from this height.
            Center = new Vector3(Center.X, -1 * Scale, Center.Z);       //Необходимо, чтобы инициализции случайными глыбами была корректной
        }
        public override string GetObjectName()
        {
            return "Hole Obstacle";
        }
        public override bool IsGround()
        {
            return true;
        }
        public override AreaStatus CellStatus()
        {
            // The cell counts as ground, yet it is not free to stand on.
            return AreaStatus.Occupied;
        }
        protected override void ChangeState()
        {
        }
        public override BaseObject Clone()
        {
            return new ObstacleHole(GridPosition);
        }
        public override BaseObject Clone(Cell pos_offset)
        {
            return new ObstacleHole(GridPosition + pos_offset);
        }
        protected override void AttackAction(ProjectileBase projectile)
        {
            float dis_x, dis_z, dis_y;
            IntersectionSurface(projectile, out dis_x, out dis_z);
            dis_y = Math.Abs(Center.Y - projectile.Center.Y);
            // Kills only when all of these hold: both horizontal values from IntersectionSurface
            // exceed the projectile's Size2 on that axis, the vertical gap is within the summed Y
            // extents plus 1, and the projectile is not on a platform.
            if(dis_x > projectile.Size2.X && dis_z > projectile.Size2.Z && dis_y <= Size2.Y + projectile.Size2.Y + 1 && !projectile.IsOnPlatform)
            {
                projectile.Die();
            }
        }
        public override void InitializeGeometry()
        {
        }
        public override void Update(MyGameTime game_time)
        {
        }
        public override void Draw(Effect effect)
        {
        }
    }
}
