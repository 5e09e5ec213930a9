/*
 * CubeBackground variant with no local geometry, so its local corners stay zero and its world
 * bounds reduce to Position; it still draws the GroundCube model and keeps the inherited physics
 * and shader setup.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace MainComponents.Graphic3D
{
  public class CubeTower : CubeBackground
  {
    public CubeTower(Vector3 position, Color color, Vector3 size)
      : base(position, color, size)
    {
      this.AmbientColor = Color.Black;
    }

    public CubeTower(Vector3 position, Color color, Vector3 size, Texture2D texture, Color texture_color)
      : base(position, color, size, texture, texture_color)
    {
      this.AmbientColor = Color.Black;
    }

    protected override void BuildGeometry()
    {
    }

    protected override void SetPosition()
    {
      Matrix translation = Matrix.CreateTranslation(this.Position);
      Matrix scale = Matrix.CreateScale(this.Size);
      this.World = scale * this.Rotation * translation;
    }

    public override void SetEffectParams(Effect effect) => base.SetEffectParams(effect);
  }
}
