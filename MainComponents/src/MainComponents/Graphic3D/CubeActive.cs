/*
 * Cube with a physics box, built from the shared one-face cube geometry, whose World holds Size on
 * the diagonal and Position in the translation row.
 */
using Microsoft.Xna.Framework;


namespace MainComponents.Graphic3D
{
  public class CubeActive : BaseObject3D
  {
    public CubeActive(Vector3 position, Color color)
      : base(position, color)
    {
      this.IsVisible = true;
    }

    public CubeActive(Vector3 position, Color color, Vector3 size)
      : base(position, color, size)
    {
      this.IsVisible = true;
    }

    protected override void BuildGeometry() => Object3DManager.CreateUnityCubeTexturedOneFace(out this.PrimitiveStartIndex, out this.PrimitivesNum, out this.BoundingBoxMin, out this.BoundingBoxMax);

    protected override void BuildPhysics() => base.BuildPhysics();

    protected override void SetPosition()
    {
      // Writes only diagonal and translation entries; Size (2,3,4) at (5,0,0) gives diagonal 2,3,4
      // and translation row (5,0,0), other entries keep what World held.
      this.World.M11 = (float) this.Size.X;
      this.World.M22 = (float) this.Size.Y;
      this.World.M33 = (float) this.Size.Z;
      this.World.M41 = (float) this.Position.X;
      this.World.M42 = (float) this.Position.Y;
      this.World.M43 = (float) this.Position.Z;
    }
  }
}
