/*
 * Holds an exact cardinality restriction on a class's property and writes it as an owl:cardinality
 * element whose count is typed as xsd int.
 */
using System.Xml;
namespace Lanteno.Core
{
    public class OwlCardinality : OwlRestriction
    {
        protected int cardinality;

        public OwlCardinality(OwlClass parent, OwlProperty property, int cardinality) : base(parent, property)
        {
            this.cardinality = cardinality;
        }

        public OwlCardinality(IReference<OwlClass> parent, IReference<OwlProperty> property, int cardinality) : base(parent, property)
        {
            this.cardinality = cardinality;
        }

        public int Cardinality
        {
            get { return cardinality; }
        }

        /// <summary>
        /// The datatype attribute is written as an &amp;xsd; entity reference followed by '#' and
        /// the int type name, so the output parses only where that entity is declared; the element
        /// text is the count.
        /// </summary>
        protected override void WriteRestriction(XmlWriter writer)
        {
            writer.WriteStartElement("cardinality", "http://www.w3.org/2002/07/owl#");
            writer.WriteStartAttribute("datatype", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
            writer.WriteEntityRef("xsd");
            writer.WriteString("#" + OwlDatatypeProperty.GetDatatypeName(OwlDatatypeProperty.Datatype.Int));
            writer.WriteEndAttribute();
            writer.WriteValue(cardinality);
            writer.WriteEndElement();
        }
    }
}
