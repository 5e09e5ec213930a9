/*
 * Cube drawn from the GraphicManager.GroundCube model, with an optional physics box, up to two
 * tinted textures, a Y-axis rotation and an optional bloom mask. World is rebuilt as scale, then
 * rotation, then translation whenever Position or Size is assigned or Rotate is called.
 * SetEffectParams writes the whole lighting-effect state itself rather than calling the base, and
 * Draw calls Object3DManager.SetVB after the model draw.
 */
using BEPUphysics.Entities.Prefabs;
using BEPUphysics.Paths.PathFollowing;
using MainComponents.Managers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace MainComponents.Graphic3D
{
  public class CubeBackground : BaseObject3D
  {
    public bool EnableTexture;
    public bool EnableTexture2;
    /// <summary>
    /// Tint sent as TextureColor with the first texture, separate from the diffuse Color; the V4
    /// fields hold the vector forms passed to the effect.
    /// </summary>
    private Color TextureColor;
    private Color Texture2Color;
    private Vector4 TextureColorV4;
    private Vector4 Texture2ColorV4;
    /// <summary>
    /// Initialized before the base constructor runs, so the SetPosition calls made from it already
    /// multiply by an identity rotation.
    /// </summary>
    protected Matrix Rotation = Matrix.Identity;
    public Vector2 TexXRange = new Vector2(0.0f, 1f);
    public Vector2 TexYRange = new Vector2(0.0f, 1f);

    /// <summary>
    /// Leaves IsVisible false, so the object is not drawn until it is set; the three-argument
    /// CubeTower, Cloud and Cylinder constructors come through here too.
    /// </summary>
    public CubeBackground(
      Vector3 position,
      Color color,
      Vector3 size,
      bool create_physical_object = true)
      : base(position, color, size, create_physical_object)
    {
      this.EnableTexture = false;
      this.EnableTexture2 = false;
      this.AmbientColor = Color.Black;
    }

    public CubeBackground(
      Vector3 position,
      Color color,
      Vector3 size,
      Texture2D texture,
      Color texture_color,
      bool create_physical_object = true)
      : base(position, color, size, create_physical_object)
    {
      this.IsVisible = true;
      this.EnableTexture = false;
      this.EnableTexture2 = false;
      this.Texture = texture;
      this.TextureColor = texture_color;
      this.TextureColorV4 = texture_color.ToVector4();
      this.AmbientColor = Color.Black;
      if (texture == null)
        return;
      this.EnableTexture = true;
    }

    /// <summary>
    /// Always requests a physics box, since it passes no create_physical_object flag.
    /// </summary>
    public CubeBackground(
      Vector3 position,
      Color color,
      Vector3 size,
      Texture2D texture,
      Color texture_color,
      Texture2D texture2,
      Color texture_color2)
      : base(position, color, size)
    {
      this.IsVisible = true;
      this.EnableTexture = false;
      this.EnableTexture2 = false;
      this.Texture = texture;
      this.Texture2 = texture2;
      this.TextureColor = texture_color;
      this.TextureColorV4 = texture_color.ToVector4();
      this.Texture2Color = texture_color2;
      this.Texture2ColorV4 = texture_color2.ToVector4();
      this.AmbientColor = Color.Black;
      if (texture != null)
        this.EnableTexture = true;
      if (texture2 == null)
        return;
      this.EnableTexture2 = true;
    }

    protected override void BuildGeometry() => Object3DManager.CreateUnityCubeTexturedOneFace(out this.PrimitiveStartIndex, out this.PrimitivesNum, out this.BoundingBoxMin, out this.BoundingBoxMax);

    protected override void BuildPhysics()
    {
      if (!this.CreatePhysicalObject)
        return;
      this.PhysicsBox = (BEPUphysics.Entities.Entity) new Box(new BEPUutilities.Vector3((float) this.Position.X, (float) this.Position.Y, (float) this.Position.Z), (float) this.Size.X, (float) this.Size.Y, (float) this.Size.Z);
      this.PhysicsMover = new EntityMover(this.PhysicsBox);
    }

    public virtual void Rotate(float angle_radians)
    {
      // Replaces rather than accumulates rotation and refreshes only World: the physics target and
      // world bounds wait for the next Position or Size assignment.
      this.Rotation = Matrix.CreateRotationY(angle_radians);
      this.SetPosition();
    }

    protected override void SetPosition()
    {
      Matrix translation = Matrix.CreateTranslation(this.Position);
      Matrix scale = Matrix.CreateScale(this.Size);
      // With Size (2,1,1), a 90 degree Y rotation and Position (0,0,10), local (0.5,0,0) becomes
      // (1,0,0), then (0,0,-1), then (0,0,9).
      this.World = scale * this.Rotation * translation;
    }

    public override void SetEffectParams(Effect effect)
    {
      // Every flag the lighting effect reads is set here because values persist between objects;
      // TextureEnabled follows EnableTexture, while UseTextureAlpha turns on for any non-null
      // Texture.
      if (string.Compare(effect.Name, "Effect/Lighting") == 0)
      {
        effect.Parameters["DiffuseColor"].SetValue(this.ColorV4);
        effect.Parameters["AmbientColor"].SetValue(this.AmbientColorV3);
        effect.Parameters["BloomEnabled"].SetValue(this.Bloom);
        effect.Parameters["UseTextureAlpha"].SetValue(false);
        effect.Parameters["AttenuationEnabled"].SetValue(false);
        effect.Parameters["DirectionalLightEnabled"].SetValue(this.DirectionalLight);
        effect.Parameters["SpecularLightEnabled"].SetValue(false);
        effect.Parameters["PointLightEnabled"].SetValue(false);
        effect.Parameters["TextureEnabled"].SetValue(this.EnableTexture);
        effect.Parameters["Texture2Enabled"].SetValue(false);
        effect.Parameters["Texture3Enabled"].SetValue(false);
        // BloomMaskEnabled is written only when Settings.Platform is not ANDROID, IOS or TVOS.
        if (Settings.Platform != "ANDROID" && Settings.Platform != "IOS" && Settings.Platform != "TVOS")
          effect.Parameters["BloomMaskEnabled"].SetValue(false);
        effect.Parameters["TexXRange"].SetValue(this.TexXRange);
        effect.Parameters["TexYRange"].SetValue(this.TexYRange);
        Texture texture = this.Texture;
        if (texture != null)
        {
          effect.Parameters["UseTextureAlpha"].SetValue(true);
          effect.Parameters["TextureColor"].SetValue(this.TextureColorV4);
          effect.Parameters["Texture"].SetValue(texture);
        }
        effect.Parameters["Texture2Enabled"].SetValue(this.EnableTexture2);
        if (this.Texture2 != null)
        {
          effect.Parameters["Texture2Color"].SetValue(this.Texture2ColorV4);
          effect.Parameters["Texture2"].SetValue(this.Texture2);
          effect.Parameters["Texture12Blending"].SetValue(this.Texture12Blending);
        }
        effect.Parameters["Texture3Enabled"].SetValue(false);
        // A bloom mask replaces plain bloom: BloomEnabled goes off and, off the three mobile
        // platforms, the mask is bound; on those platforms Bloom with TextureBloom leaves bloom
        // fully off.
        if (this.Bloom && this.TextureBloom != null)
        {
          effect.Parameters["BloomEnabled"].SetValue(false);
          if (Settings.Platform != "ANDROID" && Settings.Platform != "IOS" && Settings.Platform != "TVOS")
          {
            effect.Parameters["BloomMaskEnabled"].SetValue(true);
            effect.Parameters["BloomMaskTexture"].SetValue(this.TextureBloom);
          }
        }
      }
      effect.Parameters["World"].SetValue(this.World);
    }

    public override void Draw(Effect effect)
    {
      base.Draw(effect);
      Object3DManager.SetVB();
    }

    public override void DrawGeometry(Effect effect)
    {
      // The model is drawn instead of the primitive range, though world bounds still come from the
      // local corners BuildGeometry set.
      foreach (ModelMesh mesh in GraphicManager.GroundCube.Meshes)
      {
        foreach (ModelMeshPart meshPart in mesh.MeshParts)
          meshPart.Effect = effect;
        mesh.Draw();
      }
    }
  }
}
