using System;

namespace Lanteno.Core
{
    /// <summary>
    /// A base-class for classes that are designed to indirectly reference a base class within an
    /// underlying database.
    /// </summary>
    /// <typeparam name="T">The type of object to reference.</typeparam>
    public abstract class DatabaseReference<T> : IReference<T>, IReferenceable
        where T : IReferenceable
    {
        /// <summary>
        /// Provides protected access to the underlying database that will be referenced.
        /// </summary>
        protected OntologyDatabase database;

        /// <summary>
        /// Provides protected access to the database identifier of this object.
        /// </summary>
        protected Int64 id;

        /// <summary>
        /// Provides protected access to the Uri of the object that will be referenced.
        /// </summary>
        protected String uri;

        /// <summary>
        /// Initialises a new instance of the <see cref="DatabaseReference{T}"/> class with the given
        /// <paramref name="database"/> and database <paramref name="id"/>.
        /// </summary>
        /// <param name="database">The database that will be referenced by this instance.</param>
        /// <param name="id">The unique database identifier that represents the object to reference.</param>
        public DatabaseReference(OntologyDatabase database, Int64 id)
        {
            // A reference built from an id leaves uri null. The derived Resolve methods use the id
            // whenever it is greater than zero.
            this.database = database;
            this.id = id;
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="DatabaseReference{T}"/> class with the given
        /// <paramref name="database"/> and <paramref name="uri"/> of the type.
        /// </summary>
        /// <param name="database">The database that will be referenced by this instance.</param>
        /// <param name="uri">The Uri identifying the object.</param>
        public DatabaseReference(OntologyDatabase database, String uri)
        {
            // A reference built from a URI leaves id at 0, which makes the derived Resolve methods
            // look the object up by URI.
            this.database = database;
            this.uri = uri;
        }

        /// <summary>
        /// Returns the database that this object is refering to.
        /// </summary>
        public OntologyDatabase Database
        {
            get { return this.database; }
        }

        /// <summary>
        /// Returns the database identifier for this DatabaseReference.
        /// </summary>
        public Int64 ID
        {
            get { return id; }
        }

        /// <summary>
        /// Returns the Uri of this reference.
        /// </summary>
        public String Uri
        {
            // Null for references built from an id; nothing here fills it in.
            get { return uri; }
        }

        /// <summary>
        /// Resolves the database reference - gets the strongly typed object from the given database.
        /// </summary>
        /// <returns>The object as identified by either the database identifier or the object Uri.</returns>
        public abstract T Resolve();
    }
}
