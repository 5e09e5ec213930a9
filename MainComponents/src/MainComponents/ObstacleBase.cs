/*
 * Base for map obstacles, providing defaults for movement cost (1) and damage (0) that subclasses
 * override, a single-cube geometry, and XML persistence. Save writes the start element, then the
 * parameters, then the end, so subclass overrides of SaveObjectParams call the base first to keep
 * type and position before their own attributes.
 */
using System.Xml;

namespace MainComponents
{
    public abstract class ObstacleBase : BaseObject, ISavable, IClonable
    {
        public bool DrawGround = true;

        public ObstacleBase(Cell cell) : base(cell)
        {
        }
        public ObstacleBase(XmlReader reader)
        {
            // The XML constructor reads only the position here; subclasses parse their own
            // attributes afterwards.
            LoadPos(reader);
        }
        public abstract BaseObject Clone();
        public abstract BaseObject Clone(Cell pos_offset);
        public abstract bool IsGround();
        public virtual float GetStepsToPass(float in_steps, int team)
        {
            return 1f;
        }
        public virtual float GetDamageEnergy(float in_steps, int team)
        {
            return 0f;
        }
        public override void InitializeGeometry()
        {
            Geometry3D = new System.Collections.Generic.List<MainComponents.Graphic3D.BaseObject3D>();
            Geometry3D.Add(new MainComponents.Graphic3D.CubeBackground(Center, Color, Size, true));
            Geometry3DPosOffset.Add(Microsoft.Xna.Framework.Vector3.Zero);
        }
        public override string GetObjectInfo()
        {
            return "";
        }

        public void Save(XmlWriter writer)
        {
            // The order matters: attributes can only be written after the element has been started
            // and before it is closed.
            SaveObjectClass(writer);
            SaveObjectParams(writer);
            SaveObjectClassEnd(writer);
        }
        protected override void SaveObjectClass(XmlWriter writer)
        {
            writer.WriteStartElement("Obstacle", "");
        }
        public override void SaveObjectParams(XmlWriter writer)
        {
            SaveType(writer);
            SavePos(writer);
        }
    }
}
