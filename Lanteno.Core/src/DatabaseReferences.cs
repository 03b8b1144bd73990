using System;

namespace Lanteno.Core
{
    /// <summary>
    /// Provides a database reference specific for Lanteno.Core.OwlClasss. Resolving this database
    /// references queries against the database during lookup.
    /// </summary>
    /// <remarks>
    /// Database references should only be used in cross-connected Lanteno.Core.OwlObjects, to avoid
    /// circular class loading - and subsequently, infinite loops within recursive algorithms.
    /// </remarks>
    public class DatabaseTypeReference : DatabaseReference<OwlClass>
    {
        /// <summary>
        /// Initialises a new instance of the Lanteno.Core.DatabaseTypeReference class with the given database identifier.
        /// </summary>
        /// <param name="database">The database that the database reference will target.</param>
        /// <param name="id">The unique database identifier of the class referenced by this instance.</param>
        public DatabaseTypeReference(OntologyDatabase database, Int64 id) : base(database, id) { }

        /// <summary>
        /// Initialises a new instance of the Lanteno.Core.DatabaseTypeReference class with the given typeUri.
        /// </summary>
        /// <param name="database">The database that the database reference will target.</param>
        /// <param name="uri">The URI of the class referenced by this instance.</param>
        public DatabaseTypeReference(OntologyDatabase database, String uri) : base(database, uri) { }

        /// <summary>
        /// Resolves the database reference, returning the strongly typed class referenced by the identifier.
        /// </summary>
        /// <returns>The class that is being referenced by this class.</returns>
        public override OwlClass Resolve()
        {
            // A positive id takes priority. An id of 0, the default for URI-built references, or a
            // negative id falls back to the URI, which is null for a reference built from an id.
            if (id > 0)
                return database.SelectTypeById(id);
            else
                return database.SelectType(uri);
        }

        public override string ToString()
        {
            // For a reference built from an id, uri is null, so this returns the prefix with
            // nothing after it.
            return "DatabaseReference - Type - " + uri;
        }
    }

    /// <summary>
    /// Provides a database reference specific for Lanteno.Core.OwlObjectProperty
    /// instances. Resolving this database references queries against the database
    /// during lookup.
    /// </summary>
    /// <remarks>
    /// Database references should only be used in cross-connected Lanteno.Core.OwlObjects, to avoid
    /// circular class loading - and subsequently, infinite loops within recursive algorithms.
    /// </remarks>
    public class DatabaseObjectPropertyReference : DatabaseReference<OwlObjectProperty>
    {
        /// <summary>
        /// Initialises a new instance of the Lanteno.Core.DatabaseObjectPropertyReference class with the given database identifier.
        /// </summary>
        /// <param name="database">The database that the database reference will target.</param>
        /// <param name="id">The unique database identifier of the object property referenced by this instance.</param>
        public DatabaseObjectPropertyReference(OntologyDatabase database, Int64 id) : base(database, id) { }

        /// <summary>
        /// Initialises a new instance of the Lanteno.Core.DatabaseObjectPropertyReference class with the URI for the object property.
        /// </summary>
        /// <param name="uri">The URI of the object property referenced by this instance.</param>
        public DatabaseObjectPropertyReference(OntologyDatabase database, String uri) : base(database, uri) { }

        /// <summary>
        /// Resolves the database reference, returning the strongly typed object property referenced by the identifier.
        /// </summary>
        /// <returns>The object property that is being referenced by this class.</returns>
        public override OwlObjectProperty Resolve()
        {
            // A positive id takes priority; 0 or a negative id falls back to a lookup by URI.
            if (id > 0)
                return database.SelectObjectPropertyById(id);
            else
                return database.SelectObjectProperty(uri);
        }

        public override string ToString()
        {
            // For a reference built from an id, uri is null, so only the prefix is returned.
            return "DatabaseReference - ObjectProperty - " + uri;
        }
    }
}
