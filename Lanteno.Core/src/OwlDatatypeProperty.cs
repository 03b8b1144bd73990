/*
 * Describes an OWL datatype property, one whose values are XML Schema literals of one of the seven
 * kinds in the Datatype enum. WriteCustomData writes the chosen range, the functional flag and the
 * parent link as RDF/XML. The static GetDatatype, GetDatatypeUri and GetDatatypeName translate
 * between the enum and XML Schema type URIs and local names, so a loaded URI can be mapped to
 * Range and written back out. MakeReference binds a literal value to this property for an
 * instance.
 */
using System;
using System.Xml;

namespace Lanteno.Core
{
    /// <summary>
    /// Expression of an attribute of an object.
    /// </summary>
    public class OwlDatatypeProperty : OwlProperty, ISubset<OwlDatatypeProperty>, IReferenceable
    {
        #region Constants
        /// <summary>
        /// Numbering starts at 1, so default(Datatype), which is 0, names no member, and
        /// GetDatatypeUri and GetDatatypeName return an empty string for it.
        /// </summary>
        public enum Datatype
        {
            Boolean=1,
            Date,
            DateTime,
            Float,
            Int,
            String,
            Time
        }
        #endregion

        #region Members
        private IReference<OwlDatatypeProperty> parent;
        /// <summary>
        /// Created once in the constructor with this property as owner, and returned by both
        /// Submembers and Subproperties.
        /// </summary>
        private SubsetCollection<OwlDatatypeProperty> subProperties;
        private Datatype range;
        private bool isFunctional;
        #endregion

        /// <summary>
        /// Without an explicit range the property defaults to Datatype.String, which is also what
        /// GetDatatype returns for an unknown URI.
        /// </summary>
        public OwlDatatypeProperty(string uri)
            : this(uri, Datatype.String)
        {
        }

        public OwlDatatypeProperty(string uri, Datatype range)
            : base(uri)
        {
            subProperties = new SubsetCollection<OwlDatatypeProperty>(this);
            this.range = range;
        }

        /// <summary>
        /// Link to the super-property, written last by WriteCustomData through WriteParent.
        /// </summary>
        public IReference<OwlDatatypeProperty> Parent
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

        #region ISubset<OwlDatatypeProperty> Members

        public ISubsetCollection<OwlDatatypeProperty> Submembers
        {
            get
            {
                return subProperties;
            }
        }
        #endregion

        #region Properties
        public SubsetCollection<OwlDatatypeProperty> Subproperties
        {
            get
            {
                return subProperties;
            }
        }

        public Datatype Range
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

        /// <summary>
        /// Full XML Schema URI of Range: the schema namespace followed by #dateTime for
        /// Datatype.DateTime, or an empty string for a value outside the enum.
        /// </summary>
        public string DatatypeUri
        {
            get
            {
                return GetDatatypeUri(range);
            }
        }

        /// <summary>
        /// Local XML Schema name of Range, e.g. Datatype.Int gives "int". WriteCustomData appends
        /// this after the xsd entity.
        /// </summary>
        public string DatatypeName
        {
            get
            {
                return GetDatatypeName(range);
            }
        }

        #endregion

        /// <summary>
        /// Wraps this property in a strong reference, so the returned reference needs no lookup by
        /// id.
        /// </summary>
        public OwlDatatypePropertyReference MakeReference(string value)
        {
            return new OwlDatatypePropertyReference(this, value);
        }

        #region IXmlNode Members
        protected override void WriteCustomData(System.Xml.XmlWriter writer)
        {
            // Writes an rdfs:range element whose rdf:resource attribute is the xsd entity
            // reference followed by #name, e.g. &xsd;#float for Float. The output is only
            // well-formed XML when the enclosing document declares the xsd entity.
            writer.WriteStartElement("range","http://www.w3.org/2000/01/rdf-schema#");
            writer.WriteStartAttribute("resource","http://www.w3.org/1999/02/22-rdf-syntax-ns#");
            writer.WriteEntityRef("xsd");
            writer.WriteString("#"+DatatypeName);
            writer.WriteEndAttribute();
            writer.WriteEndElement();

            #region Functional
            // Functionality is declared as an rdf:type of owl:FunctionalProperty, again through an
            // entity reference, here owl. Nothing is written when the flag is false.
            if (isFunctional)
            {
                writer.WriteStartElement("type","http://www.w3.org/1999/02/22-rdf-syntax-ns#");
                writer.WriteStartAttribute("resource","http://www.w3.org/1999/02/22-rdf-syntax-ns#");
                writer.WriteEntityRef("owl");
                writer.WriteString("#FunctionalProperty");
                writer.WriteEndAttribute();
                writer.WriteEndElement();
            }
            #endregion

            #region Parent
            // The parent link comes after the range and type elements.
            WriteParent<OwlDatatypeProperty>(writer, parent);
            #endregion
        }
        #endregion

        #region OwlObject Members
        public override string ToString()
        {
            return string.Format("Datatype - {0}",uri);
        }
        #endregion

        public static Datatype GetDatatype(string uri)
        {
            switch(uri)
            {
                // Any unrecognized URI, null included, falls through to String together with the
                // string case, so no input throws. GetDatatype(GetDatatypeUri(t)) returns t for
                // each of the seven members.
                default:
                case "http://www.w3.org/2001/XMLSchema#string":
                    return Datatype.String;
                case "http://www.w3.org/2001/XMLSchema#boolean":
                    return Datatype.Boolean;
                case "http://www.w3.org/2001/XMLSchema#date":
                    return Datatype.Date;
                case "http://www.w3.org/2001/XMLSchema#dateTime":
                    return Datatype.DateTime;
                case "http://www.w3.org/2001/XMLSchema#float":
                    return Datatype.Float;
                case "http://www.w3.org/2001/XMLSchema#int":
                    return Datatype.Int;
                case "http://www.w3.org/2001/XMLSchema#time":
                    return Datatype.Time;
            }
        }

        /// <summary>
        /// Reverses GetDatatype for the seven members. Values outside the enum give an empty string
        /// rather than an exception.
        /// </summary>
        public static string GetDatatypeUri(Datatype type)
        {
            switch (type)
            {
                case Datatype.Boolean:
                    return "http://www.w3.org/2001/XMLSchema#boolean";
                case Datatype.Date:
                    return "http://www.w3.org/2001/XMLSchema#date";
                case Datatype.DateTime:
                    return "http://www.w3.org/2001/XMLSchema#dateTime";
                case Datatype.Float:
                    return "http://www.w3.org/2001/XMLSchema#float";
                case Datatype.Int:
                    return "http://www.w3.org/2001/XMLSchema#int";
                case Datatype.String:
                    return "http://www.w3.org/2001/XMLSchema#string";
                case Datatype.Time:
                    return "http://www.w3.org/2001/XMLSchema#time";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Gives the part of GetDatatypeUri's result after '#', keeping the schema's casing, as in
        /// dateTime.
        /// </summary>
        public static string GetDatatypeName(Datatype type)
        {
            switch (type)
            {
                case Datatype.Boolean:
                    return "boolean";
                case Datatype.Date:
                    return "date";
                case Datatype.DateTime:
                    return "dateTime";
                case Datatype.Float:
                    return "float";
                case Datatype.Int:
                    return "int";
                case Datatype.String:
                    return "string";
                case Datatype.Time:
                    return "time";
                default:
                    return string.Empty;
            }
        }
    }
}
