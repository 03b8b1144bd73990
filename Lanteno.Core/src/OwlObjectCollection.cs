/*
 * A URI-keyed collection of object references that works in one of two modes. When the parent
 * ontology has a Storage, adds, removes, lookups by URI and Contains go to that storage. Otherwise
 * a dictionary for lookup and a list for order are kept in step, along with the ontology's
 * TypeCache. Count, enumeration and lookup by position read only the in-memory list, so in storage
 * mode they do not reflect stored objects. OwlInstanceCollection builds CreateOrGet on top of the
 * URI indexer and Add.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Lanteno.Core
{
	public class OwlObjectCollection<T> : IEnumerable<IReference<T>> where T : OwlObject
	{
		protected Ontology parent;
		private Dictionary<string, IReference<T>> objTable;
		private List<IReference<T>> objList;

		public OwlObjectCollection(Ontology parent)
		{
			this.parent = parent;
			objTable = new Dictionary<string, IReference<T>>();
			objList = new List<IReference<T>>();
		}

		public int Count
		{
			get { return objList.Count; }
		}

		public virtual void Add(T toAdd)
		{
			// Only this overload assigns the parent ontology; adding a reference directly leaves
			// the object's Ontology as it is.
			toAdd.Ontology = parent;
			Add(new StrongReference<T>(toAdd));
		}

		public void Add(IReference<T> toAdd)
		{
			if (parent.Storage != null)
			{
				T t = toAdd.Resolve();
				parent.Storage.Save(t);
			}
			else
			{
				// A duplicate URI is ignored silently, and the first reference added stays in
				// place.
				if (objTable.ContainsKey(toAdd.Uri))
					return;
				parent.TypeCache.Add(toAdd);
				objTable.Add(toAdd.Uri, toAdd);
				objList.Add(toAdd);
			}
		}

		public virtual void Remove(string uri)
		{
			if (parent.Storage != null)
			{
				parent.Storage.Delete(uri);
			}
			else
			{
				IReference<T> o;
				objTable.TryGetValue(uri, out o);
				if (o != null)
					Remove(o);
			}
		}

		public virtual void Remove(T toRemove)
		{
			Remove(new StrongReference<T>(toRemove));
		}

		public virtual void Remove(IReference<T> toRemove)
		{
			T t = toRemove.Resolve();
			// Ontology is cleared before the mode check, so the object is detached even when its
			// URI is not in the collection.
			t.Ontology = null;
			if (parent.Storage != null)
			{
				parent.Storage.Delete(toRemove.Uri);
			}
			else
			{
				if (!objTable.ContainsKey(toRemove.Uri))
					return;
				parent.TypeCache.Remove(toRemove.Uri);
				// The list entry is looked up through the dictionary because the caller's
				// reference may be a fresh StrongReference wrapper from Remove(T), not the one
				// that was stored.
				objList.Remove(objTable[toRemove.Uri]);
				objTable.Remove(toRemove.Uri);
			}
		}

		public bool Contains(string uri)
		{
			if (parent.Storage != null)
			{
				return parent.Storage.Contains(uri);
			}
			else
			{
				if (objTable.ContainsKey(uri))
					return true;
				else
					return false;
			}
		}

		public T this[int index]
		{
			get { return objList[index].Resolve(); }
		}

		public T this[string uri]
		{
			get
			{
				if (parent.Storage != null)
				{
					T t = parent.Storage.Load<T>(uri);
					// Objects loaded from storage get this collection's ontology only when they
					// have none.
					if (t != null)
						if (t.Ontology == null)
							t.Ontology = parent;
					return t;
				}
				else
				{
					IReference<T> o = null;
					objTable.TryGetValue(uri, out o);
					if (o == null)
						return null;
					return o.Resolve();
				}
			}
		}

		public override string ToString()
		{
			return string.Format("Count = {0}", this.Count);
		}

		#region IEnumerable<IReference<T>> Members

		public IEnumerator<IReference<T>> GetEnumerator()
		{
			return objList.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return objList.GetEnumerator();
		}

		#endregion
	}


	public class OwlInstanceCollection : OwlObjectCollection<OwlInstance>
	{
		public OwlInstanceCollection(Ontology parent) : base(parent)
		{
		}

		public OwlInstance CreateOrGet(string uri)
		{
			return CreateOrGet(null, uri);
		}

		public OwlInstance CreateOrGet(OwlClass type, string uri)
		{
			// The indexer loads from storage when there is one, and the Add below then saves the
			// new instance there.
			OwlInstance instance = this[uri];
			if (instance == null)
			{
				instance = new OwlInstance(type, uri);
				this.Add(instance);
			}
			else
			{
				if (instance.Ontology == null)
					Debugger.Break();
				// The given type fills in only a missing type; an existing type is never replaced.
				if (type != null)
					if (instance.Type == null)
						instance.Type = new StrongReference<OwlClass>(type);
			}
			return instance;
		}
	}
}
