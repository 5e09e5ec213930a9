/*
 * Defines a ground tile that marks a spawn location. It sits one world scale below zero on Y,
 * counts as ground, and reports its cell as free. Both constructors finish with Initialize, which
 * sets its type tag, its white colour and its height. InitializeGeometry then builds one static
 * textured cube at that center. Clones are rebuilt from the grid cell alone.
 */
namespace MainComponents
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Graphic3D;
    using Managers;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using System.Xml;

    /// <summary>
    /// Obstacle that marks a spawn location on the ground.
    /// </summary>
    internal class ObstacleSpawnLocation : ObstacleBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ObstacleSpawnLocation"/> class.
        /// </summary>
        /// <param name="cell"> Cell object. </param>
        public ObstacleSpawnLocation(Cell cell)
            : base(cell)
        {
            Type = ObjectType.SpawnLocation;
            // Initialize runs after the base constructor, so the lowered Center and the type tag
            // replace the base values.
            Initialize();
        }
        public ObstacleSpawnLocation(XmlReader reader) : base(reader)
        {
            Initialize();
        }

        private void Initialize()
        {
            Type = ObjectType.SpawnLocation;
            Color = Color.White;
            // X and Z stay as placed and Y drops by one Scale; for example, Scale 100 puts the
            // center at Y = -100.
            Center = new Vector3(Center.X, -1 * Scale, Center.Z);
        }

        public override AreaStatus CellStatus()
        {
            return AreaStatus.Free;
        }

        /// <summary>
        /// Initialize 3d geometry.
        /// </summary>
        public override void InitializeGeometry()
        {
            Geometry3D = new List<BaseObject3D>();

            // Uses the single-texture CubeBackground overload with the first checkpoint texture.
            Geometry3D.Add(new CubeBackground(Center, Color, Size, GraphicManager.CheckpointTexture[0], Color.White, true));
            Geometry3D.Last().AmbientColor = new Color(50, 50, 50);
            Geometry3D.Last().DirectionalLight = true;
            Geometry3D.Last().IsStatic = true;
            Geometry3DPosOffset.Add(Vector3.Zero);
            Geometry3DSize.Add(Size);
        }

        public override bool IsGround()
        {
            return true;
        }

        public override string GetObjectName()
        {
            return "Spawn Location Obstacle";
        }

        public override BaseObject Clone()
        {
            return new ObstacleSpawnLocation(GridPosition);
        }

        public override BaseObject Clone(Cell pos_offset)
        {
            return new ObstacleSpawnLocation(GridPosition + pos_offset);
        }

        /// <summary>
        /// Draws object model using current effect.
        /// </summary>
        /// <param name="effect">Current effect.</param>
        public override void Draw(Effect effect)
        {
            base.Draw(effect);
        }
    }
}
