/*
 * Contract for objects that write themselves to an XmlWriter.
 */
namespace Lanteno.Core
{
    using System.Xml;

    public interface IXmlNode
    {
        void ToXml(XmlWriter writer);
    }
}
