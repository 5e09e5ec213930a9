/*
 * Object drawn from the GraphicManager.Cylinder model with a BEPU sphere whose position and
 * orientation follow it. It keeps CubeBackground's scale-rotation-translation World and shader
 * setup and builds no local geometry, so world bounds reduce to Position.
 */
using BEPUphysics.Entities.Prefabs;
using BEPUphysics.Paths.PathFollowing;
using MainComponents.Managers;
using MainComponents.Physics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace MainComponents.Graphic3D
{
  internal class Cylinder : CubeTower
  {
    public Cylinder(Vector3 position, Color color, Vector3 size)
      : base(position, color, size)
    {
      this.Shape = GeometryShape.Shpere;
    }

    public Cylinder(Vector3 position, Color color, Vector3 size, Texture2D texture, Color texture_color)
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
      // PhysicsBox is null during the base constructor, so this returns early there. Besides the
      // target position, the entity's orientation is set from Rotation converted to BEPU's matrix
      // type; Rotate alone does not reach here.
      if (this.PhysicsBox == null)
        return;
      this.PhysicsMover.TargetPosition = new BEPUutilities.Vector3((float) this.Position.X, (float) this.Position.Y, (float) this.Position.Z);
      this.PhysicsMover.Entity.OrientationMatrix = MathConverter.Convert(this.Rotation);
    }

    protected override void BuildGeometry()
    {
    }

    protected override void BuildPhysics()
    {
      // Radius is Size.X alone, and CreatePhysicalObject is not checked, so a body is always
      // created; continuous position updating is turned on for it.
      this.PhysicsBox = (BEPUphysics.Entities.Entity) new Sphere(new BEPUutilities.Vector3((float) this.Position.X, (float) this.Position.Y, (float) this.Position.Z), (float) this.Size.X);
      this.PhysicsMover = new EntityMover(this.PhysicsBox);
      this.PhysicsBox.PositionUpdateMode = BEPUphysics.PositionUpdating.PositionUpdateMode.Continuous;
    }

    public override void Draw(Effect effect)
    {
      base.Draw(effect);
      Object3DManager.SetVB();
    }

    public override void DrawGeometry(Effect effect)
    {
      foreach (ModelMesh mesh in GraphicManager.Cylinder.Meshes)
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
      effect.Parameters["UseTextureAlpha"].SetValue(false);
    }
  }
}
