/*
 * Flat quad object whose geometry comes from Object3DManager.CreateUnityPlaneTexturedForBillboard
 * and whose World is rebuilt from Size and Position as scale then translation. Its shader setup
 * layers extra texture state on top of the base lighting parameters.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace MainComponents.Graphic3D
{
  internal class Billboard : BaseObject3D
  {
    public Billboard(Vector3 position, Color color)
      : this(position, color, Vector3.One, (Texture2D) null)
    {
    }

    public Billboard(Vector3 position, Color color, Vector3 size)
      : this(position, color, size, (Texture2D) null)
    {
    }

    public Billboard(Vector3 position, Color color, Vector3 size, Texture2D texture)
      : base(position, color, size)
    {
      this.IsVisible = true;
      this.Texture = texture;
    }

    protected override void SetPosition()
    {
      // Replaces the whole World, unlike the base which writes only translation. In row-vector
      // order scale applies first, so with Size (2,2,2) and Position (1,0,0) a local point
      // (0.5,0,0) becomes (1,0,0) and then (2,0,0).
      Matrix translation = Matrix.CreateTranslation(this.Position);
      Matrix scale = Matrix.CreateScale(this.Size);
      this.World = scale * translation;
    }

    protected override void BuildGeometry() => Object3DManager.CreateUnityPlaneTexturedForBillboard(out this.PrimitiveStartIndex, out this.PrimitivesNum, out this.BoundingBoxMin, out this.BoundingBoxMax);

    public override void SetEffectParams(Effect effect)
    {
      base.SetEffectParams(effect);
      // Runs after the base call so these values win: UseTextureAlpha follows AlphaTexture instead
      // of always being true, and Texture12Blending is sent whenever a second texture exists.
      if (string.Compare(effect.Name, "Effect/Lighting") == 0)
      {
        effect.Parameters["Texture2Enabled"].SetValue(false);
        effect.Parameters["Texture3Enabled"].SetValue(false);
        effect.Parameters["DiffuseColor"].SetValue(this.ColorV4);
        effect.Parameters["AmbientColor"].SetValue(this.AmbientColorV3);
        effect.Parameters["BloomEnabled"].SetValue(this.Bloom);
        effect.Parameters["DirectionalLightEnabled"].SetValue(this.DirectionalLight);
        if (this.Texture != null)
        {
          effect.Parameters["TextureEnabled"].SetValue(true);
          effect.Parameters["UseTextureAlpha"].SetValue(this.AlphaTexture);
          effect.Parameters["TextureColor"].SetValue(this.ColorV4);
          effect.Parameters["Texture"].SetValue(this.Texture);
        }
        if (this.Texture2 != null)
        {
          effect.Parameters["Texture2Enabled"].SetValue(true);
          effect.Parameters["Texture2Color"].SetValue(this.ColorV4);
          effect.Parameters["Texture2"].SetValue(this.Texture2);
          effect.Parameters["Texture12Blending"].SetValue(this.Texture12Blending);
        }
      }
      effect.Parameters["World"].SetValue(this.World);
    }
  }
}
