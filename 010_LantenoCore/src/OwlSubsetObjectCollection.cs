namespace Lanteno.Core
{
    using System.Collections.Generic;

    /// <summary>
    /// Adding an item also adds everything reachable through its submembers. Removing it also
    /// removes its whole subtree.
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
            // subtree. A cycle among submembers would not terminate unless the base Add stops on
            // items already present.
            foreach (IReference<T> subRef in parent.Submembers)
            {
                T sub = subRef.Resolve();
                if (sub != null)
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
                if (sub != null)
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
