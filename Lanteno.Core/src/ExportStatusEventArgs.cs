/*
 * Carries the XmlWriter in use during an ontology export so that event handlers can write into it.
 */
using System;
using System.Xml;

namespace Lanteno.Core
{
	public class ExportStatusEventArgs : EventArgs
	{
		private XmlWriter writer;
		public ExportStatusEventArgs(XmlWriter writer)
		{
			this.writer = writer;
		}
		public XmlWriter Writer
		{
			get { return this.writer; }
		}
	}
}
