/*
 * Wraps one OwlObject with a Cancel flag, false until a handler sets it, for object-loading
 * events.
 */
using System;

namespace Lanteno.Core
{
	public class ObjectLoadingEventArgs : EventArgs
	{
		private OwlObject o;
		private bool cancel;

		public ObjectLoadingEventArgs(OwlObject o)
		{
			this.o = o;
		}

		public OwlObject Object
		{
			get { return this.o; }
		}

		public bool Cancel
		{
			get { return this.cancel; }
			set { this.cancel = value; }
		}
	}
}
