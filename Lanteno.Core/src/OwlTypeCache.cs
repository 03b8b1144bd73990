/*
 * Maps URIs to references of any referenceable type in one dictionary. Plain objects are wrapped
 * in a StrongReference when added, and Get casts back to the requested reference type.
 */
using System;
using System.Collections.Generic;
namespace Lanteno.Core
{
    public class OwlTypeCache
    {
        private Dictionary<string, IReferenceable> cache;

        public OwlTypeCache()
        {
            cache = new System.Collections.Generic.Dictionary<string, IReferenceable>();
        }

        public void Add<T>(T toAdd) where T : IReferenceable
        {
            Add<T>(new StrongReference<T>(toAdd));
        }

        public void Add<T>(IReference<T> toAdd) where T : IReferenceable
        {
            // A URI can be added only once; a second add throws ArgumentException instead of
            // replacing the entry.
            if (!cache.ContainsKey(toAdd.Uri))
                cache.Add(toAdd.Uri, toAdd);
            else
                throw new ArgumentException("Object identifier already in use.", "refId");
        }

        public void Remove(string uri)
        {
            if (cache.ContainsKey(uri))
                cache.Remove(uri);
        }

        public bool Contains(string uri)
        {
            return cache.ContainsKey(uri);
        }

        public IReference<T> Get<T>(string uri) where T : IReferenceable
        {
            IReferenceable obj;
            cache.TryGetValue(uri, out obj);
            // A missing URI yields null; an entry whose reference is not an IReference<T> makes
            // the cast throw.
            if (obj == null)
                return null;
            return (IReference<T>)obj;
        }
    }
}
