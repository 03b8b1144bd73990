/*
 * Holds namespaces indexed both by prefix name and by URI value, keeping two dictionaries in step
 * so that each name and each value maps to one entry. Adding by URI reuses an existing entry or
 * makes up a numbered prefix, and enumeration follows the name table.
 */
using System.Collections;
using System.Collections.Generic;
namespace Lanteno.Core
{
    public class OwlNamespaceCollection : IEnumerable<OwlNamespace>
    {
        /// <summary>
        /// Both tables hold the same objects; every add and every remove touches both, so lookups
        /// by name and by value agree.
        /// </summary>
        Dictionary<string, OwlNamespace> nameTable;
        Dictionary<string, OwlNamespace> valueTable;
        /// <summary>
        /// Counter behind generated prefixes. It only grows, so prefixes run ns1, ns2 and onward,
        /// and a removed prefix is never reused; the first Add("u") yields ns1.
        /// </summary>
        int index;

        public OwlNamespaceCollection()
        {
            nameTable = new Dictionary<string, OwlNamespace>();
            valueTable = new Dictionary<string, OwlNamespace>();
        }

        public OwlNamespace this[string name]
        {
            get
            {
                OwlNamespace ns;
                nameTable.TryGetValue(name, out ns);
                return ns;
            }
        }
        
        public OwlNamespace Add(string uri)
        {
            // A URI already held returns its entry.
            if (valueTable.ContainsKey(uri))
                return valueTable[uri];
            index++;
            OwlNamespace ns = new OwlNamespace("ns" + index, uri);
            // If the prefix is already taken, nothing is stored, yet the new object is still
            // returned.
            Add(ns);
            return ns;
        }

        public void Add(OwlNamespace ns)
        {
            // A clash on either key drops the whole add without notice, for example a new prefix
            // given for a URI that is already held.
            if (nameTable.ContainsKey(ns.Name) || valueTable.ContainsKey(ns.Value))
                return;
            nameTable.Add(ns.Name, ns);
            valueTable.Add(ns.Value, ns);
        }

        public void Remove(OwlNamespace ns)
        {
            // Removal needs both keys present; otherwise nothing changes.
            if (nameTable.ContainsKey(ns.Name) && valueTable.ContainsKey(ns.Value))
            {
                nameTable.Remove(ns.Name);
                valueTable.Remove(ns.Value);
            }
        }

        public bool Contains(string value)
        {
            return valueTable.ContainsKey(value);
        }

        public OwlNamespace GetByName(string name)
        {
            return this[name];
        }

        public OwlNamespace GetByValue(string value)
        {
            OwlNamespace ns;
            valueTable.TryGetValue(value, out ns);
            return ns;
        }

        public IEnumerator<OwlNamespace> GetEnumerator()
        {
            // Order is the dictionary's value order, which the library does not promise to match
            // insertion order.
            return nameTable.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return nameTable.Values.GetEnumerator();
        }
    }
}
