/*
 * Textured strip that spans a segment between two points, turned in the XZ plane. The public
 * SetPosition(point1, point2, z) works out the strip's heading, length and midpoint. The protected
 * SetPosition override then turns Angle, Length, Scale and Position into the World matrix, scaling
 * X by the length and Y and Z by Settings.WorldScale. SetEffectParams adds texture settings on top
 * of the base class parameters.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameStateManagement;

namespace MainComponents.Graphic3D
{
    /// <summary>
    /// Plane that stretches along self specific axes virtual segment.
    /// </summary>
    public class PlaneStretchable : BaseObject3D
    {
        float Angle;
        /// <summary>
        /// Starts at 1 and is multiplied by WorldScale in the constructors until the public
        /// SetPosition replaces it.
        /// </summary>
        float Length = 1;
        /// <summary>
        /// Subtracted from the segment distance; the result is clamped at 0.
        /// </summary>
        public float ReduceLenght;
        public Vector3 Scale;
        Texture2D Texture;
        
        /// <summary>
        /// These chain into the four-argument constructor, so Length is already scaled; Scale is
        /// then set to 1 again.
        /// </summary>
        public PlaneStretchable(Vector3 position, Color color) : this(position, color, Vector3.One, null) 
        {
            Scale = new Vector3(1);
        }
        public PlaneStretchable(Vector3 position, Color color, Vector3 size) : this(position, color, size, null)
        {
            Scale = new Vector3(1);
        }
        public PlaneStretchable(Vector3 position, Color color, Vector3 size, Texture2D texture) : base(position, color, size)
        {
            this.Texture = texture;
            Length *= Settings.WorldScale;
            Scale = new Vector3(1);
        }
        public PlaneStretchable(Vector3 position, Color color, Vector3 size, Texture2D texture, bool create_physical_object)
            : base(position, color, size, create_physical_object)
        {
            this.Texture = texture;
            Length *= Settings.WorldScale;
            Scale = new Vector3(1);
        }

        /// <summary>
        /// The only constructor that takes a custom Scale; it has no create_physical_object form.
        /// </summary>
        public PlaneStretchable(Vector3 position, Color color, Vector3 size, Texture2D texture, Vector3 scale)
            : base(position, color, size)
        {
            this.Texture = texture;
            Length *= Settings.WorldScale;
            this.Scale = scale;
        }
        protected override void BuildGeometry()
        {
            Object3DManager.CreateUnityPlaneTextured(out this.PrimitiveStartIndex, out this.PrimitivesNum, out this.BoundingBoxMin, out this.BoundingBoxMax);
        }

        /// <summary>
        /// Set stretchable segment position, angle and length
        /// </summary>
        public void SetPosition(Vector3 point1, Vector3 point2, float z)
        {
            // Negated because CreateRotationY turns +X toward -Z for positive angles; this lines
            // the strip's X axis up with the point1-to-point2 direction, and Y differences are
            // ignored here.
            Angle = -(float)Math.Atan2(point2.Z - point1.Z, point2.X - point1.X);
            // Distance includes Y. For example, from (0,0,0) to (3,0,4) with ReduceLenght 1 gives
            // Length 4, Angle -atan2(4,3) ≈ -0.93 and a position of (1.5, z, 2).
            Length = Vector3.Distance(point1, point2) - ReduceLenght;
            if(Length < 0)
            {
                Length = 0;
            }
            Vector3 pos = (point1 + point2) / 2;
            Position = new Vector3(pos.X, z, pos.Z);
        }
        protected override void SetPosition()
        {
            Matrix trans = Matrix.CreateTranslation(Position);
            // X uses Length, which the public SetPosition sets without WorldScale, while Y and Z
            // are multiplied by WorldScale.
            Matrix scale = Matrix.CreateScale(Length * Scale.X, Scale.Y * Settings.WorldScale, Scale.Z * Settings.WorldScale);
            Matrix rot = Matrix.CreateRotationY(Angle);
            // Scale, then rotate about Y, then translate: the strip is sized and turned around its
            // local origin before it moves to the midpoint.
            World = scale * rot * trans;
            
        }

        public override void SetEffectParams(Effect effect)
        {
            // The base sets the common parameters first; without a texture, the texture flags stay
            // as the base left them.
            base.SetEffectParams(effect);
            if (this.Texture != null)
            {
                effect.Parameters["Texture"].SetValue(this.Texture);
                effect.Parameters["TextureEnabled"].SetValue(true);
                effect.Parameters["UseTextureAlpha"].SetValue(true);

                effect.Parameters["TextureColor"].SetValue(this.ColorV4);
            }
            effect.Parameters["Texture2Enabled"].SetValue(false);
            effect.Parameters["Texture3Enabled"].SetValue(false);
            // BloomMaskEnabled is written only when Settings.Platform is none of these three
            // names.
            if (Settings.Platform != "ANDROID" && Settings.Platform != "IOS" && Settings.Platform != "TVOS")
            {
                effect.Parameters["BloomMaskEnabled"].SetValue(false);
            }
        }
    }
}
