/*
 * A property assertion that links an owning instance to another instance through an object
 * property. The base type holds the property reference, the parent and the XML element, and this
 * class supplies the rdf:resource attribute. The constructor taking an ontology and an id builds a
 * WeakReference from that pair. The other constructors wrap the objects they are given in
 * StrongReferences.
 */
using System;
using System.Xml;

namespace Lanteno.Core
{
	public class OwlObjectPropertyReference : OwlPropertyReference<OwlObjectProperty>, ICloneable
	{
		private IReference<OwlInstance> referenced;

		public OwlObjectPropertyReference(Ontology o, string propId, OwlInstance referenced)
			: this(new WeakReference<OwlObjectProperty>(o, propId), new StrongReference<OwlInstance>(referenced))
		{

		}

		public OwlObjectPropertyReference(OwlObjectProperty prop, OwlInstance referenced)
			: this(new StrongReference<OwlObjectProperty>(prop), new StrongReference<OwlInstance>(referenced))
		{

		}

		public OwlObjectPropertyReference(OwlObjectProperty prop, IReference<OwlInstance> referenced)
			: this(new StrongReference<OwlObjectProperty>(prop), referenced)
		{

		}

		public OwlObjectPropertyReference(IReference<OwlObjectProperty> prop, IReference<OwlInstance> referenced)
			: base(prop)
		{
			this.referenced = referenced;
		}

		public IReference<OwlInstance> Referenced
		{
			get { return referenced; }
			set
			{
				// The modified flag is raised only when the URI changes, so assigning another
				// reference to the same URI leaves it unchanged. Neither the current value nor the
				// new value may be null.
				if (referenced.Uri != value.Uri)
					modified = true;
				referenced = value;
			}
		}

		protected override void WriteCustomData(XmlWriter writer)
		{
			// For example, a referenced uri "Alice" gives rdf:resource="#Alice".
			writer.WriteAttributeString("resource", "http://www.w3.org/1999/02/22-rdf-syntax-ns#", "#" + referenced.Uri);
		}

		public override string ToString()
		{
			return string.Format("ObjectReference - {0} - {1}", PropertyReference.Uri, referenced.Uri);
		}

		#region ICloneable Members

		public object Clone()
		{
			// The clone shares both references and the parent, not copies of them.
			OwlObjectPropertyReference opr = new OwlObjectPropertyReference(base.PropertyReference, referenced);
			opr.Parent = base.Parent;
			return opr;
		}

		#endregion
	}
}
