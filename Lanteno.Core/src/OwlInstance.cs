/*
 * An OWL individual with an optional class reference, a label and a collection of property
 * references, which can write itself as an RDF/XML element and be cloned. Every constructor
 * funnels into the last one. A plain class is wrapped in a StrongReference, and a null class stays
 * null. A null type stands for owl:Thing in both ToString and ToXml.
 */
using System;
using System.Xml;

namespace Lanteno.Core
{
	public class OwlInstance : OwlObject, IXmlNode, ICloneable
	{
		private IReference<OwlClass> type;
		private OwlPropertyReferenceCollection properties;

		public OwlInstance(OwlClass type, string uri)
			: this(type, uri, string.Empty)
		{

		}

		public OwlInstance(OwlClass type, string uri, string label)
			: this(type != null ? new StrongReference<OwlClass>(type) : null, uri, label)
		{

		}

		public OwlInstance(IReference<OwlClass> type, string uri)
			: this(type, uri, string.Empty)
		{

		}

		public OwlInstance(IReference<OwlClass> type, string uri, string label)
			: base(uri)
		{
			this.type = type;
			this.label = label;

			// The property collection is created with this instance as its owner.
			properties = new OwlPropertyReferenceCollection(this);
		}

		public IReference<OwlClass> Type
		{
			get { return type; }
			set { type = value; }
		}

		public OwlPropertyReferenceCollection Properties
		{
			get { return properties; }
		}

		public void AddProperty(OwlObjectPropertyReference prop)
		{
			properties.Add(prop);
		}

		public void AddProperty(OwlDatatypePropertyReference prop)
		{
			properties.Add(prop);
		}

		public override string ToString()
		{
			return string.Format("{0} - {1}", type != null ? type.Uri : "owl:Thing", uri);
		}

		public void ToXml(XmlWriter writer)
		{
			// For a class from an ontology with another base namespace, the prefix is found by
			// that ontology's default namespace and falls back to its base namespace, e.g. "ex"
			// and "Person" give "ex:Person". Both the class and this instance must have an
			// ontology here unless they share one.
			string elt = type != null ? type.Uri : "owl:Thing";
			if (type != null)
			{
				OwlClass oc = type.Resolve();
				if (oc != null)
					if (oc.Ontology != this.Ontology && oc.Ontology.BaseNamespace != this.Ontology.BaseNamespace)
					{
						OwlNamespace classNamespace = this.Ontology.Namespaces.GetByValue(oc.Ontology.DefaultNamespace);
						elt = (classNamespace != null ? classNamespace.Name : oc.Ontology.BaseNamespace) + ":" + oc.Uri;
					}
			}

			writer.WriteStartElement(elt);
			// The instance's uri is written unchanged as rdf:ID. Object property references that
			// point at this instance write "#" plus the same uri as rdf:resource.
			writer.WriteAttributeString("ID", "http://www.w3.org/1999/02/22-rdf-syntax-ns#", uri);

			if (!string.IsNullOrEmpty(label))
				writer.WriteElementString("label", "http://www.w3.org/2000/01/rdf-schema#", label);

			// All object property references are written as child elements before any datatype
			// property references.
			foreach (OwlObjectPropertyReference opr in properties.Object)
				opr.ToXml(writer);
			foreach (OwlDatatypePropertyReference dpr in properties.Datatype)
				dpr.ToXml(writer);

			writer.WriteEndElement();
		}

		#region ICloneable Members

		public object Clone()
		{
			// The copy shares the same type reference, label and ontology. Its property collection
			// is cloned with the copy passed as the new owner, so properties added to the copy
			// later do not touch the original's collection.
			OwlInstance i = new OwlInstance(type, uri, label);
			i.Ontology = this.Ontology;
			i.properties = this.Properties.Clone(i);
			return i;
		}

		#endregion
	}
}
