/*
 * Stores a WeakReference built from an ontology and an id, and resolves it again on every Unwrap
 * call.
 */
using System;

namespace Lanteno.Core
{
	public class OwlObjectWrapper<T> where T : OwlObject
	{
		private WeakReference<T> weakRef;

		public OwlObjectWrapper(Ontology o, string refId)
			: this(new WeakReference<T>(o, refId))
		{

		}

		public OwlObjectWrapper(WeakReference<T> weakRef)
		{
			this.weakRef = weakRef;
		}

		public virtual T Unwrap()
		{
			return weakRef.Resolve();
		}
	}
}
