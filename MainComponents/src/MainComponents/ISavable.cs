/*
 * Writes an object's state out through an XML writer.
 */
using System.Xml;

namespace MainComponents
{
    interface ISavable
    {
        void Save(XmlWriter writer);
    }
}
