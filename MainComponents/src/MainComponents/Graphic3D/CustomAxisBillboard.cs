using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace MainComponents.Graphic3D
{
  /// <summary>
  /// A plane stretched between two points. Its length is the distance between them, and it is
  /// oriented by the camera's up vector.
  /// </summary>
  public class CustomAxisBillboard : PlaneStretchable
  {
    private Vector3 Start;
    private Vector3 End;
    private Camera MyCamera;

    public CustomAxisBillboard(Camera camera, Vector3 position, Color color)
      : this(camera, position, color, Vector3.One)
    {
      // Already assigned by the chained constructor.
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
      // Set again here because the first Position assignment ran inside the base constructor,
      // before MyCamera was set. At that time SetPosition returned early and World stayed
      // unchanged.
      this.Position = position;
    }

    protected override void BuildGeometry() => Object3DManager.CreateUnityPlaneTexturedForBillboard(out this.PrimitiveStartIndex, out this.PrimitivesNum, out this.BoundingBoxMin, out this.BoundingBoxMax);

    private Matrix Rotate(Vector3 point1, Vector3 point2)
    {
      // The inverse view-projection and the vector toward it are computed but then overwritten by
      // the cross product below.
      Matrix matrix = Matrix.Invert(this.MyCamera.View * this.MyCamera.Projection);
      Vector3 translation = matrix.Translation;
      Vector3 forward;
      Vector3 left;
      Vector3 up;
      forward = point2 - point1;
      float length = forward.Length();
      forward.Normalize();
      left = translation - point1;
      left.Normalize();
      up = this.MyCamera.Up;
      up.Normalize();
      // If forward is parallel to the camera's up vector, the cross product is zero and
      // normalizing it gives NaN.
      left = Vector3.Cross(forward, up);
      left.Normalize();
      Matrix identity = Matrix.Identity;
      Vector3 vector3;
      vector3 = new Vector3();
      vector3 = point2 - point1;
      // The plane is centred at the midpoint. For example, points (0,0,0) and (4,0,0) give a
      // centre of (2,0,0) and a length of 4.
      vector3 = point1 + vector3 / 2f;
      forward *= length;
      identity.Right = forward;
      // The height comes from Settings.WorldScale, not from Size.
      identity.Up = up * (float) Settings.WorldScale;
      identity.Backward = left;
      identity.Translation = vector3;
      return identity;
    }

    public void SetPosition(Vector3 point1, Vector3 point2)
    {
      this.Start = point1;
      this.End = point2;
      // The setter rebuilds World from Start and End. It also moves the physics target to the
      // first point, not the midpoint.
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
