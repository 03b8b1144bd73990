/*
 * Serializes an OWL property restriction as an rdfs:subClassOf element wrapping an owl:Restriction
 * whose owl:onProperty names the restricted property by rdf:resource. The owning class and the
 * property are held as references and resolved only when ToXml runs. Subclasses add their own
 * restriction content by overriding WriteRestriction.
 */
using System.Xml;

namespace Lanteno.Core
{
    /// <summary>
    /// Basic class from which Owl Restrictions inherit.
    /// Designed to facilitate saving of property restriction components in the Lanteno xml format.
    /// </summary>
    public abstract class OwlRestriction : IXmlNode
    {
        #region Protected Members
        /// <summary>
        /// Both references can be replaced through the properties after construction, since they
        /// are read only at write time.
        /// </summary>
        protected IReference<OwlClass> parent;
        protected IReference<OwlProperty> propRef;
        #endregion Protected Members

        #region Constructors

        /// <summary>
        /// Wraps the given objects in StrongReference so both constructors store the same kind of
        /// field.
        /// </summary>
        public OwlRestriction(OwlClass parent, OwlProperty prop) :
            this(new StrongReference<OwlClass>(parent), new StrongReference<OwlProperty>(prop))
        { }
        public OwlRestriction(IReference<OwlClass> parent, IReference<OwlProperty> propRef)
        {
            this.parent = parent;
            this.propRef = propRef;
        }

        #endregion Constructors

        #region Properties
        public IReference<OwlClass> Parent
        {
            get { return parent; }
            set { parent = value; }
        }
        public IReference<OwlProperty> PropertyReference
        {
            get { return propRef; }
            set { propRef = value; }
        }
        #endregion Properties

        // Open for extension
        protected virtual void WriteRestriction(XmlWriter writer) { }

        #region Lanteno IXmlNode Members

        public void ToXml(XmlWriter writer)
        {
            writer.WriteStartElement("subClassOf", "http://www.w3.org/2000/01/rdf-schema#");
            writer.WriteStartElement("Restriction", "http://www.w3.org/2002/07/owl#");

            OwlClass owlClass = parent.Resolve();
            OwlProperty owlProp = propRef.Resolve();

            writer.WriteStartElement("onProperty", "http://www.w3.org/2002/07/owl#");
            writer.WriteStartAttribute("resource", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");

            // If the property lives in another default namespace, the attribute is prefixed with
            // an entity reference when the class's ontology declares that namespace, else with the
            // property ontology's base namespace string.
            if (owlClass.Ontology.DefaultNamespace != owlProp.Ontology.DefaultNamespace)
            {
                OwlNamespace ns =
                    owlClass.Ontology.Namespaces.GetByValue(owlProp.Ontology.DefaultNamespace);
                if (ns != null)
                    writer.WriteEntityRef(ns.Name);
                else
                    writer.WriteString(owlProp.Ontology.BaseNamespace);
            }
            writer.WriteString(owlProp.ResourceUri);
            writer.WriteEndAttribute();
            writer.WriteEndElement();

            // Subclass content lands inside Restriction, after onProperty is closed.
            WriteRestriction(writer);

            // Closes Restriction, then subClassOf.
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
        #endregion
    }
}
