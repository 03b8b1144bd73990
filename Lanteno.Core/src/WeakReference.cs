using System;
using System.Linq;
namespace Lanteno.Core
{
    /// <summary>
    /// This class provides a light-weight replacement for the BCL System.WeakReference
    /// class by directly providing a link to the Ontology the reference was created
    /// from, basically implementing the workings of the IReference`T interface.
    /// 
    /// WeakReference objects resolve themselves first time around, and cache the
    /// obtained value for all future referencings.
    /// </summary>
    /// <typeparam name="T">The type referenced by this WeakReference object</typeparam>
    public class WeakReference<T> : IReference<T>
        where T : IReferenceable
    {
        /// <summary>
        /// Null when the reference was created outside any Ontology; Resolve then always yields the
        /// default value.
        /// </summary>
        private Ontology ontology;
        private string uri;
        /// <summary>
        /// Cached result of the first successful lookup; stays unset while lookups keep returning
        /// null.
        /// </summary>
        private T resolved;

        /// <summary>
        /// Creates a new weak reference to an object known in the given Ontology, 
        /// possible residing in one of its imported sub-ontologies.
        /// </summary>
        /// <param name="ontology">The Ontology object the reference is created in</param>
        /// <param name="uri">The identifier of the object to refer to</param>
        public WeakReference(Ontology ontology, string uri)
        {
            this.ontology = ontology;
            this.uri = uri;
        }

        /// <summary>
        /// Returns the Ontology in which this reference was created
        /// </summary>
        public Ontology Ontology
        {
            get { return ontology; }
        }

        /// <summary>
        /// Attempts to resolve the value of this reference. First time resolved,
        /// the reference will cache the result internally for all future calls
        /// to Resolve().
        /// </summary>
        /// <returns>The object referred to, or null if this reference was not
        /// created within any Ontology, or the resolve operation failed</returns>
        public T Resolve()
        {
            // A reference with no Ontology cannot be looked up, so it resolves to the default
            // value instead of failing.
            if (ontology == null)
                return default(T);
            // A null result is not cached, so a failed lookup is retried on every call until the
            // object becomes known.
            if (resolved == null)
                resolved = ontology.ResolveUri<T>(uri);
            return resolved;
        }

        /// <summary>
        /// Returns a string representation of this reference
        /// </summary>
        public override string ToString()
        {
            // Uses the stored identifier rather than the resolved object, so printing never
            // triggers a lookup.
            return "WeakReference - " + uri;
        }

        /// <summary>
        /// Gets the identifier of the referenced object
        /// </summary>
        public string Uri
        {
            get { return uri; }
        }
    }
}
