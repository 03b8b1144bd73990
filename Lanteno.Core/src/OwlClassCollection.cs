/*
 * Keeps a class collection closed under subclassing. Adding a class also adds every subclass that
 * resolves, and removing one removes its subclasses. Both go through the overridden methods, so
 * whole subtrees follow. Storage, lookup and duplicate handling come from OwlObjectCollection.
 */
namespace Lanteno.Core
{
    using System.Collections.Generic;

    public class OwlClassCollection : OwlObjectCollection<OwlClass>
    {
        public OwlClassCollection(Ontology parent)
            : base(parent)
        { }

        public override void Add(OwlClass toAdd)
        {
            base.Add(toAdd);
            AddSubclasses(toAdd);
        }

        private void AddSubclasses(OwlClass parent)
        {
            foreach (IReference<OwlClass> subClassRef in parent.Subclasses)
            {
                OwlClass subOwlClass = subClassRef.Resolve();
                if (subOwlClass != null)
                    Add(subOwlClass);
            }
        }

        public override void Remove(string uri)
        {
            // If the lookup gives null, nothing is removed.
            OwlClass owlItem = this[uri];

            if (owlItem != null)
                Remove(owlItem);
        }

        public override void Remove(OwlClass toRemove)
        {
            base.Remove(toRemove);
            RemoveSubclasses(toRemove);
        }

        /// <summary>
        /// Subclass references that do not resolve are skipped, and their own subtrees stay.
        /// </summary>
        private void RemoveSubclasses(OwlClass parent)
        {
            foreach (IReference<OwlClass> subClassRef in parent.Subclasses)
            {
                OwlClass subOwlClass = subClassRef.Resolve();
                if (subOwlClass != null)
                {
                    Remove(subOwlClass);
                    RemoveSubclasses(subOwlClass);
                }
            }
        }

    }

}
