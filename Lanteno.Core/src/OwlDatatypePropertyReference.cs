/*
 * Pairs a datatype property with one literal value of an instance and writes it as an
 * rdf:datatype-typed text node inside the element opened by OwlPropertyReference.ToXml. The
 * property is held either weakly, looked up in an ontology by id, or strongly as an object. Both
 * forms pass through the IReference constructor.
 */
using System;
using System.Xml;

namespace Lanteno.Core
{
    public class OwlDatatypePropertyReference : OwlPropertyReference<OwlDatatypeProperty>, ICloneable
    {
        #region Members
        private string value;
        #endregion

        public OwlDatatypePropertyReference(Ontology o, string propId,string value)
            : this(new WeakReference<OwlDatatypeProperty>(o,propId),value)
        {
        }

        public OwlDatatypePropertyReference(OwlDatatypeProperty prop, string value)
            : this(new StrongReference<OwlDatatypeProperty>(prop),value)
        {
        }

        public OwlDatatypePropertyReference(IReference<OwlDatatypeProperty> prop, string value)
            : base(prop)
        {
            this.value = value;
        }

        public string Value
        {
            get
            {
                return value;
            }
            set
            {
                // Only a real change marks the reference modified. Assigning an equal string
                // leaves the flag as it was.
                if (this.value != value)
                    modified = true;

                this.value = value;
            }
        }

        #region IXmlNode Members
        protected override void WriteCustomData(System.Xml.XmlWriter writer)
        {
            // The property must be resolved here to get its DatatypeName. The attribute is written
            // before the text value because attributes cannot follow content.
            OwlDatatypeProperty prop = this.Property;

            writer.WriteStartAttribute("datatype", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
            writer.WriteEntityRef("xsd");
            writer.WriteString("#"+prop.DatatypeName);
            writer.WriteEndAttribute();

            writer.WriteValue(this.value);
        }
        #endregion

        #region Object Members
        public override string ToString()
        {
            return string.Format("DatatypeReference - {0} - {1}",PropertyReference.Uri,value);
        }
        #endregion


        #region ICloneable Members
        public object Clone()
        {
            // The clone shares this IReference and parent but starts with ID 0 and Modified false,
            // since the constructor sets neither.
            OwlDatatypePropertyReference reference = new OwlDatatypePropertyReference(PropertyReference, value);
            reference.Parent = this.Parent;
            return reference;
        }
        #endregion
    }
}
