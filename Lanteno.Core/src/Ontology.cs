/*
 * Holds one OWL ontology in memory: its namespace prefixes, its imports, its collections of
 * classes, object properties, datatype properties and instances, and a type cache used for URI
 * lookup. PropertyCollection stores nothing itself and forwards to the object and datatype
 * property collections, so two property lists sit behind one view. Export writes RDF/XML in a
 * fixed order: a doctype with namespace entities, the rdf:RDF root, the owl:Ontology header with
 * imports, then classes, properties and instances, raising an event before and after each of those
 * last three sections. Save hands off to an attached OntologyStorage when one is set and exports
 * otherwise, while the static Load methods build the ontology through OntologyLoader. The two
 * private parsers turn rdfs domain or range markup into class references.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Text;

namespace Lanteno.Core
{
	public class Ontology : IPersistable
	{
		// Reserved URIs
		public const string StandardUri = "http://www.w3.org/2002/07/owl#Ontology";
		/// <summary>
		/// Export writes this as the default xmlns when DefaultNamespace is null or empty.
		/// </summary>
		public const string DefaultNamespaceURI = "http://www.owl-ontologies.com/unnamed.owl#";
		/// <summary>
		/// Export writes this as xml:base when BaseNamespace is null or empty.
		/// </summary>
		public const string BaseNamespaceURI = "http://www.owl-ontologies.com/unnamed.owl";
		public const string XsdNamespaceURI = "http://www.w3.org/2001/XMLSchema#";
		public const string RdfNamespaceURI = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
		public const string RdfsNamespaceURI = "http://www.w3.org/2000/01/rdf-schema#";
		public const string OwlNamespaceURI = "http://www.w3.org/2002/07/owl#";
		public const string DamlNamespaceURI = "http://www.daml.org/2001/03/daml+oil#";
		public const string DcNamespaceURI = "http://purl.org/dc/elements/1.1/#";

		/// <summary>
		/// Per-ontology switches, created with default values on first read of Optimizations.
		/// </summary>
		private Optimization optimization;
		/// <summary>
		/// Shared across all ontologies and created on first read of GlobalOptimizations; nothing
		/// here resets it.
		/// </summary>
		private static Optimization globalOptimization;

		private string defaultNs;
		private string baseNs;
		private OwlNamespaceCollection namespaces;
		private OwlNamespaceCollection imports;
		private OwlSubsetObjectCollection<OwlClass> classes;
		private PropertyCollection properties;
		private OwlSubsetObjectCollection<OwlObjectProperty> objProperties;
		private OwlSubsetObjectCollection<OwlDatatypeProperty> dataProperties;
		private OwlInstanceCollection instances;
		private OwlTypeCache typeCache;
		private long persistId;
		private bool modified;
		private OntologyStorage storage;
	
		#region event handlers
		/// <summary>
		/// Each Exporting and Exported pair fires around one section of Export with the live
		/// writer, so a handler can add its own elements at exactly that point in the document.
		/// </summary>
		public event ExportStatusHandler ClassesExporting;
		public event ExportStatusHandler ClassesExported;
		public event ExportStatusHandler PropertiesExporting;
		public event ExportStatusHandler PropertiesExported;
		public event ExportStatusHandler InstancesExporting;
		public event ExportStatusHandler InstancesExported;
		#endregion

		public class Optimization : ICloneable
		{
			private bool checkForDuplicatePropertyReferences;
			private bool enforceFunctionalPropertyConstraint;
			private bool addInverseObjectPropertyReference;
			private bool loadSelf;

			/// <summary>
			/// Of the four flags, only AddInverseObjectPropertyReference starts true; LoadSelf
			/// keeps the bool default of false.
			/// </summary>
			public Optimization()
			{
				this.checkForDuplicatePropertyReferences = false;
				this.enforceFunctionalPropertyConstraint = false;
				this.addInverseObjectPropertyReference = true;
			}

			public bool CheckForDuplicatePropertyReferences
			{
				get { return this.checkForDuplicatePropertyReferences; }
				set { this.checkForDuplicatePropertyReferences = value; }
			}

			public bool EnforceFunctionalPropertyConstraint
			{
				get { return this.enforceFunctionalPropertyConstraint; }
				set { this.enforceFunctionalPropertyConstraint = value; }
			}

			public bool AddInverseObjectPropertyReference
			{
				get { return this.addInverseObjectPropertyReference; }
				set { this.addInverseObjectPropertyReference = value; }
			}

			public bool LoadSelf
			{
				get { return this.loadSelf; }
				set { this.loadSelf = value; }
			}

			/// <summary>
			/// Copies all four flags into a new object, so changing the clone leaves this instance
			/// untouched.
			/// </summary>
			public object Clone()
			{
				Optimization o = new Optimization();
				o.CheckForDuplicatePropertyReferences = this.CheckForDuplicatePropertyReferences;
				o.EnforceFunctionalPropertyConstraint = this.EnforceFunctionalPropertyConstraint;
				o.AddInverseObjectPropertyReference = this.AddInverseObjectPropertyReference;
				o.LoadSelf = this.LoadSelf;
				return o;
			}
		}

		public Optimization Optimizations
		{
			get
			{
				// Assigning null through the setter is allowed; the next read then replaces it
				// with a fresh default set.
				if (this.optimization == null) this.optimization = new Optimization();
				return this.optimization;
			}
			set { this.optimization = value; }
		}

		public static Optimization GlobalOptimizations
		{
			get
			{
				if (globalOptimization == null) globalOptimization = new Optimization();
				return globalOptimization;
			}
		}

		public Ontology()
		{
			this.namespaces = new OwlNamespaceCollection();
			this.imports = new OwlNamespaceCollection();
			this.classes = new OwlSubsetObjectCollection<OwlClass>(this);
			this.instances = new OwlInstanceCollection(this);
			this.properties = new PropertyCollection(this);
			this.objProperties = new OwlSubsetObjectCollection<OwlObjectProperty>(this);
			this.dataProperties = new OwlSubsetObjectCollection<OwlDatatypeProperty>(this);
			this.typeCache = new OwlTypeCache();
			// These four prefixes are always present, so every export declares entities and xmlns
			// attributes for xsd, rdf, rdfs and owl.
			this.namespaces.Add(new OwlNamespace("xsd", XsdNamespaceURI));
			this.namespaces.Add(new OwlNamespace("rdf", RdfNamespaceURI));
			this.namespaces.Add(new OwlNamespace("rdfs", RdfsNamespaceURI));
			this.namespaces.Add(new OwlNamespace("owl", OwlNamespaceURI));
		}

		public string DefaultNamespace
		{
			get { return this.defaultNs; }
			set { this.defaultNs = value; }
		}

		public string BaseNamespace
		{
			get { return this.baseNs; }
			set { this.baseNs = value; }
		}

		public OwlNamespaceCollection Namespaces
		{
			get { return this.namespaces; }
		}

		public OwlNamespaceCollection Imports
		{
			get { return this.imports; }
		}

		public OwlSubsetObjectCollection<OwlClass> Classes
		{
			get { return this.classes; }
		}

		public OwlInstanceCollection Instances
		{
			get { return instances; }
		}

		#region property collections
		/// <summary>
		/// Has no storage of its own: each call is routed to the parent's ObjectProperties or
		/// DatatypeProperties, and the overload chosen by the argument type picks which one.
		/// </summary>
		public class PropertyCollection
		{
			private Ontology parent;

			public PropertyCollection(Ontology parent)
			{
				this.parent = parent;
			}

			public OwlProperty this[string uri]
			{
				get 
				{
					// Object properties are checked first; a URI not found there is looked up in
					// the datatype properties, and that result is returned even when nothing
					// matches.
					return this.parent.ObjectProperties.Contains(uri) ?
						(OwlProperty)this.parent.ObjectProperties[uri] : (OwlProperty)this.parent.DatatypeProperties[uri];
				}
			}

			public void Add(OwlObjectProperty prop)
			{
				this.parent.ObjectProperties.Add(prop);
			}

			public void Add(OwlDatatypeProperty prop)
			{
				this.parent.DatatypeProperties.Add(prop);
			}

			public void Remove(OwlObjectProperty prop)
			{
				this.parent.ObjectProperties.Remove(prop);
			}

			public void Remove(OwlDatatypeProperty prop)
			{
				this.parent.DatatypeProperties.Remove(prop);
			}

			public int Count
			{
				// Sums both lists, so 3 object properties and 2 datatype properties give 5.
				get { return this.parent.ObjectProperties.Count + this.parent.DatatypeProperties.Count; }
			}

			public override string ToString()
			{
				return string.Format("Count = {0}", this.Count);
			}
		}

		public PropertyCollection Properties
		{
			get { return this.properties; }
		}

		public OwlSubsetObjectCollection<OwlObjectProperty> ObjectProperties
		{
			get { return this.objProperties; }
		}

		public OwlSubsetObjectCollection<OwlDatatypeProperty> DatatypeProperties
		{
			get { return this.dataProperties; }
		}
		#endregion

		internal OwlTypeCache TypeCache
		{
			get { return this.typeCache; }
		}

		public OntologyStorage Storage
		{
			get { return this.storage; }
			set { this.storage = value; }
		}

		public long ID
		{
			get { return this.persistId; }
			set { this.persistId = value; }
		}

		public bool Modified
		{
			get { return this.modified; }
			set { this.modified = value; }
		}

		public bool Contains(string uri)
		{
			// Answers from the type cache, not from the class, property or instance collections.
			return this.typeCache.Contains(uri);
		}

		public OwlObject ResolveUri(string uri)
		{
			// The first non-null hit wins in the order classes, properties, instances, so a URI
			// present as both a class and an instance resolves to the class.
			OwlObject res = this.classes[uri];
			if (res == null) res = this.properties[uri];
			if (res == null) res = this.instances[uri];
			return res;
		}

		public T ResolveUri<T>(string uri) where T : IReferenceable
		{
			IReference<T> reference = this.typeCache.Get<T>(uri);
			// A URI unknown to the type cache yields default(T), which is null for reference
			// types.
			if (reference == null) return default(T);
			return reference.Resolve();
		}

		#region export
		public void Export(string filePath)
		{
			// FileMode.Create truncates an existing file before writing.
			using (FileStream stream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
				this.Export(stream);
		}

		public void Export(Stream stream)
		{
			// Closing this XmlTextWriter at the end also closes the stream passed in, so callers
			// cannot keep writing to it afterward.
			XmlTextWriter writer = new XmlTextWriter(stream, Encoding.UTF8);
			writer.Formatting = Formatting.Indented;
			writer.Namespaces = true;
			writer.WriteStartDocument();

			// Xml doctype declaration with entities for namespaces
			StringBuilder sb = new StringBuilder();
			sb.AppendLine();
			// One entity per registered namespace, named by its prefix and holding its
			// BaseNamespace, so the import references written below can use that prefix as an
			// entity.
			foreach (OwlNamespace nameSpace in this.namespaces)
				sb.AppendLine(string.Format("\t<!ENTITY {0} \"{1}\" >", nameSpace.Name, nameSpace.BaseNamespace));
			writer.WriteDocType("rdf:RDF", null, null, sb.ToString());

			// RDF + OWL namespaces
			writer.WriteStartElement("rdf", "RDF", RdfNamespaceURI);
			writer.WriteAttributeString("xmlns", (string.IsNullOrEmpty(this.defaultNs)) ? DefaultNamespaceURI : this.defaultNs);
			writer.WriteAttributeString("xml", "base", null, (string.IsNullOrEmpty(this.baseNs)) ? BaseNamespaceURI : this.baseNs);
			// Maps each namespace URI to its prefix; if two prefixes share a URI, the later one
			// replaces the earlier.
			Dictionary<string, string> namespaceToNameTable = new Dictionary<string, string>();
			foreach (OwlNamespace nameSpace in this.namespaces)
			{
				namespaceToNameTable[nameSpace.BaseNamespace] = nameSpace.Name;
				nameSpace.ToXml(writer);
			}

			// owl:Ontology
			writer.WriteStartElement("Ontology", OwlNamespaceURI);
			writer.WriteAttributeString("about", RdfNamespaceURI, string.Empty);
			foreach (OwlNamespace ns in this.imports)
			{
				writer.WriteStartElement("imports", OwlNamespaceURI);
				string nsString = ns.BaseNamespace;					
				// An import whose URI exactly matches a registered namespace is written as an
				// entity reference, so a namespace named foo yields rdf:resource="&foo;"; any
				// other import is written as the literal URI.
				if (namespaceToNameTable.ContainsKey(nsString))
				{
					writer.WriteStartAttribute("resource", RdfNamespaceURI);
					writer.WriteEntityRef(namespaceToNameTable[nsString]);
					writer.WriteEndAttribute();
				}
				else writer.WriteAttributeString("resource", RdfNamespaceURI, nsString);
				writer.WriteEndElement();
			}
			// Closes owl:Ontology before any classes are written, so the header holds only
			// imports.
			writer.WriteEndElement();

			// owl:Class and owl:Restriction
			if (this.ClassesExporting != null) this.ClassesExporting(this, new ExportStatusEventArgs(writer));
			foreach (IReference<OwlClass> reference in this.classes)
				reference.Resolve().ToXml(writer);
			if (this.ClassesExported != null) this.ClassesExported(this, new ExportStatusEventArgs(writer));
			
			// owl:ObjectProperty and owl:DatatypeProperty
			if (this.PropertiesExporting != null) this.PropertiesExporting(this, new ExportStatusEventArgs(writer));
			// Object properties are written before datatype properties, each in its collection's
			// order.
			foreach (IReference<OwlObjectProperty> reference in this.objProperties)
				reference.Resolve().ToXml(writer);
			foreach (IReference<OwlDatatypeProperty> reference in this.dataProperties)
				reference.Resolve().ToXml(writer);
			if (this.PropertiesExported != null) this.PropertiesExported(this, new ExportStatusEventArgs(writer));			

			// instances
			if (this.InstancesExporting != null) this.InstancesExporting(this, new ExportStatusEventArgs(writer));
			foreach (IReference<OwlInstance> reference in this.instances)
				reference.Resolve().ToXml(writer);
			if (this.InstancesExported != null) this.InstancesExported(this, new ExportStatusEventArgs(writer));

			// Closes rdf:RDF, the one element still open at this point.
			writer.WriteEndElement();
			writer.WriteEndDocument();
			writer.Flush();
			writer.Close();
		}

		/// <summary>
		/// Writes only the given instance element to the given XmlWriter.
		/// </summary>
		/// <param name="instance"></param>
		/// <param name="writer"></param>
		public void ExportInstance(OwlInstance instance, XmlWriter writer)
		{
			// Writes no document, root or namespace declarations, and reads nothing from this
			// ontology.
			instance.ToXml(writer);
		}
		#endregion

		public void Save(string filePath)
		{
			using (FileStream stream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
				this.Save(stream);
		}

		public void Save(Stream stream)
		{
			// With a storage attached, the storage decides the format; without one, the output is
			// the RDF/XML from Export.
			if (this.storage != null) this.storage.Save(stream);
			else this.Export(stream);
		}

		public static Ontology Load(string filePath)
		{
			// Each call uses a new loader and returns whatever ontology it holds after Load
			// finishes.
			OntologyLoader loader = new OntologyLoader();
			loader.Load(filePath);
			return loader.Ontology;
		}

		public static Ontology Load(Uri uri)
		{
			OntologyLoader loader = new OntologyLoader();
			loader.Load(uri);
			return loader.Ontology;
		}

		public static Ontology Load(Stream stream)
		{
			OntologyLoader loader = new OntologyLoader();
			loader.Load(stream);
			return loader.Ontology;
		}

		private static void ParsePropertyScope(XmlReader reader, Ontology o, Dictionary<string, Ontology> ontologyTable, OwlCollectionClass scope, string scopeType)
		{
			// Example: scopeType "domain" makes the loop stop at the closing rdfs:domain element;
			// the prefix is matched literally, so markup using another prefix for RDFS is not
			// detected here.
			string endScopeType = "rdfs:" + scopeType;
			// The attribute form, as in rdfs:range with rdf:resource, holds a single class; the
			// method returns without reading any further.
			if (reader.HasAttributes)
			{
				string resource = reader.GetAttribute("rdf:resource");
				scope.Add(ParsePropertyScopeType(o, ontologyTable, resource));
				return;
			}
			// Otherwise reads forward through the nested markup, adding each owl:Class that
			// carries attributes by its rdf:about, until the matching end element.
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					if (reader.Name == "owl:Class" && reader.HasAttributes)
					{
						string about = reader.GetAttribute("rdf:about");
						scope.Add(ParsePropertyScopeType(o, ontologyTable, about));
					}
				}
				else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == endScopeType) break;
			}
		}
		
		private static IReference<OwlClass> ParsePropertyScopeType(Ontology o, Dictionary<string, Ontology> ontologyTable, string resource)
		{
			string[] splitResource = resource.Split(new char[] { '#' }, StringSplitOptions.RemoveEmptyEntries);
			string urlFragment = splitResource.Length == 1 ? splitResource[0] : splitResource[1];
			// With three or more pieces the second piece becomes the fragment and the namespace is
			// left empty, so lookup falls to this ontology.
			string nameSpace = splitResource.Length == 2 ? splitResource[0] : string.Empty;
			IReference<OwlClass> reference = null;
			Ontology ontology = o;
			if (!string.IsNullOrEmpty(nameSpace))
			{
				// The "#" removed by Split is added back before searching, so the namespace must
				// be registered with its trailing "#"; an unregistered one leaves the lookup on
				// this ontology.
				OwlNamespace owlNamespace = o.Namespaces.GetByValue(nameSpace + "#");
				// When the prefix names no entry in ontologyTable, TryGetValue sets ontology to
				// null, and the resource is kept whole below.
				if (owlNamespace != null) ontologyTable.TryGetValue(owlNamespace.Name, out ontology);
			}
			if (ontology != null)
			{
				// A class already present gets a strong reference to the object; one not yet
				// present gets a weak reference made of the ontology and fragment name.
				OwlClass owlClass = ontology.Classes[urlFragment];
				if (owlClass != null) reference = new StrongReference<OwlClass>(owlClass);
				else reference = new WeakReference<OwlClass>(ontology, urlFragment);
			}
			// A class of no known ontology keeps its whole resource, as the loader does.
			if (reference == null)
				reference = new WeakReference<OwlClass>(null, resource);
			return reference;
		}
	}
}
