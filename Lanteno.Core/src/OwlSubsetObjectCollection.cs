namespace Lanteno.Core
{
    using System.Collections.Generic;

    /// <summary>
    /// Adding an item also adds everything reachable through its submembers that is not held yet.
    /// Removing it also removes its whole subtree.
    /// </summary>
    public class OwlSubsetObjectCollection<T>: OwlObjectCollection<T> 
        where T: OwlObject, ISubset<T>
    {
        public OwlSubsetObjectCollection(Ontology parent)
            : base(parent)
        { }

        public override void Add(T toAdd)
        {
            base.Add(toAdd);
            AddSubset(toAdd);
        }

        private void AddSubset(T parent)
        {
            // Recursion goes through the overridden Add, so each descendant pulls in its own
            // subtree. Items already present are skipped, so a cycle among submembers ends.
            foreach (IReference<T> subRef in parent.Submembers)
            {
                T sub = subRef.Resolve();
                if (sub != null && !Contains(sub.Uri))
                    Add(sub);
            }
        }

        /// <summary>
        /// An unknown URI is ignored.
        /// </summary>
        public override void Remove(string uri)
        {
            T owlItem = this[uri];

            if (owlItem != null)
                Remove(owlItem);
        }

        public override void Remove(T toRemove)
        {
            base.Remove(toRemove);
            RemoveSubset(toRemove); 
        }

        private void RemoveSubset(T parent)
        {
            foreach (IReference<T> subRef in parent.Submembers)
            {
                T sub = subRef.Resolve();
                if (sub != null && Contains(sub.Uri))
                {
                    // Remove already removes the subtree recursively, so the following
                    // RemoveSubset call walks the same subtree a second time.
                    Remove(sub);
                    RemoveSubset(sub);
                }
            }
        }

    }

}
