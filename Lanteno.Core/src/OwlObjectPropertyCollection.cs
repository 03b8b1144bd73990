namespace Lanteno.Core
{
    public class OwlObjectPropertyCollection : OwlObjectCollection<OwlObjectProperty>
    {
        public OwlObjectPropertyCollection(Ontology parent) : base(parent)
        {
        }

        /// <summary>
        /// Adding a property also adds, recursively, every subproperty that resolves and is not held
        /// yet.
        /// </summary>
        public override void Add(OwlObjectProperty toAdd)
        {
            base.Add(toAdd);
            AddSubproperties(toAdd);
        }

        private void AddSubproperties(OwlObjectProperty parent)
        {
            OwlObjectProperty resolved;
            // Subproperties that fail to resolve or are already held are skipped, so a cycle in the
            // subproperty graph ends.
            foreach (IReference<OwlObjectProperty> subproperty in parent.Subproperties)
            {
                resolved = subproperty.Resolve();
                if (resolved != null && !Contains(resolved.Uri))
                    Add(resolved);
            }
        }

        public override void Remove(string uri)
        {
            // An unknown identifier is ignored.
            OwlObjectProperty obj = this[uri];
            if (obj != null)
                Remove(obj);
        }

        public override void Remove(OwlObjectProperty toRemove)
        {
            // Removal cascades to every resolvable subproperty still held.
            base.Remove(toRemove);
            RemoveSubproperties(toRemove);
        }

        private void RemoveSubproperties(OwlObjectProperty parent)
        {
            OwlObjectProperty resolved;
            foreach (IReference<OwlObjectProperty> subproperty in parent.Subproperties)
            {
                resolved = subproperty.Resolve();
                if (resolved != null && Contains(resolved.Uri))
                {
                    // This call already recurses into the subproperty's own children, so the
                    // following call walks that branch a second time.
                    Remove(resolved);
                    RemoveSubproperties(resolved);
                }
            }
        }
    }
}
