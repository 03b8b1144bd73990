/*
 * Models an OWL class as a node in a class tree and writes it as RDF/XML. Each class holds an
 * upward reference to its parent and a SubsetCollection of subclass references. Adding a subclass
 * through that collection also resets the child's Parent, so the two directions stay in step as
 * long as changes go through the collection rather than the Parent setter. Disjoint and equivalent
 * classes are plain reference lists, and restrictions are held as objects. ToXml resolves each
 * reference while writing and, for classes from another ontology, prefixes the resource with an
 * entity or a base namespace.
 */
namespace Lanteno.Core
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Xml;
    
    public class OwlClass : OwlObject, IXmlNode, ISubset<OwlClass>, IReferenceable
    {
        /// <summary>
        /// Keeps a list of subclass references for one owning class and can rebind each added child
        /// to that owner. Entries match by the Equals of the reference type, since List.Contains
        /// and List.Remove are used.
        /// </summary>
        public class SubclassCollection : IEnumerable<IReference<OwlClass>>
        {
            private OwlClass parent;
            private List<IReference<OwlClass>> subClasses;

            public SubclassCollection(OwlClass parent)
            {
                this.parent = parent;
                this.subClasses = new List<IReference<OwlClass>>();
            }

            public void Add(OwlClass subClass)
            {
                // Each call creates a new wrapper, so duplicate detection in the overload below
                // depends on how StrongReference defines Equals.
                Add(new StrongReference<OwlClass>(subClass));
            }

            public void Add(IReference<OwlClass> subClass)
            {
                Add(subClass, true);
            }

            /// <summary>
            /// With bindParent false the reference is only recorded and the child is left
            /// untouched. With true, the child is taken out of any other parent's collection and
            /// its Parent is pointed at the owner. A duplicate returns before either step.
            /// </summary>
            public void Add(IReference<OwlClass> subClass, bool bindParent)
            {
                if (subClasses.Contains(subClass))
                    return;

                subClasses.Add(subClass);

                if (bindParent)
                {
                    OwlClass sub = subClass.Resolve();

                    if (sub.Parent != null)
                    {
                        OwlClass oldParent = sub.Parent.Resolve();
                        // The child is removed from the old parent's collection before Parent is
                        // set below, because that Remove clears Parent; in the other order the new
                        // link would be wiped.
                        if (oldParent != null && oldParent != parent)
                            oldParent.Subclasses.Remove(subClass);
                    }

                    // A null owner leaves the child with no parent.
                    sub.Parent = parent != null ? new StrongReference<OwlClass>(parent) : null;
                }
            }

            /// <summary>
            /// Clears the child's Parent even if the reference was not in the list; the reference
            /// must resolve to a class.
            /// </summary>
            public void Remove(IReference<OwlClass> subClass)
            {
                subClasses.Remove(subClass);
                subClass.Resolve().Parent = null;
            }

            public int Count
            {
                get { return subClasses.Count; }
            }
            
            public IReference<OwlClass> this[int index]
            {
                get
                {
                    return subClasses[index];
                }
                // Replaces an entry without the duplicate check or parent binding that Add
                // performs.
                set
                {
                    subClasses[index] = value;
                }
            }

            #region IEnumerable<IReference<OwlClass>> Members

            public IEnumerator<IReference<OwlClass>> GetEnumerator()
            {
                return ((IEnumerable<IReference<OwlClass>>)subClasses).GetEnumerator();
            }

            #endregion

            #region IEnumerable Members

            IEnumerator IEnumerable.GetEnumerator()
            {
                return ((IEnumerable<IReference<OwlClass>>)subClasses).GetEnumerator();
            }

            #endregion
        }

        public const string StandardUri = "http://www.w3.org/2002/07/owl#Class";

        /// <summary>
        /// Upward link, set by the constructors, by the Parent setter and by a SubsetCollection
        /// that adopts this class.
        /// </summary>
        private IReference<OwlClass> parent;

        /// <summary>
        /// Downward links, owned by this class, which every Add binds as the child's parent.
        /// </summary>
        private SubsetCollection<OwlClass> subClasses;
        List<IReference<OwlClass>> disjoints;
        List<IReference<OwlClass>> equivalents;
        /// <summary>
        /// Restrictions are held as objects and written inline after the class references.
        /// </summary>
        List<OwlRestriction> restrictions;
        
        public OwlClass(): this(string.Empty)
        { }

        public OwlClass(string uri): this(uri, string.Empty)
        { }

        public OwlClass(string uri, string label): base(uri)
        {
            this.label = label;
            InitCollections();
        }

        public OwlClass(string uri, OwlClass parent): this(uri, string.Empty, parent)
        { }

        public OwlClass(string uri, string label, OwlClass parent): this(uri, label, new StrongReference<OwlClass>(parent))
        { }

        /// <summary>
        /// The parent field is set before joining the parent's subclass list. When Add below
        /// resolves this class, it finds that same parent and removes it from nowhere. It then
        /// replaces the given reference with a new strong reference to the parent.
        /// </summary>
        public OwlClass(string uri, string label, IReference<OwlClass> parent): base(uri)
        {
            this.label = label;
            this.parent = parent;

            InitCollections();

            // Only a strong reference registers this class in the parent's subclass list; any
            // other reference kind keeps just the upward link. If the parent already holds a
            // subclass with the same Uri, that Add returns and nothing else changes.
            if (parent != null && parent is StrongReference<OwlClass>)
                parent.Resolve().Subclasses.Add(this);
        }

        /// <summary>
        /// Every constructor reaches this, so none of the four collections is null after
        /// construction.
        /// </summary>
        private void InitCollections()
        {
            subClasses = new SubsetCollection<OwlClass>(this);
            disjoints = new List<IReference<OwlClass>>();
            equivalents = new List<IReference<OwlClass>>();
            restrictions = new List<OwlRestriction>();
        }

        public IReference<OwlClass> Parent
        {
            get { return parent; }
            // Plain assignment that updates neither the old nor the new parent's subclass list.
            // Moving a class through a parent's Subclasses keeps both sides in step.
            set { parent = value; }
        }

        /// <summary>
        /// Same object as Subclasses, exposed through the ISubset contract.
        /// </summary>
        public ISubsetCollection<OwlClass> Submembers
        {
            get { return subClasses; }
        }

        public SubsetCollection<OwlClass> Subclasses
        {
            get { return subClasses; }
        }

        public List<IReference<OwlClass>> Disjoints
        {
            // Returned directly, so callers change the list in place; SetAllSubclassesDisjoint
            // clears it on each descendant.
            get { return disjoints; }
        }

        public List<IReference<OwlClass>> Equivalents
        {
            get { return equivalents; }
        }

        public List<OwlRestriction> Restrictions
        {
            get { return restrictions; }
        }

        /// <summary>
        /// First clears and rebuilds the disjoint lists at every lower level, then makes each
        /// direct subclass disjoint with each of its siblings. For subclasses A, B and C, A gets B
        /// and C, B gets A and C, and C gets A and B: six entries, n·(n-1) in general. A single
        /// subclass gets none. Because the lists are cleared first, a repeated call adds no
        /// duplicates, but any other disjoints of a subclass are lost. This class's own Disjoints
        /// list is left as it is.
        /// </summary>
        public void SetAllSubclassesDisjoint()
        {
            for (int i = 0; i < subClasses.Count; i++)
            {
                OwlClass owlClass = subClasses[i].Resolve();
                owlClass.Disjoints.Clear();
                owlClass.SetAllSubclassesDisjoint();
            }
            
            //All subclasses are disjoint.
            for (int i = 0; i < subClasses.Count; i++)
            {
                for (int j = 0; j < subClasses.Count; j++)
                {
                    if (i != j)
                        subClasses[i].Resolve().Disjoints.Add(subClasses[j]);
                }

             }            
        }

        /// <summary>
        /// Clears the disjoint lists of all descendants at every depth, but not this class's own.
        /// </summary>
        public void UnsetAllSubclassesDisjoint()
        {
            for (int i = 0; i < subClasses.Count; i++)
            {
                OwlClass owlClass = subClasses[i].Resolve();
                owlClass.Disjoints.Clear();
                owlClass.UnsetAllSubclassesDisjoint();
            }
        }

        public override string ToString()
        {
            // For uri "Animal" this gives "Animal class".
            return string.Format("{0} class", uri);
        }

        #region IXmlNode Members

        /// <summary>
        /// Writes one owl:Class element in this order: rdf:ID when the URI is non-empty, an English
        /// rdfs:label, then the subClassOf, disjointWith and equivalentClass entries, then
        /// restrictions, and last whatever a derived class adds in WriteCustomData.
        /// </summary>
        public void ToXml(XmlWriter writer)
        {
            writer.WriteStartElement("Class", "http://www.w3.org/2002/07/owl#");

            if (!string.IsNullOrEmpty(uri))
                writer.WriteAttributeString("ID", "http://www.w3.org/1999/02/22-rdf-syntax-ns#", uri);

            if (!string.IsNullOrEmpty(label))
            {
                writer.WriteStartElement("label", "http://www.w3.org/2000/01/rdf-schema#");
                writer.WriteAttributeString("xml:lang", "en");
                writer.WriteValue(label);
                writer.WriteEndElement();
            }

            //subClassOf
            if (parent != null)
            {
                writer.WriteStartElement("subClassOf", "http://www.w3.org/2000/01/rdf-schema#");

                OwlClass parentClass = parent.Resolve();

                // When the parent lives in another ontology, the resource is written as an entity
                // reference to a matching namespace name, or otherwise as that ontology's base
                // namespace, followed by ResourceUri. Both classes need an Ontology here unless they
                // share one.
                writer.WriteStartAttribute("resource", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
                // A reference that does not resolve falls back to its own Uri, written as is.
                if (parentClass != null)
                {
                    if (parentClass.Ontology != this.Ontology && parentClass.Ontology.DefaultNamespace != this.Ontology.DefaultNamespace)
                    {
                        OwlNamespace ns = this.Ontology.Namespaces.GetByValue(parentClass.Ontology.DefaultNamespace);

                        if (ns != null)
                            writer.WriteEntityRef(ns.Name);
                        else
                            writer.WriteString(parentClass.Ontology.BaseNamespace);
                    }
                    // ResourceUri follows in every case where the class resolves, after the prefix
                    // if one was written.
                    writer.WriteString(parentClass.ResourceUri);
                }
                else
                    writer.WriteString(parent.Uri);
                writer.WriteEndAttribute();
                
                writer.WriteEndElement();
            }

            // Each disjoint class gets an owl:disjointWith element whose rdf:resource follows the
            // same rules as subClassOf above.
            foreach (IReference<OwlClass> disjoint in disjoints)
            {
                writer.WriteStartElement("disjointWith", "http://www.w3.org/2002/07/owl#");

                OwlClass disjointClass = disjoint.Resolve();

                writer.WriteStartAttribute("resource", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
                if (disjointClass != null) 
                {
                    if (disjointClass.Ontology != this.Ontology && disjointClass.Ontology.DefaultNamespace != this.Ontology.DefaultNamespace)
                    {
                        OwlNamespace ns = this.Ontology.Namespaces.GetByValue(disjointClass.Ontology.DefaultNamespace);

                        if (ns != null)
                            writer.WriteEntityRef(ns.Name);
                        else
                            writer.WriteString(disjointClass.Ontology.BaseNamespace);
                    }
                    writer.WriteString(disjointClass.ResourceUri);
                }
                else
                    writer.WriteString(disjoint.Uri);
                writer.WriteEndAttribute();

                writer.WriteEndElement();
            }

            // Each equivalent class gets an owl:equivalentClass element whose rdf:resource is
            // built the same way.
            foreach (IReference<OwlClass> equivalent in equivalents)
            {
                writer.WriteStartElement("equivalentClass", "http://www.w3.org/2002/07/owl#");

                OwlClass equivalentClass = equivalent.Resolve();

                writer.WriteStartAttribute("resource", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
                if (equivalentClass != null)
                {
                    if (equivalentClass.Ontology != this.Ontology && equivalentClass.Ontology.DefaultNamespace != this.Ontology.DefaultNamespace)
                    {
                        OwlNamespace ns = this.Ontology.Namespaces.GetByValue(equivalentClass.Ontology.DefaultNamespace);

                        if (ns != null)
                            writer.WriteEntityRef(ns.Name);
                        else
                            writer.WriteString(equivalentClass.Ontology.BaseNamespace);
                    }
                    writer.WriteString(equivalentClass.ResourceUri);
                }
                else
                    writer.WriteString(equivalent.Uri);
                writer.WriteEndAttribute();

                writer.WriteEndElement();
            }

            foreach (OwlRestriction restriction in restrictions)
                restriction.ToXml(writer);

            // Comes after restrictions and before the closing tag, so extra children land inside
            // owl:Class.
            WriteCustomData(writer);

            writer.WriteEndElement();
        }

        #endregion

        /// <summary>
        /// Empty by default. An override must leave the writer at the same element depth, because
        /// ToXml closes owl:Class right after.
        /// </summary>
        protected virtual void WriteCustomData(XmlWriter writer)
        { }

    }

}
