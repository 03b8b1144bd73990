using System;

namespace Lanteno.Core
{
    /// <summary>
    /// This class provides a light-weight replacement for a "backwards" reference,
    /// in a bi-directional connection between two objects. Simply put, StrongReference
    /// objects keeps a pointer to an object it's referring to, created by or within the
    /// same references object.
    /// 
    /// An object instance should always be maintained as long as there is at least one
    /// StrongReference `referring' to the instance. Once collected by the Garbage Collector,
    /// the instance will become invalid.
    /// </summary>
    /// <typeparam name="T">The type of object this StrongReference instance is referring to</typeparam>
    public class StrongReference<T> : IReference<T>, IComparable<T>
        where T : IReferenceable
    {
        /// <summary>
        /// Holds the object directly; the reference keeps it reachable for as long as the reference
        /// itself lives.
        /// </summary>
        private T referenced;

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="referenced">The object to refer to, created by or within the same Ontology</param>
        public StrongReference(T referenced)
        {
            this.referenced = referenced;
        }

        /// <summary>
        /// Returns the referenced object
        /// </summary>
        public T Resolve()
        {
            return referenced;
        }

        /// <summary>
        /// Returns a string representation of the reference
        /// </summary>
        public override string ToString()
        {
            // Throws if the reference was created with a null object.
            return "StrongReference - " + referenced.ToString();
        }

        /// <summary>
        /// Compares this object reference to other, by comparing the lexicographical values
        /// of their respective identifiers.
        /// </summary>
        /// <param name="other">The reference to compare with</param>
        /// <returns>An integer expressing the difference between two references</returns>
        public int CompareTo(T other)
        {
            // Ordinal-insensitive culture comparison of the identifier strings; throws if either
            // object or its Uri is null.
            return this.referenced.Uri.CompareTo(other.Uri);
        }

        /// <summary>
        /// The identifier of the referenced object
        /// </summary>
        public string Uri
        {
            // Read through on every access, so it follows any change to the referenced object's
            // identifier.
            get { return referenced.Uri; }
        }
    }
}
