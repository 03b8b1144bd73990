using System;
using System.Xml;

namespace Lanteno.Core
{
    /// <summary>
    /// Acts as a link between two OWL instances by means of a property.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class OwlPropertyReference<T> : IPersistable, IXmlNode where T : OwlProperty
    {
        #region Members
        /// <summary>
        /// The instance that owns this value, used to decide the namespace of the element name.
        /// </summary>
        protected OwlInstance parent;
        protected IReference<T> prop;
        /// <summary>
        /// Cache of the resolved property; cleared whenever the reference is replaced.
        /// </summary>
        private T propResolved;
        protected long persistId;
        protected bool modified;
        #endregion

        public OwlPropertyReference(T prop)
            : this(new StrongReference<T>(prop))
        {
        }

        public OwlPropertyReference(IReference<T> prop)
        {
            this.prop = prop;
        }

        #region Properties
        /// <summary>
        /// Reference _to_ this property.
        /// </summary>
        public OwlInstance Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
            }
        }

        public IReference<T> PropertyReference
        {
            get
            {
                return prop;
            }
            set
            {
                propResolved = default(T);
                prop = value;
            }
        }

        /// <summary>
        /// Actual property object.
        /// </summary>
        public T Property
        {
            get
            {
                // A null result is not cached, so Resolve is called again on the next access.
                if (propResolved == null)
                {
                    propResolved = prop.Resolve();
                }
                
                return propResolved;
            }
        }
        #endregion

        #region IPersistable Members
        public long ID
        {
            get
            {
                return persistId;
            }
            set
            {
                persistId = value;
            }
        }

        public bool Modified
        {
            get
            {
                return modified;
            }
            set
            {
                modified = value;
            }
        }
        #endregion

        #region IXmlNode Members
        /// <summary>
        /// Writes one element named after the property, carrying a prefix when it comes from
        /// another ontology.
        /// </summary>
        public void ToXml(System.Xml.XmlWriter writer)
        {
            //Find out whether our property is part of a different ontology than we are...
            string name = prop.Uri;
            // Without a parent the plain property Uri is used and the property is never resolved.
            // The plain Uri is also used when the parent or the property has no ontology.
            if (parent != null)
            {
                T ourProperty = Property;
                if (parent.Ontology != null && ourProperty.Ontology != null && parent.Ontology != ourProperty.Ontology && parent.Ontology.DefaultNamespace != ourProperty.Ontology.DefaultNamespace)
                {
                    OwlNamespace ns = parent.Ontology.Namespaces.GetByValue(ourProperty.Ontology.DefaultNamespace);
                    // The prefix is either the namespace name or the base namespace, for example
                    // "foaf:name".
                    name = (ns != null ? ns.Name : ourProperty.Ontology.BaseNamespace) + ":" + ourProperty.Uri;
                }
            }            

            writer.WriteStartElement(name);
            WriteCustomData(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Implement to write specific data about the child element and perhaps the namespace it's in.
        /// </summary>
        /// <param name="writer"></param>
        protected virtual void WriteCustomData(System.Xml.XmlWriter writer)
        {
        }
        #endregion
    }
}
