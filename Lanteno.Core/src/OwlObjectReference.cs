/*
 * Writes a single empty element that names an OWL object. The element name is the object's
 * GetOwlObjectType in the OWL namespace, and rdf:about holds its ResourceUri. OwlCollectionClass
 * uses these for union members.
 */
namespace Lanteno.Core
{
    using System.Xml;

    public class OwlObjectReference : IXmlNode
    {
        private OwlObject referenced;
        private bool fullyQualified;

        public OwlObjectReference(OwlObject referenced): this(referenced, false)
        { }

        public OwlObjectReference(OwlObject referenced, bool fullyQualified)
        {
            this.referenced = referenced;
            this.fullyQualified = fullyQualified;
        }

        #region IXmlNode Members

        public void ToXml(XmlWriter writer)
        {
            writer.WriteStartElement(referenced.GetOwlObjectType(), "http://www.w3.org/2002/07/owl#");

            // Plain concatenation: BaseNamespace "ns#" and ResourceUri "Dog" give "ns#Dog". The
            // ontology is read only when fully qualified.
            writer.WriteAttributeString(
                "about", 
                "http://www.w3.org/1999/02/22-rdf-syntax-ns#",
                fullyQualified ? referenced.Ontology.BaseNamespace + referenced.ResourceUri : referenced.ResourceUri);
            
            writer.WriteEndElement();
        }

        #endregion
    }

}
