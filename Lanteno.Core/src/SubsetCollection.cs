/*
 * Generic downward collection for ISubset types such as OwlClass. It stores references to the
 * children of one parent. When binding, it takes each child out of its previous parent's
 * collection and points the child's Parent at the owner, so both directions stay consistent.
 */
namespace Lanteno.Core
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public class SubsetCollection<T>: ISubsetCollection<T> where T: ISubset<T>
    {
        private T parent;
        private List<IReference<T>> subSets;

        public SubsetCollection(T parent)
        {
            this.parent = parent;
            this.subSets = new List<IReference<T>>();
        }

        #region ISubsetCollection<T> Members

        public void Add(T subSet)
        {
            // Wraps the child in a new strong reference and always binds it.
            Add(new StrongReference<T>(subSet), true);
        }

        public void Add(IReference<T> subSet)
        {
            Add(subSet, true);
        }

        /// <summary>
        /// With bindParent false only the reference is recorded. Example: with B under A,
        /// C.Submembers.Add(B) removes B from A's collection and sets B.Parent to a strong
        /// reference to C.
        /// </summary>
        public void Add(IReference<T> subSet, bool bindParent)
        {
            // A child already held is not added again: the same reference, or any reference with
            // the same Uri. References without a Uri, such as database ones, match only themselves.
            if (subSets.Exists(r => r.Equals(subSet) || r.Uri != null && r.Uri == subSet.Uri))
                return;

            subSets.Add(subSet);

            if (bindParent)
            {
                T sub = subSet.Resolve();

                if (sub != null)
                {
                    if (sub.Parent != null)
                    {
                        T oldParent = sub.Parent.Resolve();
                        if (oldParent != null)
                        {
                            // Removal from the old parent comes before Parent is set below,
                            // because that Remove clears Parent. A re-add under the same parent
                            // skips the removal.
                            if (!oldParent.Equals(parent))
                                oldParent.Submembers.Remove(subSet);
                        }
                    }

                    sub.Parent = parent != null ? new StrongReference<T>(parent) : null;
                }
            }
        }

        public void Remove(T subSet)
        {
            // The fresh wrapper is a different object, so it matches stored entries through the
            // Equals of the reference type or through a shared non-null Uri.
            Remove(new StrongReference<T>(subSet));
        }

        public void Remove(IReference<T> subSet)
        {
            // Removes every matching entry, then clears the child's Parent even when nothing
            // matched; the reference must resolve.
            subSets.RemoveAll(r => r.Equals(subSet) || r.Uri != null && r.Uri == subSet.Uri);

            T sub = subSet.Resolve();
            sub.Parent = null;
        }

        #endregion

        public int Count
        {
            get { return subSets.Count; }
        }

        public IReference<T> this[int index]
        {
            get
            {
                return subSets[index];
            }
            set
            {
                // Replaces an entry with no duplicate check and no parent binding.
                subSets[index] = value;
            }
        }

        #region IEnumerable<IReference<T>> Members

        public IEnumerator<IReference<T>> GetEnumerator()
        {
            return ((IEnumerable<IReference<T>>)subSets).GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<IReference<T>>)subSets).GetEnumerator();
        }

        #endregion
    }

}
