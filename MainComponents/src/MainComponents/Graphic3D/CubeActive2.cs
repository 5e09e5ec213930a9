/*
 * CubeActive variant that only swaps the geometry builder for CreateUnityCubeTexturedOneFace2;
 * positioning, physics and drawing are inherited.
 */
using Microsoft.Xna.Framework;


namespace MainComponents.Graphic3D
{
  internal class CubeActive2 : CubeActive
  {
    public CubeActive2(Vector3 position, Color color)
      : base(position, color)
    {
    }

    public CubeActive2(Vector3 position, Color color, Vector3 size)
      : base(position, color, size)
    {
    }

    protected override void BuildGeometry() => Object3DManager.CreateUnityCubeTexturedOneFace2(out this.PrimitiveStartIndex, out this.PrimitivesNum, out this.BoundingBoxMin, out this.BoundingBoxMax);
  }
}
