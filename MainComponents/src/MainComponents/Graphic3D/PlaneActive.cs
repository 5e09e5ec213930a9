/*
 * Visible flat quad drawn from the shared plane mesh, with an optional texture. SetPosition builds
 * the world matrix from Size and Position with no rotation. Before drawing, SetEffectParams fills
 * the lighting effect from this object's colour, ambient colour, bloom flag and texture, and
 * always writes World last.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameStateManagement;

namespace MainComponents.Graphic3D
{
    /// <summary>
    /// Plane that changes color. It becomes visible automatically.
    /// </summary>
    public class PlaneActive : BaseObject3D
    {
        Texture2D Texture;

        /// <summary>
        /// The short constructors chain into the texture overload with a null texture.
        /// </summary>
        public PlaneActive(Vector3 position, Color color) : this(position, color, Vector3.One, null) { }
        public PlaneActive(Vector3 position, Color color, Vector3 size) : this(position, color, size, null) { }
        public PlaneActive(Vector3 position, Color color, Vector3 size, Texture2D texture)
            : base(position, color, size)
        {
            IsVisible = true;
            this.Texture = texture;
        }
        /// <summary>
        /// Same as the texture overload, but passes create_physical_object to the base.
        /// </summary>
        public PlaneActive(Vector3 position, Color color, Vector3 size, Texture2D texture, bool create_physical_object)
            : base(position, color, size, create_physical_object)
        {
            this.IsVisible = true;
            this.Texture = texture;
        }
        protected override void SetPosition()
        {
            Matrix trans = Matrix.CreateTranslation(Position);
            
            Matrix scale = Matrix.CreateScale(Size);
            // Scaling comes before translation, so Size stretches the plane about its own origin
            // and Position then moves it; the other order would scale the offset too.
            World =  scale * trans;
        }
        protected override void BuildGeometry()
        {
            // Uses the shared plane primitives; only the start index, count and bounds are written
            // into this object.
            Object3DManager.CreateUnityPlaneTextured(out this.PrimitiveStartIndex, out this.PrimitivesNum, out this.BoundingBoxMin, out this.BoundingBoxMax);
        }

        public override void SetEffectParams(Effect effect)
        {
            // Any other effect receives only World.
            if (string.Compare(effect.Name, "Effect/Lighting") == 0)
            {
                effect.Parameters["DiffuseColor"].SetValue(this.ColorV4);
                effect.Parameters["AmbientColor"].SetValue(this.AmbientColorV3);
                effect.Parameters["BloomEnabled"].SetValue(this.Bloom);
                // Directional lighting is always off here, unlike PlaneFree, which follows its
                // DirectionalLight flag.
                effect.Parameters["DirectionalLightEnabled"].SetValue(false);
                // With no texture, TextureEnabled is switched off on the shared effect.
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
                // The second and third texture slots are cleared on every call so that values from
                // an earlier object are not reused.
                effect.Parameters["Texture2Enabled"].SetValue(false);
                effect.Parameters["Texture3Enabled"].SetValue(false);

                // BloomMaskEnabled is written only when Settings.Platform is none of these three
                // names.
                if (Settings.Platform != "ANDROID" && Settings.Platform != "IOS" && Settings.Platform != "TVOS")
                {
                    effect.Parameters["BloomMaskEnabled"].SetValue(false);
                }
            }
            effect.Parameters["World"].SetValue(World);
        }
    }
}
