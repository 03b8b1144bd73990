/*
 * Cardinality restriction whose count is a lower bound; it differs from its base only in the
 * element it writes.
 */
using System.Xml;
namespace Lanteno.Core
{
    public class OwlMinCardinality : OwlCardinality
    {
        public OwlMinCardinality(OwlClass parent, OwlProperty property, int cardinality) : base(parent, property, cardinality)
        {
        }

        public OwlMinCardinality(IReference<OwlClass> parent, IReference<OwlProperty> property, int cardinality) : base(parent, property, cardinality)
        {
        }
        
        /// <summary>
        /// Repeats the base writer's layout with the element named minCardinality, instead of
        /// calling it, so a change to the datatype attribute has to be made in all three
        /// restriction classes.
        /// </summary>
        protected override void WriteRestriction(XmlWriter writer)
        {
            writer.WriteStartElement("minCardinality", "http://www.w3.org/2002/07/owl#");
            writer.WriteStartAttribute("datatype", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
            writer.WriteEntityRef("xsd");
            writer.WriteString("#" + OwlDatatypeProperty.GetDatatypeName(OwlDatatypeProperty.Datatype.Int));
            writer.WriteEndAttribute();
            writer.WriteValue(cardinality);
            writer.WriteEndElement();
        }
    }
}
