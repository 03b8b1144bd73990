/*
 * Event argument types for ontology storage I/O. The completion args carry the OwlObject involved.
 * The saving args reuse that object and add a settable Cancel flag through IAbortable. The
 * unresolved args carry only a URI, plus their own Cancel flag.
 */
using System;

namespace Lanteno.Core
{
	public class OntologyStorageIOOperationCompleteEventArgs : EventArgs
	{
		private OwlObject o;

		public OntologyStorageIOOperationCompleteEventArgs(OwlObject o)
		{
			this.o = o;
		}

		public OwlObject Object
		{
			get { return o; }
		}
	}

	/// <summary>
	/// Saving handlers can read Object and set Cancel on the same instance.
	/// </summary>
	public class OntologyStorageSavingOperationEventArgs : OntologyStorageIOOperationCompleteEventArgs, IAbortable
	{
		private bool cancel;

		public OntologyStorageSavingOperationEventArgs(OwlObject o) : base(o)
		{
		}

		#region IAbortable Members

		public bool Cancel
		{
			get { return cancel; }
			set { cancel = value; }
		}

		#endregion
	}

	public class OntologyStorageUnresolvedOperationEventArgs : EventArgs , IAbortable
	{
		private string uri;
		private bool cancel;

		public OntologyStorageUnresolvedOperationEventArgs(string uri)
		{
			this.uri = uri;
		}

		public string Uri
		{
			get { return uri; }
		}

		#region IAbortable Members
		public bool Cancel
		{
			get { return cancel; }
			set { cancel = value; }
		}
		#endregion
	}
}
