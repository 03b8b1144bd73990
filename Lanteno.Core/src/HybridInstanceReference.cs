/*
 * Loads an OwlInstance from the database by URI. It then rebinds the instance's class and property
 * definitions to the ontology. Instances it points to are wrapped in new hybrid references, so
 * each one is fetched only when that reference is resolved.
 */
using System;

namespace Lanteno.Core
{

    /// <summary>
    /// This class provides a bidirectional (hybrid) reference to an OwlInstance.
    /// Data is fetched either from the ontology or the database.
    /// </summary>
    public class HybridInstanceReference : HybridReference<OwlInstance>
    {

        	public HybridInstanceReference(Ontology ontology, OntologyDatabase database, string uri) : base(ontology, database, uri)
		{
		}

		public override OwlInstance Resolve()
		{
			OwlInstance inst = this.database.SelectInstance(this.uri);

			// A null Type stays null; otherwise only its URI is kept and looked up in the
			// ontology.
			if (inst.Type != null)
			{
				inst.Type = new WeakReference<OwlClass>(this.ontology, inst.Type.Uri);
			}

			for (int i = 0; i < inst.Properties.Object.Count; i++)
			{
				OwlObjectPropertyReference r = inst.Properties.Object[i];
				r.PropertyReference = new WeakReference<OwlObjectProperty>(this.ontology, r.PropertyReference.Uri);
				// Wrapping the target instead of resolving it keeps a chain or cycle of instances
				// from loading all at once.
				r.Referenced = new HybridInstanceReference(this.ontology, this.database, r.Referenced.Uri);
			}
			for (int i = 0; i < inst.Properties.Datatype.Count; i++)
			{
				OwlDatatypePropertyReference r = inst.Properties.Datatype[i];
				// Only the property definition is rebound; the rest of each datatype entry is left
				// as loaded.
				r.PropertyReference = new WeakReference<OwlDatatypeProperty>(this.ontology, r.PropertyReference.Uri);
			}

			return inst;
		}

        public override string ToString()
        {
            return "HybridReference - Instance - " + Uri;
        }
    }

}
