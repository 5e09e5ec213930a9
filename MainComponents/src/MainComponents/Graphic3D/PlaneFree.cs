/*
 * Visible plane like PlaneActive, scaled by Size and moved to Position, but its short constructors
 * always request a physical object. Its directional lighting follows the object's DirectionalLight
 * flag. The texture is stored in the base class field. SetEffectParams writes the lighting
 * parameters only for the lighting effect, then World for any effect.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameStateManagement;


namespace MainComponents.Graphic3D
{
    /// <summary>
    /// Plane that changes color and mesh. It becomes visible automatically.
    /// </summary>
    class PlaneFree : BaseObject3D
    {
        /// <summary>
        /// Both short forms pass a null texture and create_physical_object true.
        /// </summary>
        public PlaneFree(Vector3 position, Color color) : this(position, color, Vector3.One, null, true) { }
        public PlaneFree(Vector3 position, Color color, Vector3 size) : this(position, color, size, null, true) { }
        public PlaneFree(Vector3 position, Color color, Vector3 size, Texture2D texture, bool create_physical_object)
            : base(position, color, size, create_physical_object)
        {
            this.IsVisible = true;
            this.Texture = texture;
        }

        protected override void SetPosition()
        {
            Matrix trans = Matrix.CreateTranslation(Position);
            
            Matrix scale = Matrix.CreateScale(Size);
            // Scale then translate, with no rotation.
            World = scale * trans;
        }
        protected override void BuildGeometry()
        {
            Object3DManager.CreateUnityPlaneTextured(out this.PrimitiveStartIndex, out this.PrimitivesNum, out this.BoundingBoxMin, out this.BoundingBoxMax);
        }

        public override void SetEffectParams(Effect effect)
        {
            if (string.Compare(effect.Name, "Effect/Lighting") == 0)
            {
                effect.Parameters["DiffuseColor"].SetValue(this.ColorV4);
                effect.Parameters["AmbientColor"].SetValue(this.AmbientColorV3);
                effect.Parameters["BloomEnabled"].SetValue(this.Bloom);
                effect.Parameters["DirectionalLightEnabled"].SetValue(this.DirectionalLight);
                // In the else branch texturing is switched off, so the plane draws in plain
                // colour.
                if (this.Texture != null)
                {
                    effect.Parameters["TextureEnabled"].SetValue(true);
                    effect.Parameters["UseTextureAlpha"].SetValue(true);

                    effect.Parameters["TextureColor"].SetValue(this.ColorV4);

                    effect.Parameters["Texture"].SetValue(this.Texture);
                }
                else
                {
                    effect.Parameters["TextureEnabled"].SetValue(false);
                }
                // Unlike PlaneActive, BloomMaskEnabled is not touched here.
                effect.Parameters["Texture2Enabled"].SetValue(false);
                effect.Parameters["Texture3Enabled"].SetValue(false);
            }
            effect.Parameters["World"].SetValue(World);
        }
    }
}
