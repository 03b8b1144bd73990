using System;

namespace Lanteno.Core
{
    /// <summary>
    /// This class provides a bidirectional reference to a IReferencable object with an ontology and a unique id.
    /// It takes advantages of the ontological structure.
    /// </summary>
    public abstract class HybridReference<T> : IReference<T>, IReferenceable where T : IReferenceable
    {

        protected Ontology ontology;
        protected OntologyDatabase database;
        protected string uri;

        /// <summary>
        /// No numeric id is kept, so the uri alone must identify the item both in the database and
        /// in the ontology.
        /// </summary>
        public abstract T Resolve();

        public HybridReference(Ontology ontology, OntologyDatabase database, string uri)
        {
            this.ontology = ontology;
            this.database = database;
            this.uri = uri;
        }

        public Ontology Ontology
        {
            get { return this.ontology; }
        }

        public OntologyDatabase Database
        {
            get { return this.database; }
        }

        public string Uri
        {
            get { return this.uri; }
        }

    }
}
