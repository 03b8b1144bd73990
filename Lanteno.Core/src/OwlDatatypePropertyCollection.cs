namespace Lanteno.Core
{
    public class OwlDatatypePropertyCollection : OwlObjectCollection<OwlDatatypeProperty>
    {
        public OwlDatatypePropertyCollection(Ontology parent) : base(parent)
        {
        }

        /// <summary>
        /// Adding a property also adds, recursively, every subproperty that resolves and is not held
        /// yet.
        /// </summary>
        public override void Add(OwlDatatypeProperty toAdd)
        {
            base.Add(toAdd);
            AddSubproperties(toAdd);
        }

        private void AddSubproperties(OwlDatatypeProperty parent)
        {
            OwlDatatypeProperty resolved;
            // Unresolvable subproperties and those already held are skipped, so a cyclic
            // subproperty graph ends.
            foreach (IReference<OwlDatatypeProperty> subproperty in parent.Subproperties)
            {
                resolved = subproperty.Resolve();
                if (resolved != null && !Contains(resolved.Uri))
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
            // Removal cascades to every resolvable subproperty still held.
            base.Remove(toRemove);
            RemoveSubproperties(toRemove);
        }

        private void RemoveSubproperties(OwlDatatypeProperty parent)
        {
            OwlDatatypeProperty resolved;
            foreach (IReference<OwlDatatypeProperty> subproperty in parent.Subproperties)
            {
                resolved = subproperty.Resolve();
                if (resolved != null && Contains(resolved.Uri))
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
