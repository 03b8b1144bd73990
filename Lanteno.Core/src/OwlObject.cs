/*
 * Base for named OWL objects. Each one is identified by a Uri local to its ontology. The ontology
 * link supplies the namespaces used to build FullUri and the storage used by Synchronize.
 * Equality, hashing and ordering go by Uri alone, so two OwlObjects with the same Uri are equal
 * whatever their type or ontology.
 */
using System;

namespace Lanteno.Core
{
    /// <summary>
    /// Base class for OWL objects.
    /// </summary>
    public abstract class OwlObject : IReferenceable, IPersistable, IComparable<OwlObject>
    {
        #region Members
        protected Ontology ontology;
        protected string uri;
        protected string label;
        protected long persistId;
        protected bool modified;
        #endregion

        public OwlObject(string uri)
        {
            this.uri=uri;
        }

        #region IReferenceable Members
        public Ontology Ontology
        {
            get
            {
                return ontology;
            }
            set
            {
                ontology = value;
            }
        }

        public string Uri
        {
            get
            {
                return uri;
            }
            set
            {
                uri = value;
            }
        }

        /// <summary>
        /// BaseNamespace takes precedence and gets a '#' separator, e.g. base B and Uri Person give
        /// B#Person. A default namespace is prepended with no separator, so D# gives D#Person.
        /// Without an ontology or either namespace, the bare Uri is returned.
        /// </summary>
        public string FullUri
        {
            get
            {
                string url=uri;
                if (ontology != null)
                {
                    if (!string.IsNullOrEmpty(ontology.BaseNamespace))
                        url = ontology.BaseNamespace + "#" + url;
                    else if (!string.IsNullOrEmpty(ontology.DefaultNamespace))
                        url = ontology.DefaultNamespace + url;
                }

                return url;
            }
        }

        public string Label
        {
            get
            {
                return label;
            }
            set
            {
                label = value;
            }
        }

        /// <summary>
        /// Same-document reference form, e.g. Person gives #Person. OwlObjectProperty uses it for
        /// the rdf:resource of owl:inverseOf.
        /// </summary>
        public string ResourceUri
        {
            get
            {
                return "#" + uri;
            }
        }

        public OwlObjectReference CreateReference()
        {
            return CreateReference(false);
        }

        public OwlObjectReference CreateReference(bool fullyQualified)
        {
            return new OwlObjectReference(this, fullyQualified);
        }

        /// <summary>
        /// Does nothing unless both an ontology and its storage are set.
        /// </summary>
        public virtual void Synchronize()
        {
            
            if(ontology!=null && ontology.Storage!=null)
            {
                ontology.Storage.Save(this);
            }
        }

        /// <summary>
        /// Drops the first three characters of the runtime class name, e.g. OwlObjectProperty gives
        /// ObjectProperty. A class name shorter than three characters throws.
        /// </summary>
        public virtual string GetOwlObjectType()
        {
            return GetType().Name.Substring(3);
        }
        #endregion

        public override bool Equals(object obj)
        {
            OwlObject other = obj as OwlObject;
            if (other == null)
                return false;

            // Throws when obj is an OwlObject whose Uri is null.
            return other.Uri.Equals(uri);
        }
        public override int GetHashCode()
        {
            // Follows Equals: objects with the same Uri hash alike.
            return uri != null ? uri.GetHashCode() : 0;
        }

        #region IComparable<OwlObject> Members
        public int CompareTo(OwlObject other)
        {
            // Compares the other Uri to this one, the reverse of the usual order, so a sort using
            // this comparison puts larger Uris first. A null other throws.
            return other.Uri.CompareTo(uri);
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
    }
}
