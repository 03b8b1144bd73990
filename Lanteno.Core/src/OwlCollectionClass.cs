/*
 * Represents an anonymous OWL class defined as the union of a list of classes. It holds class
 * references in order, finds them by URI with a linear scan, and writes them as an owl:unionOf
 * collection. Clone gives an independent list that shares the same reference objects.
 */
namespace Lanteno.Core
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Xml;

    public class OwlCollectionClass
        : OwlObject, IXmlNode, IEnumerable<IReference<OwlClass>>, ICloneable
    {
        private List<IReference<OwlClass>> items;

        /// <summary>
        /// Passes an empty URI, so the union has no URI of its own.
        /// </summary>
        public OwlCollectionClass()
            : base(string.Empty)
        {
            this.items = new List<IReference<OwlClass>>();
        }

        public int Count
        {
            get
            {
                return items.Count;
            }
        }

        public IReference<OwlClass> this[int index]
        {
            get
            {
                return items[index];
            }
        }

        public IReference<OwlClass> this[string uri]
        {
            get
            {
                // Linear scan: the first reference with an equal Uri wins, and null means none.
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i].Uri == uri)
                        return items[i];
                }
                return null;
            }
        }

        /// <summary>
        /// No duplicate check: adding a class twice stores it twice, and it is written twice.
        /// </summary>
        public void Add(OwlClass owlClass)
        {
            items.Add(new StrongReference<OwlClass>(owlClass));
        }

        public void Add(IReference<OwlClass> classRef)
        {
            items.Add(classRef);
        }

        /// <summary>
        /// Removes at most one entry, the first match.
        /// </summary>
        public void Remove(string uri)
        {
            IReference<OwlClass> classRef = this[uri];

            if (classRef != null)
                items.Remove(classRef);
        }

        public void Remove(IReference<OwlClass> classRef)
        {
            items.Remove(classRef);
        }

        #region IEnumerable<IReference<OwlClass>> Members

        public IEnumerator<IReference<OwlClass>> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }

        #endregion

        #region IXmlNode Members

        /// <summary>
        /// Writes owl:Class wrapping owl:unionOf with rdf:parseType Collection, one reference
        /// element per item in list order. Every item must resolve, because its CreateReference is
        /// called directly.
        /// </summary>
        public void ToXml(XmlWriter writer)
        {
            writer.WriteStartElement("Class", "http://www.w3.org/2002/07/owl#");

            writer.WriteStartElement("unionOf", "http://www.w3.org/2002/07/owl#");
            writer.WriteAttributeString("parseType", "http://www.w3.org/1999/02/22-rdf-syntax-ns#", "Collection");

            foreach (IReference<OwlClass> item in items)
            {
                OwlObjectReference owlRef = item.Resolve().CreateReference();

                owlRef.ToXml(writer);
            }

            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// The clone starts with an empty URI like any new instance. Its list is a separate copy
        /// holding the same reference objects, so adding or removing on one side does not affect
        /// the other.
        /// </summary>
        public object Clone()
        {
            OwlCollectionClass cloned = new OwlCollectionClass();

            //Doesn't need deep clone
            cloned.items = new List<IReference<OwlClass>>(items);

            return cloned;
        }

        #endregion
    }
}
