/*
 * Sphere-shaped object drawn from the GraphicManager.Cloud model, reusing CubeBackground's
 * scale-rotation-translation World and shader setup while building no local geometry and no
 * physics body.
 */
using MainComponents.Managers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace MainComponents.Graphic3D
{
  internal class Cloud : CubeTower
  {
    public Cloud(Vector3 position, Color color, Vector3 size)
      : base(position, color, size)
    {
      this.Shape = GeometryShape.Shpere;
    }

    public Cloud(Vector3 position, Color color, Vector3 size, Texture2D texture, Color texture_color)
      : base(position, color, size, texture, texture_color)
    {
      this.Shape = GeometryShape.Shpere;
    }

    protected override void SetPosition()
    {
      Matrix translation = Matrix.CreateTranslation(this.Position);
      Matrix scale = Matrix.CreateScale(this.Size);
      this.World = scale * this.Rotation * translation;
    }

    protected override void SetPositionPhysics()
    {
      base.SetPositionPhysics();
    }

    /// <summary>
    /// Empty, so local corners stay zero and the world bounds collapse to Position.
    /// </summary>
    protected override void BuildGeometry()
    {
    }

    /// <summary>
    /// No entity is created, so unless PhysicsBox is assigned elsewhere SetPositionPhysics returns
    /// early.
    /// </summary>
    protected override void BuildPhysics()
    {
    }

    public override void Draw(Effect effect)
    {
      base.Draw(effect);
      // mesh.Draw binds the model's own buffers; SetVB runs afterwards, even when the object was
      // invisible.
      Object3DManager.SetVB();
    }

    public override void DrawGeometry(Effect effect)
    {
      foreach (ModelMesh mesh in GraphicManager.Cloud.Meshes)
      {
        foreach (ModelMeshPart meshPart in mesh.MeshParts)
          meshPart.Effect = effect;
        mesh.Draw();
      }
    }

    public override void SetEffectParams(Effect effect)
    {
      base.SetEffectParams(effect);
      if (string.Compare(effect.Name, "Effect/Lighting") != 0)
        return;
      // Forces texture alpha off even when a texture turned it on in the base call.
      effect.Parameters["UseTextureAlpha"].SetValue(false);
    }
  }
}
