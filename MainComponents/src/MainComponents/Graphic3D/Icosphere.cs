/*
 * Stands in for a sphere in the CubeTower object family. It builds no geometry of its own and
 * instead draws the shared MillShere model with whatever effect it is given. Physics uses a BEPU
 * sphere that an EntityMover steers toward this object's position.
 */
using BEPUphysics.Materials;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Text;

namespace MainComponents.Graphic3D
{
    internal class Icosphere : CubeTower
    {
        public Icosphere(Vector3 position, Color color, Vector3 size) : base(position, color, size)
        {
            Shape = GeometryShape.Shpere;
        }

        public Icosphere(Vector3 position, Color color, Vector3 size, Texture2D texture, Color texture_color) : base(position, color, size, texture, texture_color)
        {
            Shape = GeometryShape.Shpere;
        }

        protected override void SetPosition()
        {
            var trans = Matrix.CreateTranslation(Position);
            var scale = Matrix.CreateScale(Size);
            // XNA multiplies row vectors, so scaling happens first, then rotation, then
            // translation; a different order would scale or rotate the already-moved position.
            this.World = scale * this.Rotation * trans;
        }

        protected override void SetPositionPhysics()
        {
            
            base.SetPositionPhysics();
            if (PhysicsBox != null)
            {
                PhysicsMover.TargetPosition = new BEPUutilities.Vector3(Position.X, Position.Y, Position.Z);
                // The mover only pulls the entity toward its target position, so the orientation
                // is copied across directly.
                PhysicsMover.Entity.OrientationMatrix = Physics.MathConverter.Convert(Rotation);
            }
        }

        /// <summary>
        /// Left empty because vertices come from the shared model in DrawGeometry.
        /// </summary>
        protected override void BuildGeometry()
        {
        }

        protected override void BuildPhysics()
        {
            // Only Size.X becomes the radius, so a size of (2,3,4) gives a collision sphere of
            // radius 2 even though drawing stretches it.
            PhysicsBox = new BEPUphysics.Entities.Prefabs.Sphere(new BEPUutilities.Vector3(Position.X, Position.Y, Position.Z), Size.X);
            PhysicsMover = new BEPUphysics.Paths.PathFollowing.EntityMover(PhysicsBox);

            PhysicsBox.PositionUpdateMode = BEPUphysics.PositionUpdating.PositionUpdateMode.Continuous;
        }

        public override void Draw(Effect effect)
        {
            base.Draw(effect);
        }

        public override void DrawGeometry(Effect effect)
        {
            foreach (var mesh in Managers.GraphicManager.MillShere.Meshes)
            {
                // ModelMesh.Draw renders each part with that part's own Effect, so the shared
                // model is reassigned on every draw.
                foreach (var part in mesh.MeshParts)
                    part.Effect = effect;
                mesh.Draw();

            }
        }

        public override void SetEffectParams(Effect effect)
        {
            base.SetEffectParams(effect);
            if (string.Compare(effect.Name, "Effect/Lighting") == 0)
            {
                effect.Parameters["UseTextureAlpha"].SetValue(false);
            }
        }

    }
}
