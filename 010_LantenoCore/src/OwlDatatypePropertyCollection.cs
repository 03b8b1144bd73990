namespace Lanteno.Core
{
    public class OwlDatatypePropertyCollection : OwlObjectCollection<OwlDatatypeProperty>
    {
        public OwlDatatypePropertyCollection(Ontology parent) : base(parent)
        {
        }

        /// <summary>
        /// Adding a property also adds, recursively, every subproperty that resolves.
        /// </summary>
        public override void Add(OwlDatatypeProperty toAdd)
        {
            base.Add(toAdd);
            AddSubproperties(toAdd);
        }

        private void AddSubproperties(OwlDatatypeProperty parent)
        {
            OwlDatatypeProperty resolved;
            // Unresolvable subproperties are skipped; a cyclic subproperty graph would recurse
            // without end.
            foreach (IReference<OwlDatatypeProperty> subproperty in parent.Subproperties)
            {
                resolved = subproperty.Resolve();
                if (resolved != null)
                    Add(resolved);
            }
        }

        public override void Remove(string uri)
        {
            // An unknown identifier is ignored.
            OwlDatatypeProperty obj = this[uri];
            if (obj != null)
                Remove(obj);
        }

        public override void Remove(OwlDatatypeProperty toRemove)
        {
            // Removal cascades to every resolvable subproperty.
            base.Remove(toRemove);
            RemoveSubproperties(toRemove);
        }

        private void RemoveSubproperties(OwlDatatypeProperty parent)
        {
            OwlDatatypeProperty resolved;
            foreach (IReference<OwlDatatypeProperty> subproperty in parent.Subproperties)
            {
                resolved = subproperty.Resolve();
                if (resolved != null)
                {
                    // This call already recurses into the subproperty's children, so the following
                    // call walks the same branch again.
                    Remove(resolved);
                    RemoveSubproperties(resolved);
                }
            }
        }
    }
}
