/*
 * Stretchable plane laid along the segment between two points, with its height axis taken from the
 * camera's up vector. SetPosition(point1, point2) stores the endpoints and assigns Position, whose
 * setter rebuilds World through Rotate.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace MainComponents.Graphic3D
{
  public class CustomAxisBillboard : PlaneStretchable
  {
    private Vector3 Start;
    private Vector3 End;
    private Camera MyCamera;

    public CustomAxisBillboard(Camera camera, Vector3 position, Color color)
      : this(camera, position, color, Vector3.One)
    {
      this.MyCamera = camera;
    }

    public CustomAxisBillboard(Camera camera, Vector3 position, Color color, Vector3 size)
      : this(camera, position, color, size, (Texture2D) null)
    {
      this.MyCamera = camera;
    }

    public CustomAxisBillboard(
      Camera camera,
      Vector3 position,
      Color color,
      Vector3 size,
      Texture2D texture)
      : base(position, color, size, texture)
    {
      this.MyCamera = camera;
      // While the base constructor ran, MyCamera was null, so SetPosition returned without
      // building World; assigning Position again re-runs the setter with the camera set.
      this.Position = position;
    }

    protected override void BuildGeometry() => Object3DManager.CreateUnityPlaneTexturedForBillboard(out this.PrimitiveStartIndex, out this.PrimitivesNum, out this.BoundingBoxMin, out this.BoundingBoxMax);

    private Matrix Rotate(Vector3 point1, Vector3 point2)
    {
      // Points (0,0,0) and (4,0,0) with up (0,1,0) give Right (4,0,0), Backward (0,0,1), Up scaled
      // by Settings.WorldScale and Translation at the midpoint (2,0,0).
      Vector3 forward = point2 - point1;
      float length = forward.Length();
      forward.Normalize();
      Vector3 up = this.MyCamera.Up;
      up.Normalize();
      Vector3 left = Vector3.Cross(forward, up);
      left.Normalize();
      Matrix world = Matrix.Identity;
      Vector3 midpoint = point1 + (point2 - point1) / 2f;
      forward *= length;
      world.Right = forward;
      world.Up = up * (float) Settings.WorldScale;
      world.Backward = left;
      world.Translation = midpoint;
      return world;
    }

    public void SetPosition(Vector3 point1, Vector3 point2)
    {
      // Endpoints must be stored before Position, since the setter reads them; Position and the
      // physics target become point1 while World is centred on the midpoint.
      this.Start = point1;
      this.End = point2;
      this.Position = point1;
    }

    protected override void SetPosition()
    {
      if (this.MyCamera == null)
        return;
      this.World = this.Rotate(this.Start, this.End);
    }

    public override void Draw(Effect effect) => base.Draw(effect);
  }
}
