/*
 * Describes an OWL object property, one whose values are instances rather than literals. Range
 * starts as an empty class collection. Flags for functional, inverse functional, symmetric and
 * transitive sit beside an optional inverse link. MakeInverse builds a second property of the same
 * runtime type with domain and range swapped, and links the two properties both ways.
 * WriteCustomData writes the range, inverseOf, one rdf:type per set flag and then the parent, and
 * the MakeReference overloads tie this property to a target instance.
 */
using System;
using System.Xml;

namespace Lanteno.Core
{
    /// <summary>
    /// Expression of a relation between two objects.
    /// </summary>
    public class OwlObjectProperty : OwlProperty, ISubset<OwlObjectProperty>, IReferenceable
    {
        #region Members
        private IReference<OwlObjectProperty> parent;
        /// <summary>
        /// Created with this property as owner, and returned by both Submembers and Subproperties.
        /// </summary>
        private SubsetCollection<OwlObjectProperty> subProperties;
        /// <summary>
        /// Starts as an empty OwlCollectionClass. MakeInverse clones it to become the domain of the
        /// inverse.
        /// </summary>
        private OwlCollectionClass range;
        private OwlObjectProperty inverse;
        private bool isFunctional;
        private bool isInverseFunctional;
        private bool isSymmetric;
        private bool isTransitive;
        #endregion

        public OwlObjectProperty(string uri)
            : base(uri)
        {
            subProperties = new SubsetCollection<OwlObjectProperty>(this);
            range = new OwlCollectionClass();
        }

        /// <summary>
        /// Super-property link, written by WriteParent at the end of WriteCustomData.
        /// </summary>
        public IReference<OwlObjectProperty> Parent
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

        #region ISubset<OwlObjectProperty> Members
        public ISubsetCollection<OwlObjectProperty> Submembers
        {
            get
            {
                return subProperties;
            }
        }
        #endregion

        #region Properties
        public SubsetCollection<OwlObjectProperty> Subproperties
        {
            get
            {
                return subProperties;
            }
        }

        public OwlCollectionClass Range
        {
            get
            {
                return range;
            }
            set
            {
                range = value;
            }
        }

        public OwlObjectProperty Inverse
        {
            get
            {
                return inverse;
            }
            set
            {
                inverse = value;
            }
        }

        /// <summary>
        /// True on both sides of a pair built by MakeInverse, because each gets the other as
        /// Inverse. It does not tell which of the two was created first.
        /// </summary>
        public bool IsInverse
        {
            get
            {
                return inverse != null;
            }
        }

        public bool IsFunctional
        {
            get
            {
                return isFunctional;
            }
            set
            {
                isFunctional = value;
            }
        }

        public bool IsInverseFunctional
        {
            get
            {
                return isInverseFunctional;
            }
            set
            {
                isInverseFunctional = value;
            }
        }

        public bool IsSymmetric
        {
            get
            {
                return isSymmetric;
            }
            set
            {
                isSymmetric = value;
            }
        }

        public bool IsTransitive
        {
            get
            {
                return isTransitive;
            }
            set
            {
                isTransitive = value;
            }
        }
        #endregion

        /// <summary>
        /// Activator.CreateInstance needs a public constructor taking one string on the runtime
        /// type, and throws MissingMethodException for a subclass without one. Domain and range are
        /// swapped through clones, e.g. a property from Person to Company yields an inverse from
        /// Company to Person.
        /// </summary>
        public OwlObjectProperty MakeInverse(string name)
        {
            Type t = this.GetType();
            OwlObjectProperty prop = (OwlObjectProperty)Activator.CreateInstance(t, name);
            prop.Domain = (OwlCollectionClass)this.Range.Clone();
            prop.Range = (OwlCollectionClass)this.Domain.Clone();

            // The link is set in both directions, so IsInverse becomes true on both properties.
            this.Inverse = prop;
            prop.Inverse = this;

            return prop;
        }

        public OwlObjectPropertyReference MakeReference(OwlInstance referenced)
        {
            return new OwlObjectPropertyReference(this,referenced);
        }

        /// <summary>
        /// Takes an IReference to the target, for example one that is looked up later, instead of
        /// the instance itself.
        /// </summary>
        public OwlObjectPropertyReference MakeReference(IReference<OwlInstance> referenced)
        {
            return new OwlObjectPropertyReference(this, referenced);
        }

        protected override void WriteCustomData(System.Xml.XmlWriter writer)
        {
            // The range is written first, through the inherited WriteScope helper.
            WriteScope(writer, "range", range);
            // owl:inverseOf points at the inverse in its local #Uri form, which is a same-document
            // reference.
            if (inverse != null)
            {
                writer.WriteStartElement("inverseOf","http://www.w3.org/2002/07/owl#");
                writer.WriteAttributeString("resource","http://www.w3.org/1999/02/22-rdf-syntax-ns#",inverse.ResourceUri);
                writer.WriteEndElement();
            }

            #region Some OWL specs
            // Each set flag adds its own rdf:type element with an &owl;# entity reference, in the
            // order functional, inverse functional, symmetric, transitive. The document must
            // declare the owl entity.
            if (isFunctional)
            {
                writer.WriteStartElement("type", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
                writer.WriteStartAttribute("resource","http://www.w3.org/1999/02/22-rdf-syntax-ns#");
                writer.WriteEntityRef("owl");
                writer.WriteString("#FunctionalProperty");
                writer.WriteEndAttribute();
                writer.WriteEndElement();
            }

            if (isInverseFunctional)
            {
                writer.WriteStartElement("type", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
                writer.WriteStartAttribute("resource", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
                writer.WriteEntityRef("owl");
                writer.WriteString("#InverseFunctionalProperty");
                writer.WriteEndAttribute();
                writer.WriteEndElement();
            }

            if (isSymmetric)
            {
                writer.WriteStartElement("type", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
                writer.WriteStartAttribute("resource", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
                writer.WriteEntityRef("owl");
                writer.WriteString("#SymmetricProperty");
                writer.WriteEndAttribute();
                writer.WriteEndElement();
            }

            if (isTransitive)
            {
                writer.WriteStartElement("type", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
                writer.WriteStartAttribute("resource", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
                writer.WriteEntityRef("owl");
                writer.WriteString("#TransitiveProperty");
                writer.WriteEndAttribute();
                writer.WriteEndElement();
            }
            #endregion

            #region Parent
            // The parent link is written last, after all type declarations.
            WriteParent<OwlObjectProperty>(writer, parent);
            #endregion
        }

        #region OwlObject Members
        public override string ToString()
        {
            return string.Format("Object - {0}",uri);
        }
        #endregion
    }
}
