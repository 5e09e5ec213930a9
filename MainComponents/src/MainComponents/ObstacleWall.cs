/*
 * Defines a fixed wall that blocks its cell and stops projectiles of other teams at its faces.
 * Sizes are given in percent of the world scale, kept in world units, and converted back to
 * rounded percentages for Clone and for XML through SaveSize and LoadSize. On a hit, AttackAction
 * or AttackAction2 shortens the projectile's X and Z movement. A projectile that started the step
 * outside a face then ends it touching that face. AttackProjectile2 guards AttackAction2 with
 * checks for active state, team and intersection.
 */
namespace MainComponents
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using Graphic3D;
    using Managers;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// Reports its cell as occupied and itself as not ground, unlike the flat ground obstacles.
    /// </summary>
    internal class ObstacleWall : ObstacleActive
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ObstacleWall"/> class.
        /// </summary>
        /// <param name="cell"> Cell object. </param>
        /// <param name="size_x"> Wall size in percent of the world scale. </param>
        /// <param name="size_y"> Wall size in percent of the world scale. </param>
        /// <param name="size_z"> Wall size in percent of the world scale. </param>
        public ObstacleWall(Cell cell, int size_x, int size_y, int size_z)
            : base(cell)
        {
            // The integer math multiplies before dividing, so small percentages are not truncated
            // to zero. For example, 50 percent at Scale 30 gives 1500 / 100 = 15, and 33 percent
            // gives 990 / 100 = 9 with the fraction dropped.
            size_x = size_x * Scale / 100;
            size_y = size_y * Scale / 100;
            size_z = size_z * Scale / 100;
            Size = new Vector3(size_x, size_y, size_z);
        }

        public ObstacleWall(XmlReader reader)
            : base(reader)
        {
            // The size is read after the base reader constructor; a missing SizeX, SizeY or SizeZ
            // attribute makes int.Parse throw.
            LoadSize(reader);
        }

        protected override void Initialize()
        {
            base.Initialize();
            Type = ObjectType.Wall;
            Color = Color.White;
        }

        public override AreaStatus CellStatus()
        {
            return AreaStatus.Occupied;
        }

        public override string GetObjectName()
        {
            return "Wall Obstacle";
        }

        public override BaseObject Clone()
        {
            // Converts the world size back to a rounded percentage for the constructor to rescale;
            // for example, Size.X 15 at Scale 30 gives 50.
            int size_x = (int)Math.Round(Size.X * 100f / Scale);
            int size_y = (int)Math.Round(Size.Y * 100f / Scale);
            int size_z = (int)Math.Round(Size.Z * 100f / Scale);
            return new ObstacleWall(GridPosition, size_x, size_y, size_z);
        }

        public override BaseObject Clone(Cell pos_offset)
        {
            int size_x = (int)Math.Round(Size.X * 100f / Scale);
            int size_y = (int)Math.Round(Size.Y * 100f / Scale);
            int size_z = (int)Math.Round(Size.Z * 100f / Scale);
            return new ObstacleWall(GridPosition + pos_offset, size_x, size_y, size_z);
        }

        protected override void ChangeState()
        {
        }

        public override void Update(MyGameTime game_time)
        {
            base.Update(game_time);
        }

        protected override void UpdateAttackState(MyGameTime game_time)
        {
        }
        /// <summary>
        /// Initialize 3d geometry.
        /// </summary>
        public override void InitializeGeometry()
        {
            Geometry3D = new List<BaseObject3D>();
            Vector3 fixedCenter = Center;
            // Lowers the cube by half the difference between Scale and the wall height, so its
            // bottom lines up with the bottom of a full-height cube. Example: Scale 100 and height
            // 40 move the center down by 50 - 20 = 30. Scale / 2 uses integer division.
            fixedCenter.Y -= this.Scale / 2 - Size.Y / 2f;
            Geometry3D.Add(new CubeBackground(fixedCenter, Color, Size, GraphicManager.DefenceZone, Color.Red, true));
            Geometry3DPosOffset.Add(Vector3.Zero);
            Geometry3DSize.Add(Size);
        }

        public override bool IsGround()
        {
            return false;
        }

        protected override void AttackAction(ProjectileBase projectile)
        {
            // Starts from the full requested move and clamps each axis on its own.
            float xLimit = projectile.Move.X, zLimit = projectile.Move.Z;
            if (projectile.Move.X > 0)  // going from left to right
            {
                // Clamps only when the projectile's leading edge began the step at or before the
                // wall's near face; the allowed move is the gap between the two. Example: with the
                // face at 10, the projectile front at 7 and Move.X 5, xLimit becomes 3.
                if (Center.X - this.Size2.X >= projectile.CenterPrev.X + projectile.Size2.X)
                {
                    float moveLim = (Center.X - this.Size2.X) - (projectile.CenterPrev.X + projectile.Size2.X);
                    xLimit = Math.Min(projectile.Move.X, moveLim);
                }
            }
            else if (projectile.Move.X < 0)  // right to left
            {
                // This mirrors the positive case: the gap here is negative, and Math.Max keeps the
                // smaller magnitude.
                if (Center.X + this.Size2.X <= projectile.CenterPrev.X - projectile.Size2.X)
                {
                    float moveLim = (Center.X + this.Size2.X) - (projectile.CenterPrev.X - projectile.Size2.X);
                    xLimit = Math.Max(projectile.Move.X, moveLim);
                }
            }
            // The Z axis follows the same rule as X, using the faces across the Z extent.
            if (projectile.Move.Z > 0)  // moving along positive Z
            {
                if (Center.Z - this.Size2.Z >= projectile.CenterPrev.Z + projectile.Size2.Z)
                {
                    float moveLim = (Center.Z - this.Size2.Z) - (projectile.CenterPrev.Z + projectile.Size2.Z);
                    zLimit = Math.Min(projectile.Move.Z, moveLim);
                }
            }
            else if (projectile.Move.Z < 0)   // moving along negative Z
            {
                if (Center.Z + this.Size2.Z <= projectile.CenterPrev.Z - projectile.Size2.Z)
                {
                    float moveLim = (Center.Z + this.Size2.Z) - (projectile.CenterPrev.Z - projectile.Size2.Z);
                    zLimit = Math.Max(projectile.Move.Z, moveLim);
                }
            }
            // When a diagonal move clamps to zero on both axes, RemakeMove is not called and the
            // projectile is left unchanged.
            if (xLimit == 0 && zLimit == 0 && projectile.Move.X != 0 && projectile.Move.Z != 0)
            {
                return;
            }
            // Any axis whose face test did not apply keeps its original move value.
            projectile.RemakeMove(xLimit, zLimit);
        }

        public override bool AttackProjectile2(ProjectileBase projectile)
        {
            if (!this.IsAttackActive)
            {
                return false;
            }

            // Projectiles of the wall's own team pass through without being clamped.
            if (projectile.Team == Team)
            {
                return false;
            }

            // IsIntersect2 is paired with AttackAction2, which repeats AttackAction's clamping but
            // has no early exit for a zero diagonal move.
            if (this.IsIntersect2(projectile))
            {
                this.AttackAction2(projectile);
                return true;
            }

            return false;
        }

        protected override void AttackAction2(ProjectileBase projectile)
        {
            float xLimit = projectile.Move.X, zLimit = projectile.Move.Z;
            if (projectile.Move.X > 0)  // going from left to right
            {
                if (Center.X - this.Size2.X >= projectile.CenterPrev.X + projectile.Size2.X)
                {
                    float moveLim = (Center.X - this.Size2.X) - (projectile.CenterPrev.X + projectile.Size2.X);
                    xLimit = Math.Min(projectile.Move.X, moveLim);
                }
            }
            else if (projectile.Move.X < 0)  // right to left
            {
                if (Center.X + this.Size2.X <= projectile.CenterPrev.X - projectile.Size2.X)
                {
                    float moveLim = (Center.X + this.Size2.X) - (projectile.CenterPrev.X - projectile.Size2.X);
                    xLimit = Math.Max(projectile.Move.X, moveLim);
                }
            }
            if (projectile.Move.Z > 0)  // moving along positive Z
            {
                if (Center.Z - this.Size2.Z >= projectile.CenterPrev.Z + projectile.Size2.Z)
                {
                    float moveLim = (Center.Z - this.Size2.Z) - (projectile.CenterPrev.Z + projectile.Size2.Z);
                    zLimit = Math.Min(projectile.Move.Z, moveLim);
                }
            }
            else if (projectile.Move.Z < 0)   // moving along negative Z
            {
                if (Center.Z + this.Size2.Z <= projectile.CenterPrev.Z - projectile.Size2.Z)
                {
                    float moveLim = (Center.Z + this.Size2.Z) - (projectile.CenterPrev.Z - projectile.Size2.Z);
                    zLimit = Math.Max(projectile.Move.Z, moveLim);
                }
            }
            projectile.RemakeMove(xLimit, zLimit);
        }

        protected void LoadSize(XmlReader reader)
        {
            int sizex = int.Parse(reader["SizeX"]);
            int sizey = int.Parse(reader["SizeY"]);
            int sizez = int.Parse(reader["SizeZ"]);
            // The float cast keeps the percent division from being truncated; for example, SizeX
            // 50 at a world scale of 30 gives 15.
            Size = new Vector3(sizex, sizey, sizez) / 100f * (float)Settings.WorldScale;
        }

        protected void SaveSize(XmlWriter writer)
        {
            // Rounds rather than truncates, so a size loaded from a percent converts back to the
            // same percent.
            int sizex = (int)Math.Round(Size.X * 100f / Scale);
            int sizey = (int)Math.Round(Size.Y * 100f / Scale);
            int sizez = (int)Math.Round(Size.Z * 100f / Scale);
            writer.WriteAttributeString("SizeX", sizex.ToString());
            writer.WriteAttributeString("SizeY", sizey.ToString());
            writer.WriteAttributeString("SizeZ", sizez.ToString());
        }

        public override void SaveObjectParams(XmlWriter writer)
        {
            base.SaveObjectParams(writer);
            // The size attributes are written after the base parameters on the same element;
            // LoadSize reads them by name.
            SaveSize(writer);
        }
    }
}
