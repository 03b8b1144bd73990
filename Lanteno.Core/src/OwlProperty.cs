/*
 * Writes an OWL property as RDF/XML: an owl element named after the concrete subclass with rdf:ID
 * set to the local Uri, then an optional rdfs:domain, then whatever the subclass adds through
 * WriteCustomData. WriteScope turns a collection of class references into either one rdf:resource
 * attribute or an owl:unionOf collection, and WriteParent writes rdfs:subPropertyOf the same way
 * for a parent property. Both resolve each reference first and fall back to the raw reference Uri
 * when resolving gives null. A target from another ontology with a different default namespace
 * gets a prefix: an entity reference to the namespace this ontology declares for it, or else the
 * target's base namespace.
 */
using System;
using System.Xml;

namespace Lanteno.Core
{
    /// <summary>
    /// Base class for OWL properties.
    /// </summary>
    public abstract class OwlProperty : OwlObject, IXmlNode
    {
        #region Constants
        /// <summary>
        /// Full OWL URIs for the property characteristics.
        /// </summary>
        public const string FunctionalPropertyUri = "http://www.w3.org/2002/07/owl#FunctionalProperty";
        public const string InverseFunctionalPropertyUri = "http://www.w3.org/2002/07/owl#InverseFunctionalProperty";
        public const string SymmetricPropertyUri = "http://www.w3.org/2002/07/owl#SymmetricProperty";
        public const string TransitivePropertyUri = "http://www.w3.org/2002/07/owl#TransitiveProperty";
        
        /// <summary>
        /// Full OWL URIs for the two property kinds.
        /// </summary>
        public const string ObjectPropertyUri = "http://www.w3.org/2002/07/owl#ObjectProperty";
        public const string DatatypePropertyUri = "http://www.w3.org/2002/07/owl#DatatypeProperty";
        #endregion

        #region Members
        private OwlCollectionClass domain;
        #endregion

        public OwlProperty(string uri)
            : base(uri)
        {
            // The domain starts as an empty collection, so WriteScope can read its Count; a null
            // Domain would fail there.
            domain = new OwlCollectionClass();
        }

        public OwlCollectionClass Domain
        {
            get
            {
                return domain;
            }
            set
            {
                domain = value;
            }
        }

        #region IXmlNode Members

        public void ToXml(System.Xml.XmlWriter writer)
        {
            // Element name comes from the type name, so the owl element matches the concrete
            // subclass.
            writer.WriteStartElement(GetOwlObjectType(),"http://www.w3.org/2002/07/owl#");
            writer.WriteAttributeString("ID","http://www.w3.org/1999/02/22-rdf-syntax-ns#",uri);

            // The domain is written before the custom data, so anything a subclass writes follows
            // rdfs:domain inside the same element.
            WriteScope(writer, "domain", domain);
            
            // Runs while the property element is still open, so subclass output becomes child
            // content; the element is closed only afterwards.
            WriteCustomData(writer);
            writer.WriteEndElement();
        }

        protected void WriteScope(System.Xml.XmlWriter writer, string scopeType, OwlCollectionClass scope)
        {
            // An empty domain or range writes nothing at all.
            if (scope.Count == 0)
                return;

            // The scopeType, such as "domain", becomes the rdfs element name.
            writer.WriteStartElement(scopeType, "http://www.w3.org/2000/01/rdf-schema#");

            // A single class becomes an rdf:resource attribute; several become an owl:unionOf
            // collection.
            if (scope.Count == 1)
            {
                // Resolve may return null; the raw reference Uri is written then.
                OwlClass c=scope[0].Resolve();
                writer.WriteStartAttribute("resource","http://www.w3.org/1999/02/22-rdf-syntax-ns#");
                if (c != null)
                {
                    // A class from another ontology is prefixed with that ontology's entity when
                    // this ontology declares a namespace for it, and with its base namespace
                    // otherwise.
                    if (c.Ontology != this.Ontology && c.Ontology.DefaultNamespace != this.Ontology.DefaultNamespace)
                    {
                        // Looks up the namespace whose value equals the other ontology's default
                        // namespace; with name "foaf" and ResourceUri "#Person" the attribute
                        // becomes "&foaf;#Person".
                        OwlNamespace ns = this.Ontology.Namespaces.GetByValue(c.Ontology.DefaultNamespace);
                        if (ns != null)
                            writer.WriteEntityRef(ns.Name);
                        else
                            writer.WriteString(c.Ontology.BaseNamespace);
                    }

                    // ResourceUri carries the leading '#', so it is appended directly after the
                    // prefix.
                    writer.WriteString(c.ResourceUri);
                }
                else
                    writer.WriteString(scope[0].Uri);
            
                writer.WriteEndAttribute();
            }
            else
            {
                writer.WriteStartElement("Class","http://www.w3.org/2002/07/owl#");
                writer.WriteStartElement("unionOf", "http://www.w3.org/2002/07/owl#");
                // rdf:parseType="Collection" makes the nested owl:Class elements an RDF list.
                writer.WriteAttributeString("parseType", "http://www.w3.org/1999/02/22-rdf-syntax-ns#", "Collection");

                foreach (IReference<OwlClass> r in scope)
                {
                    OwlClass c = r.Resolve();
                    writer.WriteStartElement("Class","http://www.w3.org/2002/07/owl#");

                    // Inside the collection each class is named by rdf:about rather than
                    // rdf:resource.
                    writer.WriteStartAttribute("about","http://www.w3.org/1999/02/22-rdf-syntax-ns#");
                    if (c != null)
                    {
                        // The same cross-ontology prefix rule as for the single-class case.
                        if (c.Ontology != this.Ontology && c.Ontology.DefaultNamespace != this.Ontology.DefaultNamespace)
                        {
                            OwlNamespace ns = this.Ontology.Namespaces.GetByValue(c.Ontology.DefaultNamespace);
                            if (ns != null)
                                writer.WriteEntityRef(ns.Name);
                            else
                                writer.WriteString(c.Ontology.BaseNamespace);
                        }

                        writer.WriteString(c.ResourceUri);
                    }
                    else
                        writer.WriteString(r.Uri);

                    writer.WriteEndAttribute();
                    writer.WriteEndElement();
                }

                // Closes owl:unionOf and then the wrapping owl:Class.
                writer.WriteEndElement();
                writer.WriteEndElement();
            }

            // Closes the rdfs scope element in both branches.
            writer.WriteEndElement();
        }

        /// <summary>
        /// Implement this to write the content of the property (including custom data).
        /// </summary>
        /// <param name="writer"></param>
        protected virtual void WriteCustomData(System.Xml.XmlWriter writer)
        {
        }

        /// <summary>
        /// Writes rdfs:subPropertyOf only when a parent is set; a cross-ontology parent gets its
        /// namespace prefix.
        /// </summary>
        protected virtual void WriteParent<T>( System.Xml.XmlWriter writer, IReference<T> parent) where T : OwlProperty
        {
            // A null parent writes nothing at all.
            if (parent != null)
            {
                writer.WriteStartElement("subPropertyOf","http://www.w3.org/2000/01/rdf-schema#");

                // Resolve may return null; the reference Uri is written in that case.
                OwlProperty prop = parent.Resolve();
                writer.WriteStartAttribute("resource","http://www.w3.org/1999/02/22-rdf-syntax-ns#");
                if (prop != null)
                {
                    // A parent from another ontology with a different default namespace is
                    // prefixed like the classes in WriteScope.
                    if (prop.Ontology != this.Ontology && prop.Ontology.DefaultNamespace != this.Ontology.DefaultNamespace)
                    {
                        OwlNamespace ns = this.Ontology.Namespaces.GetByValue(prop.Ontology.DefaultNamespace);
                        if (ns != null)
                            writer.WriteEntityRef(ns.Name);
                        else
                            writer.WriteString(prop.Ontology.BaseNamespace);
                    }

                    writer.WriteString(prop.ResourceUri);
                }
                else
                    writer.WriteString(parent.Uri);

                // Closes the attribute before the element, the order XmlWriter requires.
                writer.WriteEndAttribute();
                writer.WriteEndElement();
            }
        }
        #endregion
    }
}
