/*
 * Defines a blue water tile that sits one world scale below zero. It counts as ground and reports
 * its cell as occupied, so it is ground that also blocks its cell. Both constructors call
 * Initialize after the base constructor, so these values replace the base ones. Clones are rebuilt
 * from the grid cell alone.
 */
namespace MainComponents
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using System.Xml;

    /// <summary>
    /// Water obstacle that occupies its ground cell.
    /// </summary>
    internal class ObstacleWater : ObstacleBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ObstacleWater"/> class.
        /// </summary>
        /// <param name="cell"> Cell object. </param>
        public ObstacleWater(Cell cell)
            : base(cell)
        {
            Initialize();
        }
        public ObstacleWater(XmlReader reader) : base(reader)
        {
            Initialize();
        }

        private void Initialize()
        {
            Type = ObjectType.Water;
            Color = Color.Blue;
            // X and Z stay as placed and Y is set to -Scale; for example, Scale 100 gives Y =
            // -100.
            Center = new Vector3(Center.X, -1 * Scale, Center.Z);
        }

        public override AreaStatus CellStatus()
        {
            return AreaStatus.Occupied;
        }

        public override bool IsGround()
        {
            return true;
        }

        public override string GetObjectName()
        {
            return "Water Obstacle";
        }

        public override BaseObject Clone()
        {
            return new ObstacleWater(GridPosition);
        }

        public override BaseObject Clone(Cell pos_offset)
        {
            return new ObstacleWater(GridPosition + pos_offset);
        }
    }
}
