/*
 * Generic string-keyed store that follows plain Dictionary rules.
 */
using System.Collections.Generic;
namespace Lanteno.Core
{
    public class OwlTypeCache<T>
    {
        private Dictionary<string, T> cache;

        public OwlTypeCache()
        {
            cache = new Dictionary<string, T>();
        }

        public void Add(string refId, T toAdd)
        {
            // Throws on a duplicate key, as Dictionary.Add does.
            cache.Add(refId, toAdd);
        }

        public void Remove(string refId)
        {
            cache.Remove(refId);
        }

        public bool Contains(string refId)
        {
            return cache.ContainsKey(refId);
        }

        public T Get(string refId)
        {
            // An absent key returns default(T), which is null for reference types; Remove also
            // ignores absent keys.
            if (!cache.ContainsKey(refId))
                return default(T);
            return cache[refId];
        }
    }
}
