/*
 * Reads an OWL ontology written as RDF/XML and builds an Ontology from it, holding classes, object
 * and datatype properties, restrictions and instances. The path and URI overloads open a stream
 * and pass it to Load(Stream), which makes one forward pass with an XmlReader and picks a branch
 * by element name. References are resolved through a per-call table that maps namespace prefixes
 * to ontologies. A reference to something not yet parsed is kept as a name-only WeakReference, and
 * a final pass links pending class parents and restriction properties. Imports are loaded by child
 * loaders that share this loader's schemaTable, so a base URI already in the table is not fetched
 * again. Each parsed object goes through a Loading/Loaded event pair whose handlers can cancel it,
 * unless SuppressEvents is set, in which case it is added directly; set the flags before calling
 * Load.
 */
using System;
using System.IO;
using System.Net;
using System.Xml;
using System.Collections.Generic;

namespace Lanteno.Core
{
    /// <summary>
    /// Specifies methods and properties required for loading 
    /// semantic web ontologies (defined in .owl files) into memory.
    /// </summary>
    public class OntologyLoader
    {
        #region Fields

        /// <summary>
        /// Target that the OnXLoad methods add to. Load(Stream) replaces it with a new Ontology
        /// when it is null or LoadOverwrite is set; otherwise objects from successive Load calls
        /// accumulate in the same instance.
        /// </summary>
        private Ontology ontology;
        /// <summary>
        /// A table of imported ontologies, indexed by their base namespace,
        /// used to dramatically reduce the size of the ontology dataset
        /// in memory.
        /// </summary>
        private Dictionary<string, Ontology> schemaTable;

        /// <summary>
        /// Loader-specific ontology parsing optimization flags
        /// </summary>
        private Ontology.Optimization optimizations;

        /// <summary>
        /// Determines whether the ontology loader should load the ontology 
        /// or just pull out the ontology metadata.
        /// </summary>
        private bool loadSchema = true;

        /// <summary>
        /// Determines whether the ontology loader should load the ontology instances 
        /// or ignore them.
        /// </summary>
        private bool loadInstances = true;

        /// <summary>
        /// Determines whether the ontology loader should parse the instances
        /// xml format or simply load the file into memory and wait for
        /// the application to parse the format itself.
        /// </summary>
        private bool parseInstances = true;

        /// <summary>
        /// Determines whether ontology loading events should be supressed and
        /// objects automatically added to the ontology, or left hanging 
        /// until an event for each object is triggered.
        /// </summary>
        private bool suppressEvents = false;

        /// <summary>
        /// Determines whether loading an ontology should load it into the
        /// ontology we currently have, or create a new ontology to store
        /// loaded object data.
        /// </summary>
        private bool loadOverwrite = false;

        #endregion Fields

        #region Events

        /// <summary>
        /// Backing delegates for the eight public events, kept as explicit fields so the OnXLoad
        /// methods can test them for null and invoke them directly. Each kind of object has a
        /// Loading delegate, fired before the object is added, and a Loaded delegate, fired after.
        /// </summary>
        private ObjectLoadingHandler classLoadingHandler;
        private ObjectLoadingHandler classLoadedHandler;
        private ObjectLoadingHandler objectPropertyLoadingHandler;
        private ObjectLoadingHandler objectPropertyLoadedHandler;
        private ObjectLoadingHandler datatypePropertyLoadingHandler;
        private ObjectLoadingHandler datatypePropertyLoadedHandler;
        private ObjectLoadingHandler instanceLoadingHandler;
        private ObjectLoadingHandler instanceLoadedHandler;

        /// <summary>
        /// Occurs while a OWL class is being loaded.
        /// </summary>
        public event ObjectLoadingHandler ClassLoading
        {
            // Combining with += on a null field yields the single handler, and removing the last
            // handler sets the field back to null, which OnClassLoad reads as no subscriber.
            add { classLoadingHandler += value; }
            remove { classLoadingHandler -= value; }
        }

        /// <summary>
        /// Occurs after a OWL class is loaded.
        /// </summary>
        public event ObjectLoadingHandler ClassLoaded
        {
            // Loaded handlers run even when a Loading handler has set Cancel, so they also see
            // classes that were kept out of the ontology and can check e.Cancel to tell.
            add { classLoadedHandler += value; }
            remove { classLoadedHandler -= value; }
        }

        /// <summary>
        /// Occurs while a OWL object property is being loaded.
        /// </summary>
        public event ObjectLoadingHandler ObjectPropertyLoading
        {
            // Handlers receive the OwlObjectProperty in e.Object with its label, domain, range,
            // characteristic flags and inverse already filled in, because the event fires only at
            // the element's end tag or for an empty element.
            add { objectPropertyLoadingHandler += value; }
            remove { objectPropertyLoadingHandler -= value; }
        }

        /// <summary>
        /// Occurs after a OWL object property is loaded.
        /// </summary>
        public event ObjectLoadingHandler ObjectPropertyLoaded
        {
            add { objectPropertyLoadedHandler += value; }
            remove { objectPropertyLoadedHandler -= value; }
        }

        /// <summary>
        /// Occurs while a OWL datatype property is being loaded.
        /// </summary>
        public event ObjectLoadingHandler DatatypePropertyLoading
        {
            // Setting Cancel keeps the property out of Ontology.DatatypeProperties, but any
            // Subproperties link to an already loaded parent was made during parsing and stays in
            // place.
            add { datatypePropertyLoadingHandler += value; }
            remove { datatypePropertyLoadingHandler -= value; }
        }

        /// <summary>
        /// Occurs after a OWL datatype property is loaded.
        /// </summary>
        public event ObjectLoadingHandler DatatypePropertyLoaded
        {
            add { datatypePropertyLoadedHandler += value; }
            remove { datatypePropertyLoadedHandler -= value; }
        }

        /// <summary>
        /// Occurs while a OWL instance is being loaded.
        /// </summary>
        public event ObjectLoadingHandler InstanceLoading
        {
            // Raised only for instances written as typed elements; instances that come from
            // rdf:Description blocks are added to the ontology directly and raise no event.
            add { instanceLoadingHandler += value; }
            remove { instanceLoadingHandler -= value; }
        }

        /// <summary>
        /// Occurs after a OWL instance is loaded.
        /// </summary>
        public event ObjectLoadingHandler InstanceLoaded
        {
            add { instanceLoadedHandler += value; }
            remove { instanceLoadedHandler -= value; }
        }

        #endregion Events

        /// <summary>
        /// Only the schema table is created here. The ontology itself is created by Load(Stream)
        /// when none has been assigned, and ImportOntology replaces the table of each child loader
        /// with its own so that one table is shared across an import chain.
        /// </summary>
        public OntologyLoader()
        {
            schemaTable = new Dictionary<string, Ontology>();
        }

        #region Properties

        /// <summary>
        /// Gets or sets the ontology where the output of the 
        /// ontology loading process will be stored.
        /// </summary>
        public Ontology Ontology
        {
            get
            {
                // May be null before the first Load call unless a caller assigns one.
                return ontology;
            }
            set
            {
                // Assigning an ontology before Load makes loading merge into it unless
                // LoadOverwrite is set; ImportOntology uses this to hand a child loader an empty
                // ontology already registered in the shared table.
                ontology = value;
            }
        }

        /// <summary>
        /// Gets the table of known ontologies loaded from the 
        /// ontology loading process.
        /// </summary>
        public Dictionary<string, Ontology> SchemaTable
        {
            get
            {
                // Returns the live dictionary, which ImportOntology also gives to every child
                // loader, so all loaders in one import chain read and write the same entries,
                // keyed by import URI with any trailing '#' removed.
                return schemaTable;
            }
        }

        /// <summary>
        /// Gets or sets a reference to a ontology loader optimization
        /// object that holds flags referring to query optimization flags
        /// that should be passed to all loaded ontologies.
        /// </summary>
        public Ontology.Optimization Optimizations
        {
            get
            {
                // Null by default, in which case Load(Stream) gives each loaded ontology a clone
                // of Ontology.GlobalOptimizations.
                return optimizations;
            }
            set
            {
                // A value set here is assigned to each loaded ontology as it is, without cloning
                // at that point; the LoadSelf drop-in loader receives a clone with LoadSelf
                // cleared.
                optimizations = value;
            }
        }


        /// <summary>
        /// Gets or sets the flag that determines whether the
        /// ontology loader should load the ontology schema
        /// or just pull out the ontology metadata.
        /// </summary>
        public bool LoadSchema
        {
            get
            {
                // Checked where a parsed class or property would be added to the ontology or
                // linked to a known parent or inverse. Parsing and events go on when it is false,
                // and classes declared through rdf:Description are added without checking it.
                return loadSchema;
            }
            set
            {
                // Read during parsing, so changing it while a Load call runs on another thread
                // mixes both settings within one document.
                loadSchema = value;
            }
        }

        /// <summary>
        /// Gets or sets the flag that determines whether the
        /// ontology loader should load the ontology instances
        /// or ignore them.
        /// </summary>
        public bool LoadInstances
        {
            get
            {
                // Checked only when a typed instance element is added, in OnInstanceLoad or on the
                // suppressed path. It does not stop instances from being parsed, and instances
                // from rdf:Description blocks are added regardless.
                return loadInstances;
            }
            set
            {
                // The LoadSelf drop-in loader sets this to false together with ParseInstances.
                loadInstances = value;
            }
        }

        /// <summary>
        /// Gets or sets the flag that determines whether the ontology 
        /// loader should parse the instances xml format or simply load 
        /// the file into memory and wait for the application to parse 
        /// the format itself.
        /// </summary>
        public bool ParseInstances
        {
            get
            {
                // When false, an element that matches none of the recognized schema names is
                // skipped whole with ReadSubtree, so no typed instances are built; rdf:Description
                // blocks are still processed.
                return parseInstances;
            }
            set
            {
                // Takes effect for elements read after it is set, since the flag is tested per
                // element inside the read loop.
                parseInstances = value;
            }
        }

        /// <summary>
        /// Gets or sets the flag that determines whether ontology 
        /// loading events should be supressed and objects 
        /// automatically added to the ontology, or left hanging 
        /// until an event for each object is triggered.
        /// </summary>
        public bool SuppressEvents
        {
            get
            {
                // When true, no Loading or Loaded events fire and objects go straight into the
                // current ontology, subject to LoadSchema or LoadInstances, so individual objects
                // can no longer be cancelled.
                return suppressEvents;
            }
            set
            {
                // Also changes which ontology receives objects: the suppressed path adds to the
                // local current ontology, while OnXLoad adds to the Ontology property, and the two
                // differ after a LoadSelf swap.
                suppressEvents = value;
            }
        }

        /// <summary>
        /// Gets or sets the flag that determines whether loading an 
        /// ontology should load it into the
        /// ontology we currently have, or create a new ontology to store
        /// loaded object data.
        /// </summary>
        public bool LoadOverwrite
        {
            get
            {
                // Read once, at the start of Load(Stream).
                return loadOverwrite;
            }
            set
            {
                // True makes every Load call start from a fresh Ontology and drop the reference to
                // any previous or preassigned one, so the Ontology property then holds only the
                // last document loaded.
                loadOverwrite = value;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Loads an ontology from the specified file path.
        /// </summary>
        /// <param name="filePath">The file path of the ontology to be loaded.</param>
        public void Load(string filePath)
        {
            // The using block disposes the file stream after Load(Stream) returns or throws. The
            // XmlReader there also closes the stream because CloseInput is set, and a second
            // Dispose on a stream has no further effect.
            using (FileStream fs = File.OpenRead(filePath))
            {
                Load(fs);
            }
        }

        /// <summary>
        /// Loads an ontology from the specified URL.
        /// </summary>
        /// <param name="uri">The URL of the ontology to be loaded.</param>
        public void Load(Uri uri)
        {
            // a failed request or a malformed ontology is thrown to the caller
            WebRequest wr = WebRequest.Create(uri);
            // Any scheme that WebRequest.Create accepts can be used, so file URIs are read here as
            // well as HTTP ones; an unsupported scheme throws NotSupportedException from Create.
            WebResponse response = wr.GetResponse();
            using (Stream s = response.GetResponseStream())
            {
                // Parsing runs while the response is open, so a slow or very large remote ontology
                // keeps the connection open for the whole parse.
                Load(s);
            }
            // Closed only after the using block has disposed the response stream and parsing has
            // finished.
            response.Close();
        }

        /// <summary>
        /// Loads an ontology from the specified stream object
        /// (typically from a file or a URL).
        /// </summary>
        /// <param name="stream">
        /// A stream containing an .owl ontology file contents.
        /// </param>
        public void Load(Stream stream)
        {
            // Unless LoadOverwrite is set, the loader's ontology is reused across calls, so
            // loading several files into one loader merges them into a single Ontology.
            if (ontology == null || loadOverwrite)
                ontology = new Ontology();
            // set the optimizations for the owl ontology schema we're currently loading
            Ontology currentOntology = ontology;
            // Reassigned on every call, replacing any optimizations already present on a
            // preassigned ontology. Cloning the global set keeps later changes to this ontology's
            // flags from altering Ontology.GlobalOptimizations.
            currentOntology.Optimizations = (optimizations == null) ?
                (Ontology.Optimization)Ontology.GlobalOptimizations.Clone() : optimizations;

            // store the namespaces defined within the owl stream
            Dictionary<string, Ontology> ontologyTable = new Dictionary<string, Ontology>();

            // use a streaming xml reader rather than xmldocument, specially on
            // large files, the performance difference is huge
            XmlReaderSettings settings = new XmlReaderSettings();
            // allow entity names in xml to be generally recognized and expanded,
            // within the platform's usual bound on expanded entity text
            settings.DtdProcessing = DtdProcessing.Parse;
            settings.MaxCharactersFromEntities = 10000000;
            // internal entities are expanded, external ones are never resolved
            settings.XmlResolver = null;
            // With CloseInput set, reader.Close after the loop also closes the caller's stream, so
            // callers get their stream back closed once Load returns.
            settings.CloseInput = true;
            // Malformed XML or a DTD error surfaces as an XmlException from the Read calls below,
            // leaving whatever was already added in the ontology.
            XmlReader reader = XmlReader.Create(stream, settings);

            // Single forward pass. Each branch consumes its element's children in its own Read
            // loop and stops on that element's end tag, so the outer loop resumes at the next
            // sibling. The top-level branches compare qualified names such as owl:Class, so
            // documents must use the rdf, rdfs and owl prefixes literally. ontologyTable, built
            // from rdf:RDF and the imports, maps a prefix name, or for placeholders a raw URI, to
            // the ontology that holds its names.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    // The root element's namespace declarations fill the current ontology's
                    // default namespace, base namespace and prefix list, which every later
                    // reference lookup depends on, so this branch must run before any class or
                    // property is read.
                    if (reader.Name == "rdf:RDF")
                    {
                        if (reader.HasAttributes)
                        {
                            // Attributes are visited by index; MoveToAttribute leaves the reader
                            // on an attribute, and the next Read moves back into element content.
                            for (int i = 0; i < reader.AttributeCount; i++)
                            {
                                reader.MoveToAttribute(i);
                                string value = reader.Value;
                                // A bare xmlns attribute has LocalName xmlns and no prefix, so it
                                // sets the default namespace exactly as written, keeping any
                                // trailing '#'.
                                if (reader.LocalName == "xmlns")
                                {
                                    currentOntology.DefaultNamespace = value;
                                }
                                else if (reader.Prefix == "xmlns")
                                {
                                    string localName = reader.LocalName;
                                    // xmlns:base is treated like xml:base. Trailing '#' characters
                                    // are trimmed, so a value ending in 'onto#' is stored ending
                                    // in 'onto'.
                                    if (localName == "base")
                                    {
                                        currentOntology.BaseNamespace = value.TrimEnd('#');
                                    }
                                    else
                                    {
                                        // Other prefixed declarations become OwlNamespace entries
                                        // of prefix and URI. Later reference lookups search these
                                        // entries by value, passing the URI part of a reference
                                        // with '#' appended.
                                        OwlNamespace ns = new OwlNamespace(localName, value);
                                        currentOntology.Namespaces.Add(ns);
                                    }
                                }
                                else if (reader.Prefix == "xml")
                                {
                                    // Attributes with the xml prefix other than base, such as
                                    // xml:lang, are ignored.
                                    string localName = reader.LocalName;
                                    if (localName == "base")
                                    {
                                        currentOntology.BaseNamespace = value.TrimEnd('#');
                                    }
                                }
                            }

                            // determine base namespace and default namespace
                            if (string.IsNullOrEmpty(currentOntology.BaseNamespace) && string.IsNullOrEmpty(currentOntology.DefaultNamespace))
                            {
                                // With neither namespace declared, both get a fixed placeholder
                                // value, the default being the base plus '#'.
                                currentOntology.BaseNamespace = "http://www.owl-ontologies.com/unnamed.owl";
                                currentOntology.DefaultNamespace = "http://www.owl-ontologies.com/unnamed.owl#";
                            }
                            else if (string.IsNullOrEmpty(currentOntology.BaseNamespace))
                            {
                                // Only a default namespace was declared, so the base is derived by
                                // trimming '#': a default ending in 'onto#' gives a base ending in
                                // 'onto'.
                                currentOntology.BaseNamespace = currentOntology.DefaultNamespace.TrimEnd('#');
                            }
                            else if (string.IsNullOrEmpty(currentOntology.DefaultNamespace))
                            {
                                // Only a base was declared, so the default is base plus '#', the
                                // reverse of the case above.
                                currentOntology.DefaultNamespace = currentOntology.BaseNamespace + "#";
                            }

                            // map the prefix of the default namespace to the current ontology
                            OwlNamespace defaultNamespace = currentOntology.Namespaces.GetByValue(currentOntology.DefaultNamespace);
                            // The prefix bound to the default namespace becomes the key in
                            // ontologyTable for the current ontology, so prefixed references in
                            // this document resolve back to it; with no such prefix nothing is
                            // registered here, and prefixed instance elements of this document
                            // find no ontology.
                            if (defaultNamespace != null)
                            {
                                // The drop-in loader fetches the base namespace as a separate
                                // document, with instances off and LoadSelf cleared so it does not
                                // recurse again. Its result replaces currentOntology for the rest
                                // of this call, while the loader's Ontology property keeps the
                                // ontology created at the top of the method.
                                if (currentOntology.Optimizations.LoadSelf)
                                {
                                    // load the ontology into itself, so owl:Thing offset nodes
                                    // get mapped to actual nodes, but don't parse individuals
                                    // since we'll just be overwriting this current one that's
                                    // being loaded anyway
                                    Uri baseUri = new Uri(currentOntology.BaseNamespace);
                                    // A fresh loader gets its own schema table and no event
                                    // handlers, so nothing of this loader's configuration carries
                                    // over except the cloned optimizations.
                                    OntologyLoader dropIn = new OntologyLoader();
                                    dropIn.LoadInstances = false;
                                    dropIn.ParseInstances = false;
                                    dropIn.Optimizations = (Ontology.Optimization)currentOntology.Optimizations.Clone();
                                    dropIn.Optimizations.LoadSelf = false;
                                    // Runs synchronously; new Uri throws if the base namespace is
                                    // not an absolute URI, and any failure of the nested request
                                    // or parse propagates out of this Load call.
                                    dropIn.Load(baseUri);

                                    // Load(Stream) creates an ontology for a loader whose Ontology
                                    // was null, so after a nested load that returns normally this
                                    // is set.
                                    if (dropIn.Ontology != null)
                                    {
                                        currentOntology = dropIn.Ontology;
                                    }
                                }

                                // The prefix is registered after any swap, so it points at the
                                // drop-in ontology when LoadSelf ran and at the current one
                                // otherwise.
                                ontologyTable[defaultNamespace.Name] = currentOntology;
                            }
                        }
                    }
                    else if (reader.Name == "owl:Ontology")
                    {
                        // An empty owl:Ontology has no imports and produces no end tag, so
                        // entering the loop below would read on into the rest of the document
                        // looking for </owl:Ontology>.
                        if (reader.IsEmptyElement)
                            continue;
                        // Scans the header's children up to its end tag and acts only on
                        // owl:imports; labels, comments and version information are passed over.
                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                if (reader.Name == "owl:imports")
                                {
                                    // Imports are stored without a trailing '#', and the duplicate
                                    // test also checks the '#' form. An owl:imports without
                                    // rdf:resource makes GetAttribute return null and TrimEnd
                                    // throw, ending the load.
                                    string uri = reader.GetAttribute("rdf:resource").TrimEnd('#');
                                    if (!currentOntology.Imports.Contains(uri) && !currentOntology.Imports.Contains(uri + '#'))
                                    {
                                        currentOntology.Imports.Add(uri);
                                    }

                                    // the dublin core namespace is not imported
                                    Uri dc = new Uri(uri + '#');
                                    // The URI with '#' appended, as formatted by Uri, is compared
                                    // against one fixed namespace string, and only that namespace
                                    // is left unfetched; every other import is loaded, even one
                                    // whose prefix is not declared.
                                    if (dc.ToString() != "http://purl.org/dc/elements/1.1/#")
                                    {
                                        // Loads the import synchronously, or returns the copy
                                        // already in the shared schema table.
                                        Ontology imports = ImportOntology(uri);
                                        // Only an import whose URI plus '#' matches a declared
                                        // namespace gets a prefix key in ontologyTable; any other
                                        // import is loaded and cached but cannot be reached by
                                        // prefix from this document.
                                        OwlNamespace ns = currentOntology.Namespaces.GetByValue(dc.ToString());
                                        if (ns != null)
                                        {
                                            ontologyTable[ns.Name] = imports;
                                        }
                                    }
                                }
                            }
                            else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "owl:Ontology")
                            {
                                // Ends the header scan; the outer loop continues after
                                // </owl:Ontology>.
                                break;
                            }
                        }
                    }

                    // owl:Class
                    else if (reader.Name == "owl:Class")
                    {
                        // rdf:ID is preferred over rdf:about. When neither is present, only the
                        // element itself is passed over and the outer loop goes on to read its
                        // children.
                        string value = reader.GetAttribute("rdf:ID");
                        if (string.IsNullOrEmpty(value))
                        {
                            value = reader.GetAttribute("rdf:about");
                            if (string.IsNullOrEmpty(value))
                                continue;
                        }

                        // Splits at the first '#': 'onto#Dog' gives uri 'onto' and name 'Dog',
                        // while a bare 'Dog', the usual rdf:ID form, gives an empty uri and name
                        // 'Dog'. The class is named by the part after '#' and is placed in the
                        // current ontology.
                        int tokenIndex = value.IndexOf('#');
                        string uri = (tokenIndex >= 0) ? value.Substring(0, tokenIndex) : string.Empty;
                        string name = (tokenIndex >= 0) ? value.Substring(tokenIndex + 1, value.Length - (tokenIndex + 1)) : value;

                        // Created before its children are read so that restrictions and subclass
                        // links can refer to it while it is being filled.
                        OwlClass cls = new OwlClass(name);

                        // an empty element has no children to read
                        if (reader.IsEmptyElement)
                        {
                            // An empty element has no end tag, so the class is delivered here;
                            // otherwise delivery waits for </owl:Class>. With events on,
                            // OnClassLoad decides whether the class is added; with events
                            // suppressed, LoadSchema alone decides.
                            if (!suppressEvents)
                                OnClassLoad(new ObjectLoadingEventArgs(cls));
                            else if (loadSchema)
                                currentOntology.Classes.Add(cls);
                            continue;
                        }

                        // Reads the class's children until </owl:Class>; child elements that match
                        // no branch, and text or comment nodes, are passed over.
                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                // Matched by local name, so a label under any prefix is taken.
                                // ReadString collects the text content, and with several labels
                                // the last one wins.
                                if (reader.LocalName == "label")
                                {
                                    cls.Label = reader.ReadString();
                                }
                                // owl:Class/rdfs:subClassOf
                                else if (reader.LocalName == "subClassOf")
                                {
                                    // A subClassOf with attributes names its parent directly; one
                                    // without attributes wraps restrictions, handled further down.
                                    if (reader.HasAttributes)
                                    {
                                        string resource = reader.GetAttribute("rdf:resource");
                                        int tokenIndex2 = resource.IndexOf('#');
                                        string uri2 = (tokenIndex2 >= 0) ? resource.Substring(0, tokenIndex2) : string.Empty;
                                        // Same split as for the class itself: 'onto#Animal' gives
                                        // uri2 'onto' and name2 'Animal'; a bare name leaves uri2
                                        // empty, and the parent is then looked up in the current
                                        // ontology.
                                        string name2 = (tokenIndex2 >= 0) ? resource.Substring(tokenIndex2 + 1, resource.Length - (tokenIndex2 + 1)) : resource;

                                        Ontology o = currentOntology;
                                        // A reference with a namespace part is looked up through
                                        // its declared prefix. A namespace not declared on rdf:RDF
                                        // gets a placeholder ontology holding a stub class of that
                                        // name, so such a parent resolves to the stub at once.
                                        if (!string.IsNullOrEmpty(uri2))
                                        {
                                            OwlNamespace ns = currentOntology.Namespaces.GetByValue(uri2 + "#");
                                            if (ns != null)
                                            {
                                                // TryGetValue sets o to null when the prefix has no
                                                // ontology in the table, which happens for a
                                                // declared namespace that is neither the default nor
                                                // an import; the null check below then drops the
                                                // link.
                                                ontologyTable.TryGetValue(ns.Name, out o);
                                            }
                                            else
                                            {
                                                // unknown namespace: create a placeholder ontology for it
                                                Ontology childOntology = null;
                                                // Placeholder ontologies live only in this call's
                                                // ontologyTable, keyed by the URI without '#', so
                                                // repeated references to the same undeclared
                                                // namespace share one placeholder, and prefix names
                                                // and raw URIs share one key space.
                                                if (!ontologyTable.TryGetValue(uri2, out childOntology))
                                                {
                                                    childOntology = new Ontology();
                                                    childOntology.BaseNamespace = uri2;
                                                    childOntology.DefaultNamespace = childOntology.BaseNamespace + "#";
                                                    ontologyTable[uri2] = childOntology;
                                                }

                                                // A stub class is added once per name, so two
                                                // classes naming the same external parent both link
                                                // to one stub.
                                                if (!childOntology.Classes.Contains(name2))
                                                {
                                                    OwlClass owlClass = new OwlClass(name2);
                                                    childOntology.Classes.Add(owlClass);
                                                }

                                                o = childOntology;
                                            }
                                        }

                                        // it is possible the owl-file is corrupt an the uri is not filled by
                                        // a namespace in any of the owl-tags. If this is the case, we skip the
                                        // import of the class.
                                        if (o == null)
                                            continue;

                                        // A parent already in o is linked now; one defined later
                                        // in this file is kept by name and linked by the pass
                                        // after the loop.
                                        OwlClass parentClass = o.Classes[name2];
                                        if (parentClass != null)
                                        {
                                            // With LoadSchema off, a parent that is already known
                                            // is not linked at all, while a pending parent is
                                            // still recorded and later linked by the pass after
                                            // the loop.
                                            if (loadSchema)
                                                parentClass.Subclasses.Add(cls);
                                        }
                                        // the parent class hasn't been loaded yet, so
                                        // keep a reference to it by name
                                        else
                                        {
                                            // Records the ontology and name; after parsing, the
                                            // resolution loop calls Resolve on it and, when that
                                            // finds the class, adds cls to its Subclasses. Only
                                            // one pending parent is held per class, so a later
                                            // pending subClassOf replaces an earlier one.
                                            cls.Parent = new WeakReference<OwlClass>(o, name2);
                                        }
                                        // Returns to the class loop; a subClassOf carrying a
                                        // resource attribute is normally empty, so no end tag is
                                        // left to consume.
                                        continue;
                                    }

                                    // owl:Class/rdfs:subClassOf/owl:Restriction
                                    while (reader.Read())
                                    {
                                        if (reader.NodeType == XmlNodeType.Element)
                                        {
                                            // owl:Class/rdfs:subClassOf/owl:Restriction
                                            if (reader.Name == "owl:Restriction")
                                            {
                                                // Stays null until a cardinality element is read,
                                                // and a Restriction without one is dropped at its
                                                // end tag. The class side of every restriction is
                                                // the class being parsed.
                                                OwlRestriction restriction = null;
                                                IReference<OwlClass> classReference = new StrongReference<OwlClass>(cls);
                                                // Stays null when owl:onProperty is missing or its
                                                // ontology cannot be found, and is then passed as
                                                // null to the restriction constructors.
                                                IReference<OwlProperty> propertyReference = null;

                                                while (reader.Read())
                                                {
                                                    if (reader.NodeType == XmlNodeType.Element)
                                                    {
                                                        // owl:onProperty must come before the cardinality
                                                        // element, because the restriction is built with
                                                        // whatever propertyReference holds when the
                                                        // cardinality is read: cardinality first, then
                                                        // onProperty, builds a restriction with a null
                                                        // property.
                                                        if (reader.Name == "owl:onProperty")
                                                        {
                                                            string resource = reader.GetAttribute("rdf:resource");
                                                            int tokenIndex2 = resource.IndexOf('#');
                                                            string uri2 = (tokenIndex2 >= 0) ? resource.Substring(0, tokenIndex2) : string.Empty;
                                                            string name2 = (tokenIndex2 >= 0) ? resource.Substring(tokenIndex2 + 1, resource.Length - (tokenIndex2 + 1)) : resource;

                                                            // check all the ontologies for the namespace
                                                            Ontology propertyOntology = currentOntology;

                                                            // Same prefix lookup as for classes, but with no
                                                            // placeholder: an undeclared namespace leaves
                                                            // propertyOntology as the current ontology, and a
                                                            // declared prefix missing from the table makes it
                                                            // null, so propertyReference stays null.
                                                            if (!string.IsNullOrEmpty(uri2))
                                                            {
                                                                OwlNamespace ns = currentOntology.Namespaces.GetByValue(uri2 + "#");
                                                                if (ns != null)
                                                                {
                                                                    ontologyTable.TryGetValue(ns.Name, out propertyOntology);
                                                                }
                                                            }

                                                            // at least make sure we find an ontology we need...
                                                            if (propertyOntology != null)
                                                            {
                                                                // Object properties are searched before datatype
                                                                // properties, so a name present in both resolves to
                                                                // the object property.
                                                                if (propertyOntology.ObjectProperties.Contains(name2))
                                                                {
                                                                    propertyReference = new StrongReference<OwlProperty>(propertyOntology.ObjectProperties[name2]);
                                                                }
                                                                else if (propertyOntology.DatatypeProperties.Contains(name2))
                                                                {
                                                                    propertyReference = new StrongReference<OwlProperty>(propertyOntology.DatatypeProperties[name2]);
                                                                }
                                                                // if we're referencing properties that haven't been loaded
                                                                // yet, we need to circumvent this..
                                                                else
                                                                {
                                                                    // A property declared later in the file is kept by
                                                                    // name; the pass after the loop replaces it with a
                                                                    // strong reference once it appears among the object
                                                                    // or datatype properties.
                                                                    propertyReference = new WeakReference<OwlProperty>(propertyOntology, name2);
                                                                }
                                                            }
                                                        }

                                                        // owl:Class/rdfs:subClassOf/owl:Restriction/owl:cardinality
                                                        else if (reader.Name == "owl:cardinality")
                                                        {
                                                            // int.Parse allows surrounding whitespace but throws
                                                            // FormatException on non-numeric text and
                                                            // OverflowException outside the Int32 range, either
                                                            // of which ends the load.
                                                            int cardinality = int.Parse(reader.ReadString());
                                                            restriction = new OwlCardinality(classReference, propertyReference, cardinality);
                                                        }
                                                        // owl:Class/rdfs:subClassOf/owl:Restriction/owl:minCardinality
                                                        else if (reader.Name == "owl:minCardinality")
                                                        {
                                                            int cardinality = int.Parse(reader.ReadString());
                                                            restriction = new OwlMinCardinality(classReference, propertyReference, cardinality);
                                                        }
                                                        // owl:Class/rdfs:subClassOf/owl:Restriction/owl:maxCardinality
                                                        else if (reader.Name == "owl:maxCardinality")
                                                        {
                                                            int cardinality = int.Parse(reader.ReadString());
                                                            restriction = new OwlMaxCardinality(classReference, propertyReference, cardinality);
                                                        }
                                                        else
                                                            continue;
                                                    }
                                                    else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "owl:Restriction")
                                                    {
                                                        // A later cardinality element in the same
                                                        // Restriction replaces the earlier one, so only the
                                                        // last becomes a restriction, and it is added only
                                                        // when the Restriction's end tag is reached.
                                                        if (restriction == null)
                                                            break;
                                                        cls.Restrictions.Add(restriction);
                                                        break;
                                                    }
                                                }
                                            }
                                            else break;
                                        }
                                        else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "rdfs:subClassOf")
                                        {
                                            // Ends the restriction scan at </rdfs:subClassOf>. An
                                            // element child other than owl:Restriction also ends
                                            // it, and the class loop's next Read then moves past
                                            // that element without handling it.
                                            break;
                                        }
                                    }
                                }
                                // owl:Class/owl:disjointWith
                                else if (reader.Name == "owl:disjointWith")
                                {
                                    if (!reader.HasAttributes)
                                    {
                                        // leaves the reader on the element's end, which the loop then reads past
                                        reader.ReadSubtree().Close();
                                        continue;
                                    }
                                    // Expects rdf:resource. Unlike subClassOf, an undeclared
                                    // namespace creates no placeholder: o stays the current
                                    // ontology and the name is looked up there.
                                    string resource = reader.GetAttribute("rdf:resource");
                                    int tokenIndex2 = resource.IndexOf('#');
                                    string uri2 = (tokenIndex2 >= 0) ? resource.Substring(0, tokenIndex2) : string.Empty;
                                    string name2 = (tokenIndex2 >= 0) ? resource.Substring(tokenIndex2 + 1, resource.Length - (tokenIndex2 + 1)) : resource;

                                    Ontology o = currentOntology;
                                    if (!string.IsNullOrEmpty(uri2))
                                    {
                                        OwlNamespace ns = currentOntology.Namespaces.GetByValue(uri2 + "#");
                                        if (ns != null) ontologyTable.TryGetValue(ns.Name, out o);
                                    }

                                    // A disjoint class already loaded is held by a strong
                                    // reference, any other by name; the pass after the loop does
                                    // not convert these, so a disjoint defined later in the file
                                    // stays a name reference.
                                    if (o != null)
                                    {
                                        OwlClass disjoint = o.Classes[name2];
                                        if (disjoint == null)
                                            cls.Disjoints.Add(new WeakReference<OwlClass>(o, name2));
                                        else
                                            cls.Disjoints.Add(new StrongReference<OwlClass>(disjoint));
                                    }
                                }
                                // owl:Class/owl:equivalentClass
                                else if (reader.Name == "owl:equivalentClass")
                                {
                                    // Without attributes the content is an anonymous class
                                    // expression, which is skipped whole and adds no equivalent.
                                    if (!reader.HasAttributes)
                                    {
                                        // leaves the reader on the element's end, which the loop then reads past
                                        reader.ReadSubtree().Close();
                                        continue;
                                    }
                                    string resource = reader.GetAttribute("rdf:resource");
                                    int tokenIndex2 = resource.IndexOf('#');
                                    string uri2 = (tokenIndex2 >= 0) ? resource.Substring(0, tokenIndex2) : string.Empty;
                                    string name2 = (tokenIndex2 >= 0) ? resource.Substring(tokenIndex2 + 1, resource.Length - (tokenIndex2 + 1)) : resource;

                                    // Resolves like subClassOf, including a placeholder ontology
                                    // and stub class for an undeclared namespace, so such an
                                    // equivalent always ends up as a strong reference to the stub.
                                    Ontology o = currentOntology;
                                    if (!string.IsNullOrEmpty(uri2))
                                    {
                                        OwlNamespace ns = currentOntology.Namespaces.GetByValue(uri2 + "#");
                                        if (ns != null)
                                        {
                                            ontologyTable.TryGetValue(ns.Name, out o);
                                        }
                                        else
                                        {
                                            // unknown namespace: create a placeholder ontology for it
                                            Ontology childOntology = null;
                                            if (!ontologyTable.TryGetValue(uri2, out childOntology))
                                            {
                                                childOntology = new Ontology();
                                                childOntology.BaseNamespace = uri2;
                                                childOntology.DefaultNamespace = childOntology.BaseNamespace + "#";
                                                ontologyTable[uri2] = childOntology;
                                            }

                                            if (!childOntology.Classes.Contains(name2))
                                            {
                                                OwlClass owlClass = new OwlClass(name2);
                                                childOntology.Classes.Add(owlClass);
                                            }

                                            o = childOntology;
                                        }
                                    }

                                    if (o != null)
                                    {
                                        // A class found now gives a strong reference and one not
                                        // yet loaded a name reference; like disjoints, name
                                        // references here are not upgraded after parsing.
                                        OwlClass equivalent = o.Classes[name2];
                                        if (equivalent == null)
                                            cls.Equivalents.Add(new WeakReference<OwlClass>(o, name2));
                                        else
                                            cls.Equivalents.Add(new StrongReference<OwlClass>(equivalent));
                                    }
                                }
                            }
                            // </owl:Class>
                            else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "owl:Class")
                            {
                                // Delivery at the end tag means the class enters the ontology only
                                // after all its children are read, so a class naming itself in
                                // subClassOf finds no parent yet and gets a pending reference.
                                if (!suppressEvents)
                                    OnClassLoad(new ObjectLoadingEventArgs(cls));
                                else if (loadSchema)
                                    currentOntology.Classes.Add(cls);
                                break;
                            }
                        }
                    }

                    // owl:ObjectProperty
                    // owl:InverseFunctionalProperty
                    // owl:SymmetricProperty
                    // owl:TransitiveProperty
                    else if (reader.Name == "owl:ObjectProperty" ||
                             reader.Name == "owl:InverseFunctionalProperty" ||
                             reader.Name == "owl:SymmetricProperty" ||
                             reader.Name == "owl:TransitiveProperty")
                    {
                        // The element name is kept so the loop ends at the matching end tag for
                        // whichever of the four forms opened it.
                        string elementName = reader.Name;
                        string value = reader.GetAttribute("rdf:ID");
                        if (string.IsNullOrEmpty(value))
                        {
                            value = reader.GetAttribute("rdf:about");
                            if (string.IsNullOrEmpty(value))
                                continue;
                        }

                        // Same split as for classes; only the part after '#' names the property,
                        // and it is placed in the current ontology.
                        int tokenIndex = value.IndexOf('#');
                        string uri = (tokenIndex >= 0) ? value.Substring(0, tokenIndex) : string.Empty;
                        string name = (tokenIndex >= 0) ? value.Substring(tokenIndex + 1, value.Length - (tokenIndex + 1)) : value;

                        OwlObjectProperty objectProperty = new OwlObjectProperty(name);

                        // reader.Name still holds the element's name, because GetAttribute does
                        // not move the reader; the element form sets the matching characteristic
                        // flag, and owl:ObjectProperty sets none.
                        if (reader.Name == "owl:InverseFunctionalProperty")
                            objectProperty.IsInverseFunctional = true;
                        else if (reader.Name == "owl:SymmetricProperty")
                            objectProperty.IsSymmetric = true;
                        else if (reader.Name == "owl:TransitiveProperty")
                            objectProperty.IsTransitive = true;

                        // Empty elements have no end tag, so the property is delivered here
                        // without reading children.
                        if (reader.IsEmptyElement)
                        {
                            if (!suppressEvents)
                                OnObjectPropertyLoad(new ObjectLoadingEventArgs(objectProperty));
                            else if (loadSchema)
                                currentOntology.ObjectProperties.Add(objectProperty);
                            continue;
                        }

                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                // owl:ObjectProperty/rdfs:label
                                if (reader.LocalName == "label")
                                {
                                    // Any element with local name label sets the label, the last
                                    // one winning.
                                    objectProperty.Label = reader.ReadString();
                                }
                                // owl:ObjectProperty/rdfs:domain
                                else if (reader.Name == "rdfs:domain")
                                {
                                    // ParsePropertyScope reads either the rdf:resource attribute
                                    // or nested owl:Class elements and appends them to the
                                    // property's Domain collection, returning on the matching end
                                    // tag.
                                    ParsePropertyScope(reader, currentOntology, ontologyTable, objectProperty.Domain, "domain");
                                }
                                // owl:ObjectProperty/rdfs:range
                                else if (reader.Name == "rdfs:range")
                                {
                                    // The range is filled the same way as the domain, into the
                                    // Range collection, so several range classes can accumulate.
                                    ParsePropertyScope(reader, currentOntology, ontologyTable, objectProperty.Range, "range");
                                }
                                // owl:ObjectProperty/rdf:type
                                // this occurs in consolidating ontologies, such as protege's
                                // exports from the knowledge management suite
                                else if (reader.Name == "rdf:type")
                                {
                                    // Only the four characteristic URIs are recognized, and the
                                    // comparison is exact and case-sensitive; other rdf:type
                                    // values, including the plain object property type, change
                                    // nothing.
                                    string resource = reader.GetAttribute("rdf:resource");
                                    if (resource == "http://www.w3.org/2002/07/owl#FunctionalProperty")
                                    {
                                        objectProperty.IsFunctional = true;
                                    }
                                    else if (resource == "http://www.w3.org/2002/07/owl#InverseFunctionalProperty")
                                    {
                                        objectProperty.IsInverseFunctional = true;
                                    }
                                    else if (resource == "http://www.w3.org/2002/07/owl#SymmetricProperty")
                                    {
                                        objectProperty.IsSymmetric = true;
                                    }
                                    else if (resource == "http://www.w3.org/2002/07/owl#TransitiveProperty")
                                    {
                                        objectProperty.IsTransitive = true;
                                    }
                                }
                                // owl:ObjectProperty/owl:inverseOf
                                else if (reader.Name == "owl:inverseOf")
                                {
                                    // The inverse is linked only when it is already loaded; with
                                    // LoadSchema on, the link is made on both sides, replacing any
                                    // inverse the other property held before. When the inverse
                                    // comes later in the file nothing is recorded, and the pair is
                                    // linked only if that later property carries its own
                                    // owl:inverseOf back to this one.
                                    string resource = reader.GetAttribute("rdf:resource");
                                    int tokenIndex2 = resource.IndexOf('#');
                                    string uri2 = (tokenIndex2 >= 0) ? resource.Substring(0, tokenIndex2) : string.Empty;
                                    string name2 = (tokenIndex2 >= 0) ? resource.Substring(tokenIndex2 + 1, resource.Length - (tokenIndex2 + 1)) : resource;

                                    Ontology o = currentOntology;
                                    if (!string.IsNullOrEmpty(uri2))
                                    {
                                        OwlNamespace ns = currentOntology.Namespaces.GetByValue(uri2 + "#");
                                        if (ns != null)
                                            ontologyTable.TryGetValue(ns.Name, out o);
                                    }

                                    if (o != null)
                                    {
                                        OwlObjectProperty inverse = o.ObjectProperties[name2];
                                        if (inverse != null)
                                        {
                                            objectProperty.Inverse = inverse;

                                            if (loadSchema)
                                                inverse.Inverse = objectProperty;
                                        }
                                    }
                                }
                                // owl:ObjectProperty/rdfs:subPropertyOf
                                else if (reader.Name == "rdfs:subPropertyOf")
                                {
                                    // Expects rdf:resource. The parent is resolved with the same
                                    // placeholder rule as subClassOf, giving a stub object
                                    // property for an undeclared namespace.
                                    string resource = reader.GetAttribute("rdf:resource");
                                    int tokenIndex2 = resource.IndexOf('#');
                                    string uri2 = (tokenIndex2 >= 0) ? resource.Substring(0, tokenIndex2) : string.Empty;
                                    string name2 = (tokenIndex2 >= 0) ? resource.Substring(tokenIndex2 + 1, resource.Length - (tokenIndex2 + 1)) : resource;

                                    Ontology o = currentOntology;
                                    if (!string.IsNullOrEmpty(uri2))
                                    {
                                        OwlNamespace ns = currentOntology.Namespaces.GetByValue(uri2 + "#");
                                        if (ns != null)
                                        {
                                            ontologyTable.TryGetValue(ns.Name, out o);
                                        }
                                        else
                                        {
                                            // unknown namespace: create a placeholder ontology for it
                                            Ontology childOntology = null;
                                            if (!ontologyTable.TryGetValue(uri2, out childOntology))
                                            {
                                                childOntology = new Ontology();
                                                childOntology.BaseNamespace = uri2;
                                                childOntology.DefaultNamespace = childOntology.BaseNamespace + "#";
                                                ontologyTable[uri2] = childOntology;
                                            }

                                            // A stub property is added once per name in its
                                            // placeholder ontology.
                                            if (!childOntology.ObjectProperties.Contains(name2))
                                            {
                                                OwlObjectProperty owlObjectProperty = new OwlObjectProperty(name2);
                                                childOntology.ObjectProperties.Add(owlObjectProperty);
                                            }

                                            o = childOntology;
                                        }
                                    }

                                    if (o != null)
                                    {
                                        // A parent already loaded gets this property in its
                                        // Subproperties when LoadSchema is on; otherwise the
                                        // parent is kept by name.
                                        OwlObjectProperty parentObjectProperty = o.ObjectProperties[name2];

                                        if (parentObjectProperty == null)
                                        {
                                            // The pass after the loop resolves only class parents,
                                            // so a pending property parent stays a name reference.
                                            objectProperty.Parent = new WeakReference<OwlObjectProperty>(o, name2);
                                        }
                                        else if (loadSchema)
                                        {
                                            parentObjectProperty.Subproperties.Add(objectProperty);
                                        }
                                    }
                                }
                            }
                            else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == elementName)
                            {
                                // Like classes, the property is delivered only at its end tag,
                                // once its flags and links are complete.
                                if (!suppressEvents)
                                    OnObjectPropertyLoad(new ObjectLoadingEventArgs(objectProperty));
                                else if (loadSchema)
                                    currentOntology.ObjectProperties.Add(objectProperty);
                                break;
                            }
                        }
                    }

                    // owl:DatatypeProperty
                    else if (reader.Name == "owl:DatatypeProperty")
                    {
                        // rdf:ID is preferred over rdf:about; a datatype property with neither is
                        // passed over.
                        string value = reader.GetAttribute("rdf:ID");
                        if (string.IsNullOrEmpty(value))
                        {
                            value = reader.GetAttribute("rdf:about");
                            if (string.IsNullOrEmpty(value))
                                continue;
                        }

                        int tokenIndex = value.IndexOf('#');
                        string uri = (tokenIndex >= 0) ? value.Substring(0, tokenIndex) : string.Empty;
                        string name = (tokenIndex >= 0) ? value.Substring(tokenIndex + 1, value.Length - (tokenIndex + 1)) : value;

                        // Named by the part after '#', as with the other schema objects.
                        OwlDatatypeProperty datatypeProperty = new OwlDatatypeProperty(name);

                        // Empty elements have no end tag and are delivered here without reading
                        // children.
                        if (reader.IsEmptyElement)
                        {
                            if (!suppressEvents)
                                OnDatatypePropertyLoad(new ObjectLoadingEventArgs(datatypeProperty));
                            else if (loadSchema)
                                currentOntology.DatatypeProperties.Add(datatypeProperty);
                            continue;
                        }

                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                // owl:DatatypeProperty/rdfs:label
                                if (reader.LocalName == "label")
                                {
                                    // Any element with local name label sets the label, the last
                                    // one winning.
                                    datatypeProperty.Label = reader.ReadString();
                                }
                                // owl:DatatypeProperty/rdfs:domain
                                else if (reader.Name == "rdfs:domain")
                                {
                                    // The domain is read by ParsePropertyScope, as for object
                                    // properties; the range is handled differently below.
                                    ParsePropertyScope(reader, currentOntology, ontologyTable, datatypeProperty.Domain, "domain");
                                }
                                // owl:DatatypeProperty/rdfs:range
                                else if (reader.Name == "rdfs:range")
                                {
                                    // The range is a single datatype taken from rdf:resource
                                    // through GetDatatype and replaces any earlier range; nested
                                    // range content is not read.
                                    string resource = reader.GetAttribute("rdf:resource");
                                    datatypeProperty.Range = OwlDatatypeProperty.GetDatatype(resource);
                                }
                                // owl:DatatypeProperty/rdf:type
                                // this occurs in consolidating ontologies, such as protege's
                                // exports from the knowledge management suite
                                else if (reader.Name == "rdf:type")
                                {
                                    // Only the functional characteristic is recognized for
                                    // datatype properties; any other rdf:type value leaves the
                                    // flags unchanged.
                                    string resource = reader.GetAttribute("rdf:resource");

                                    if (resource == "http://www.w3.org/2002/07/owl#FunctionalProperty")
                                    {
                                        datatypeProperty.IsFunctional = true;
                                    }
                                }
                                // owl:DatatypeProperty/rdfs:subPropertyOf
                                else if (reader.Name == "rdfs:subPropertyOf")
                                {
                                    // Expects rdf:resource; the parent is resolved with the same
                                    // placeholder rule, here giving a stub datatype property.
                                    string resource = reader.GetAttribute("rdf:resource");
                                    int tokenIndex2 = resource.IndexOf('#');
                                    string uri2 = (tokenIndex2 >= 0) ? resource.Substring(0, tokenIndex2) : string.Empty;
                                    string name2 = (tokenIndex2 >= 0) ? resource.Substring(tokenIndex2 + 1, resource.Length - (tokenIndex2 + 1)) : resource;

                                    Ontology o = currentOntology;
                                    if (!string.IsNullOrEmpty(uri2))
                                    {
                                        OwlNamespace ns = currentOntology.Namespaces.GetByValue(uri2 + "#");
                                        if (ns != null)
                                        {
                                            ontologyTable.TryGetValue(ns.Name, out o);
                                        }
                                        else
                                        {
                                            // unknown namespace: create a placeholder ontology for it
                                            Ontology childOntology = null;
                                            if (!ontologyTable.TryGetValue(uri2, out childOntology))
                                            {
                                                childOntology = new Ontology();
                                                childOntology.BaseNamespace = uri2;
                                                childOntology.DefaultNamespace = childOntology.BaseNamespace + "#";
                                                ontologyTable[uri2] = childOntology;
                                            }

                                            if (!childOntology.DatatypeProperties.Contains(name2))
                                            {
                                                OwlDatatypeProperty owlDatatypeProperty = new OwlDatatypeProperty(name2);
                                                childOntology.DatatypeProperties.Add(owlDatatypeProperty);
                                            }

                                            o = childOntology;
                                        }
                                    }

                                    if (o != null)
                                    {
                                        // A parent already loaded gets this property in its
                                        // Subproperties when LoadSchema is on; otherwise it is
                                        // kept by name, and the pass after the loop does not
                                        // resolve property parents.
                                        OwlDatatypeProperty parentDatatypeProperty = o.DatatypeProperties[name2];
                                        if (parentDatatypeProperty == null)
                                        {
                                            datatypeProperty.Parent = new WeakReference<OwlDatatypeProperty>(o, name2);
                                        }
                                        else if (loadSchema)
                                        {
                                            parentDatatypeProperty.Subproperties.Add(datatypeProperty);
                                        }
                                    }
                                }

                                // Element children that match no branch are passed over, and the
                                // loop goes on reading.
                                continue;
                            }
                            else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "owl:DatatypeProperty")
                            {
                                // Delivered at the end tag after all children, through the
                                // datatype property events or directly when events are suppressed.
                                if (!suppressEvents)
                                    OnDatatypePropertyLoad(new ObjectLoadingEventArgs(datatypeProperty));
                                else if (loadSchema)
                                    currentOntology.DatatypeProperties.Add(datatypeProperty);
                                break;
                            }
                        }
                    }

                    // rdf:Description
                    else if (reader.Name == "rdf:Description")
                    {
                        // get out the element name so that we can find the correct ending tag
                        string elementName = reader.Name;
                        // rdf:Description never nests under its own name here, so the first
                        // matching end tag closes the block.
                        string name = reader.LocalName;
                        string prefix = reader.Prefix;

                        // rdf:about is preferred over rdf:ID here, the reverse of the class and
                        // property branches; a block with neither is passed over and its children
                        // are read by the outer loop.
                        string value = reader.GetAttribute("rdf:about");
                        if (string.IsNullOrEmpty(value))
                        {
                            value = reader.GetAttribute("rdf:ID");
                            if (string.IsNullOrEmpty(value))
                                continue;
                        }

                        // The split keeps the whole value in value as well: 'onto#rex' gives uri
                        // 'onto' and name2 'rex', while '#rex' gives an empty uri and name2 'rex'.
                        int tokenIndex = value.IndexOf('#');
                        string uri = (tokenIndex >= 0) ? value.Substring(0, tokenIndex) : string.Empty;
                        string name2 = (tokenIndex >= 0) ? value.Substring(tokenIndex + 1, value.Length - (tokenIndex + 1)) : value;

                        // Children are collected first and interpreted after the end tag, because
                        // rdf:type may appear anywhere among them; entries are grouped by
                        // qualified name, each list keeping document order.
                        Dictionary<string, List<Token>> tokenTable = new Dictionary<string, List<Token>>();

                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                string type = reader.Name;
                                string localName = reader.LocalName;
                                string prefix2 = reader.Prefix;

                                // add to list so we maintain element ordering
                                List<Token> tokenList = null;
                                if (!tokenTable.TryGetValue(type, out tokenList))
                                {
                                    tokenList = new List<Token>();
                                    tokenTable.Add(type, tokenList);
                                }

                                // Token keeps the qualified name, local name and prefix of the
                                // child; only the attributes and value are read back later.
                                Token token = new Token(type, localName, prefix2);

                                if (reader.HasAttributes)
                                {
                                    for (int i = 0; i < reader.AttributeCount; i++)
                                    {
                                        reader.MoveToAttribute(i);
                                        // Attributes are stored under their qualified name, such
                                        // as rdf:resource, which is the key read back below.
                                        token.Attributes[reader.Name] = reader.Value;
                                    }
                                }

                                // Empty children get an empty value. For others, ReadString
                                // collects text up to the child's end tag or up to the first
                                // nested element, which the loop then reads as a token of its own.
                                string tokenValue = (reader.IsEmptyElement) ? string.Empty : reader.ReadString();
                                token.Value = tokenValue;
                                tokenList.Add(token);
                            }
                            else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == elementName)
                            {
                                // Leaves the reader on the block's end tag, so the outer loop
                                // resumes at the next sibling.
                                break;
                            }
                        }

                        // handle rdf:type elements
                        List<Token> rdfList = null;
                        // Only the first rdf:type of a block decides what it defines; a block
                        // without rdf:type defines nothing.
                        if (tokenTable.TryGetValue("rdf:type", out rdfList))
                        {
                            string rdfType = string.Empty;
                            // An rdf:type without an rdf:resource attribute defines nothing.
                            if (rdfList[0].Attributes.TryGetValue("rdf:resource", out rdfType))
                            {
                                // Splits the type URI: 'onto#Dog' gives uri2 'onto' and typeName
                                // 'Dog', and the instance will be of class Dog.
                                tokenIndex = rdfType.IndexOf('#');
                                string uri2 = (tokenIndex >= 0) ? rdfType.Substring(0, tokenIndex) : string.Empty;
                                string typeName = (tokenIndex >= 0) ? rdfType.Substring(tokenIndex + 1, rdfType.Length - (tokenIndex + 1)) : rdfType;

                                // these aren't class or instance definitions
                                // this handles owl:Ontology definitions
                                if (rdfType == "http://www.w3.org/2002/07/owl#Ontology")
                                {
                                    // An ontology header written as a Description overrides the
                                    // namespaces taken from rdf:RDF, using its own about or ID
                                    // value: 'onto#' gives base 'onto' and default 'onto#'.
                                    currentOntology.BaseNamespace = value.TrimEnd('#');
                                    currentOntology.DefaultNamespace = currentOntology.BaseNamespace + "#";

                                    // just add the imported namespaces
                                    List<Token> importList = null;
                                    // Imports are recorded with the same '#' normalization and
                                    // duplicate test as the owl:Ontology branch, but unlike that
                                    // branch they are not loaded.
                                    if (tokenTable.TryGetValue("owl:imports", out importList))
                                    {
                                        foreach (Token importToken in importList)
                                        {
                                            string importRef = null;
                                            if (importToken.Attributes.TryGetValue("rdf:resource", out importRef))
                                            {
                                                string importUri = importRef.TrimEnd('#');
                                                if (!currentOntology.Imports.Contains(importUri) && !currentOntology.Imports.Contains(importUri + '#'))
                                                {
                                                    currentOntology.Imports.Add(importUri);
                                                }
                                            }
                                        }
                                    }
                                }
                                // these are owl:Class definitions
                                else if (rdfType == "http://www.w3.org/2002/07/owl#Class")
                                {
                                    // Classes declared this way carry only a name and are added
                                    // directly, with no event and without checking LoadSchema.
                                    OwlClass owlClass = new OwlClass(name2);
                                    currentOntology.Classes.Add(owlClass);
                                }
                                // these are instance definitions
                                else
                                {
                                    // The instance's class is resolved with the subClassOf
                                    // placeholder rule: an undeclared namespace gets a stub class
                                    // in a placeholder ontology.
                                    Ontology o = currentOntology;
                                    if (!string.IsNullOrEmpty(uri2))
                                    {
                                        OwlNamespace ns = currentOntology.Namespaces.GetByValue(uri2 + "#");
                                        if (ns != null)
                                        {
                                            ontologyTable.TryGetValue(ns.Name, out o);
                                        }
                                        else
                                        {
                                            // unknown namespace: create a placeholder ontology for it
                                            Ontology childOntology = null;
                                            if (!ontologyTable.TryGetValue(uri2, out childOntology))
                                            {
                                                childOntology = new Ontology();
                                                childOntology.BaseNamespace = uri2;
                                                childOntology.DefaultNamespace = childOntology.BaseNamespace + "#";
                                                ontologyTable[uri2] = childOntology;
                                            }

                                            if (!childOntology.Classes.Contains(typeName))
                                            {
                                                OwlClass owlClass = new OwlClass(typeName);
                                                childOntology.Classes.Add(owlClass);
                                            }

                                            o = childOntology;
                                        }
                                    }

                                    // The class is held by name even when it is already loaded,
                                    // and o is null when the prefix is declared but has no
                                    // ontology in the table.
                                    IReference<OwlClass> owlClassReference = new WeakReference<OwlClass>(o, typeName);
                                    // The instance name is the full about or ID value when there
                                    // is a namespace part, as in 'onto#rex', and otherwise the
                                    // part after '#', so both 'rex' and '#rex' give 'rex'.
                                    OwlInstance instance = new OwlInstance(owlClassReference,
                                        (string.IsNullOrEmpty(uri)) ? name2 : value);

                                    // Added directly, bypassing the instance events and
                                    // LoadInstances; child tokens other than rdf:type are not
                                    // turned into property values.
                                    currentOntology.Instances.Add(instance);
                                }
                            }
                        }
                    }
                    else
                    {
                        // if we're not parsing the instances, skip it!
                        if (!parseInstances)
                        {
                            // leaves the reader on the element's end, which the loop then reads past
                            reader.ReadSubtree().Close();
                            continue;
                        }

                        // Any other element is taken as a typed instance whose element name is its
                        // class: an element ex:Dog with rdf:ID rex is an instance of Dog looked up
                        // through prefix ex.
                        string name = reader.Name;
                        string localName = reader.LocalName;
                        string prefix = reader.Prefix;
                        // owl-prefixed elements other than owl:Thing are passed over here, though
                        // their children are then read by the outer loop.
                        if (prefix == "owl" && localName != "Thing")
                            continue;

                        // The prefix is looked up directly in ontologyTable, so it must be the one
                        // bound to the default namespace or to an import; an unregistered prefix
                        // sets classOntology to null and the instance gets a null class.
                        Ontology classOntology = currentOntology;
                        if (!string.IsNullOrEmpty(prefix))
                               ontologyTable.TryGetValue(prefix, out classOntology);

                        // rdf:ID is preferred over rdf:about; an element with neither is passed
                        // over and its children are read by the outer loop.
                        string value = reader.GetAttribute("rdf:ID");
                        if (string.IsNullOrEmpty(value))
                        {
                            value = reader.GetAttribute("rdf:about");
                            if (string.IsNullOrEmpty(value))
                                continue;
                        }

                        // Only the part after '#' names the instance, so 'onto#rex' and 'rex' both
                        // give 'rex'.
                        int tokenIndex = value.IndexOf('#');
                        string uri = (tokenIndex >= 0) ? value.Substring(0, tokenIndex) : string.Empty;
                        string name2 = (tokenIndex >= 0) ? value.Substring(tokenIndex + 1, value.Length - (tokenIndex + 1)) : value;

                        // Looked up by local name and stored directly, unlike the name reference
                        // used for Description instances, so a class defined later in the file
                        // leaves the instance with a null class.
                        OwlClass instanceClass = (classOntology != null) ? classOntology.Classes[localName] : null;
                        OwlInstance instance = new OwlInstance(instanceClass, name2);
                        // its values are added under the loaded ontology's optimizations
                        instance.Ontology = currentOntology;

                        // an empty element has no properties to read
                        if (reader.IsEmptyElement)
                        {
                            // Empty instance elements have no end tag and are delivered here; on
                            // the suppressed path LoadInstances decides whether they are added.
                            if (!suppressEvents)
                                OnInstanceLoad(new ObjectLoadingEventArgs(instance));
                            else if (loadInstances)
                                currentOntology.Instances.Add(instance);
                            continue;
                        }

                        // Reads property children until the end tag matching the instance
                        // element's qualified name.
                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                // Any element with local name label sets the instance label, the
                                // last one winning.
                                if (reader.LocalName == "label")
                                {
                                    instance.Label = reader.ReadString();
                                }
                                else
                                {
                                    string propertyElement = reader.LocalName;
                                    string propertyPrefix = reader.Prefix;

                                    // this is a property
                                    Ontology propertyOntology = currentOntology;
                                    // Property elements resolve through the same prefix table; a
                                    // child whose prefix is unregistered, or whose name is in
                                    // neither property list, is passed over.
                                    if (!string.IsNullOrEmpty(propertyPrefix))
                                        ontologyTable.TryGetValue(propertyPrefix, out propertyOntology);
                                    if (propertyOntology != null)
                                    {
                                        // Properties must be loaded before the instances that use
                                        // them, since only names already present in
                                        // ObjectProperties or DatatypeProperties are recognized
                                        // here.
                                        if (propertyOntology.ObjectProperties.Contains(propertyElement))
                                        {
                                            if (!reader.HasAttributes)
                                            {
                                                // leaves the reader on the element's end, which the loop then reads past
                                                reader.ReadSubtree().Close();
                                                continue;
                                            }
                                            // The target instance is kept as a name reference,
                                            // since it may be defined later; an undeclared
                                            // namespace leaves o as the current ontology.
                                            string resource = reader.GetAttribute("rdf:resource");
                                            tokenIndex = resource.IndexOf('#');
                                            string uri2 = (tokenIndex >= 0) ? resource.Substring(0, tokenIndex) : string.Empty;
                                            string name3 = (tokenIndex >= 0) ? resource.Substring(tokenIndex + 1, resource.Length - (tokenIndex + 1)) : resource;

                                            // try to find the instance in our own named domain
                                            Ontology o = currentOntology;
                                            if (!string.IsNullOrEmpty(uri2))
                                            {
                                                OwlNamespace ns = currentOntology.Namespaces.GetByValue(uri2 + "#");
                                                if (ns != null) ontologyTable.TryGetValue(ns.Name, out o);
                                            }

                                            if (o != null)
                                            {
                                                // The property side is a strong reference to the
                                                // property found above, and the target side refers
                                                // by name into o.
                                                OwlObjectProperty objectProperty = propertyOntology.ObjectProperties[propertyElement];
                                                OwlObjectPropertyReference objectPropertyReference = new OwlObjectPropertyReference(
                                                    new StrongReference<OwlObjectProperty>(objectProperty),
                                                    new WeakReference<OwlInstance>(o, name3));
                                                instance.Properties.Add(objectPropertyReference);
                                            }
                                        }
                                        else if (propertyOntology.DatatypeProperties.Contains(propertyElement))
                                        {
                                            // ReadString gives the element's text content, which
                                            // becomes the value of the reference together with the
                                            // property.
                                            string propertyValue = reader.ReadString();

                                            OwlDatatypeProperty datatypeProperty = propertyOntology.DatatypeProperties[propertyElement];
                                            OwlDatatypePropertyReference datatypePropertyReference = new OwlDatatypePropertyReference(
                                                datatypeProperty, propertyValue);

                                            instance.Properties.Add(datatypePropertyReference);
                                        }
                                    }
                                }
                            }
                            else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == name)
                            {
                                // The instance is delivered at its end tag with all its
                                // properties, through the instance events or directly when events
                                // are suppressed.
                                if (!suppressEvents)
                                    OnInstanceLoad(new ObjectLoadingEventArgs(instance));
                                else if (loadInstances)
                                    currentOntology.Instances.Add(instance);
                                break;
                            }
                        }
                    }
                }
            }
            // Closing the reader also closes the input stream, because CloseInput was set.
            reader.Close();

            // resolve parents and restriction properties that were referenced before they were loaded
            for (int i = 0; i < currentOntology.Classes.Count; i++)
            {
                // Runs after the whole document is read, when classes and properties defined later
                // in the file are present; only classes in currentOntology's Classes are visited,
                // so classes kept out by a cancelling handler are not linked.
                OwlClass cls = currentOntology.Classes[i];
                // A pending parent that Resolve finds is added to that parent's Subclasses without
                // checking LoadSchema; one that still does not resolve stays a name reference.
                if (cls.Parent is WeakReference<OwlClass> && cls.Parent.Resolve() != null)
                    cls.Parent.Resolve().Subclasses.Add(cls);
                if (cls.Restrictions.Count > 0)
                {
                    for (int j = 0; j < cls.Restrictions.Count; j++)
                    {
                        OwlRestriction res = cls.Restrictions[j];
                        // Only name references are replaced, searching object properties first and
                        // then datatype properties of the ontology stored in the reference; a name
                        // found in neither stays pending.
                        if (res.PropertyReference is WeakReference<OwlProperty>)
                        {
                            WeakReference<OwlProperty> owlProperty = (WeakReference<OwlProperty>)res.PropertyReference;
                            if (owlProperty.Ontology.ObjectProperties.Contains(owlProperty.Uri))
                            {
                                res.PropertyReference = new StrongReference<OwlProperty>(owlProperty.Ontology.ObjectProperties[owlProperty.Uri]);
                            }
                            else if (owlProperty.Ontology.DatatypeProperties.Contains(owlProperty.Uri))
                            {
                                res.PropertyReference = new StrongReference<OwlProperty>(owlProperty.Ontology.DatatypeProperties[owlProperty.Uri]);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills a Domain or Range collection from the current rdfs:domain or rdfs:range element.
        /// The attribute form adds one reference and returns; the nested form adds one per
        /// owl:Class child with attributes and stops at the end tag built from scopeType, e.g.
        /// 'range' gives 'rdfs:range'.
        /// </summary>
        private void ParsePropertyScope(XmlReader reader, Ontology o, Dictionary<string, Ontology> ontologyTable, OwlCollectionClass scope, string scopeType)
        {
            string endElement = "rdfs:" + scopeType;
            // Any attribute selects the reference form, and rdf:resource is then expected to be
            // present.
            if (reader.HasAttributes)
            {
                string resource = reader.GetAttribute("rdf:resource");
                IReference<OwlClass> type = ParsePropertyScopeType(o, ontologyTable, resource);
                scope.Add(type);
                return;
            }

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    // Only owl:Class children with attributes contribute, each by its rdf:about
                    // value. Wrappers such as a union list are read through without effect, so the
                    // owl:Class elements inside them are still picked up.
                    if (reader.Name == "owl:Class")
                    {
                        if (reader.HasAttributes)
                        {
                            string resource = reader.GetAttribute("rdf:about");
                            scope.Add(ParsePropertyScopeType(o, ontologyTable, resource));
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == endElement)
                {
                    // Leaves the reader on the scope's end tag, so the caller's loop moves on to
                    // the property's next child.
                    return;
                }
            }
        }

        /// <summary>
        /// Turns a class URI into a reference. A class already in the resolved ontology gives a
        /// strong reference, any other name a name reference, and a declared prefix missing from
        /// the table a name reference with a null ontology holding the whole resource string, e.g.
        /// 'ext#Dog' rather than 'Dog'.
        /// </summary>
        private IReference<OwlClass> ParsePropertyScopeType(Ontology o, Dictionary<string, Ontology> ontologyTable, string resource)
        {
            int tokenIndex = resource.IndexOf('#');
            string uri = (tokenIndex >= 0) ? resource.Substring(0, tokenIndex) : string.Empty;
            string name = (tokenIndex >= 0) ? resource.Substring(tokenIndex + 1, resource.Length - (tokenIndex + 1)) : resource;

            IReference<OwlClass> scopeType = null;

            // Unlike the class branches, an undeclared namespace creates no placeholder here; the
            // name is looked up in the ontology passed in.
            Ontology scopeOntology = o;
            if (!string.IsNullOrEmpty(uri))
            {
                OwlNamespace ns = o.Namespaces.GetByValue(uri + "#");
                if (ns != null)
                {
                    ontologyTable.TryGetValue(ns.Name, out scopeOntology);
                }
            }

            if (scopeOntology != null)
            {
                OwlClass owlClass = scopeOntology.Classes[name];
                if (owlClass != null)
                    scopeType = new StrongReference<OwlClass>(owlClass);
                else
                    scopeType = new WeakReference<OwlClass>(scopeOntology, name);
            }

            if (scopeType == null)
                scopeType = new WeakReference<OwlClass>(null, resource);

            return scopeType;
        }

        /// <summary>
        /// Loads an import once per shared schema table. The child loader keeps default flags, no
        /// handlers and no Optimizations of its own, so this loader's LoadSchema, SuppressEvents
        /// and handlers do not carry over, and imported objects go straight into the child's
        /// ontology.
        /// </summary>
        private Ontology ImportOntology(string baseUri)
        {
            Ontology ontology = null;

            // Keys are URIs without a trailing '#', as passed in by the owl:imports branch; a
            // cycle in which A imports B and B imports A finds A's entry during B's load and
            // returns that partly filled ontology.
            schemaTable.TryGetValue(baseUri, out ontology);
            if (ontology == null)
            {
                Uri uri = new Uri(baseUri);
                OntologyLoader ontologyLoader = new OntologyLoader();
                // Sharing the table makes imports of imports land in the same cache, so each URI
                // is loaded once in the whole chain.
                ontologyLoader.schemaTable = schemaTable;
                // kept in the table while it loads, so an import back to it ends there
                ontologyLoader.Ontology = schemaTable[baseUri] = new Ontology();
                // Exceptions from the nested load propagate, leaving the empty ontology in the
                // table, so a later import of the same URI through this table returns it without
                // trying again.
                ontologyLoader.Load(uri);
                ontology = ontologyLoader.Ontology;

                // The child keeps the preassigned ontology because its LoadOverwrite is off, so
                // this stores the same object again.
                if (ontology != null)
                    schemaTable[baseUri] = ontology;
            }

            return ontology;
        }

        #endregion Methods

        #region Event Functions

        /// <summary>
        /// The order is Loading, add, Loaded. A Loading handler can set Cancel to keep the class
        /// out, and the Loaded handler runs either way. The add goes to the loader's Ontology
        /// property, which after a LoadSelf swap is not the ontology that the suppressed path and
        /// the resolution pass use.
        /// </summary>
        protected void OnClassLoad(ObjectLoadingEventArgs e)
        {
            // fire only if event was specified
            if (classLoadingHandler != null)
            {
                classLoadingHandler(this, e);
            }

            // With LoadSchema off nothing is added even when no handler cancels, so a handler must
            // store the object itself to keep it.
            if (loadSchema && !e.Cancel)
            {
                ontology.Classes.Add((OwlClass)e.Object);
            }

            if (classLoadedHandler != null)
            {
                classLoadedHandler(this, e);
            }
        }

        /// <summary>
        /// Same Loading, add, Loaded order as OnClassLoad, adding to the object properties of the
        /// loader's Ontology.
        /// </summary>
        protected void OnObjectPropertyLoad(ObjectLoadingEventArgs e)
        {
            // fire only if event was specified
            if (objectPropertyLoadingHandler != null)
            {
                objectPropertyLoadingHandler(this, e);
            }

            if (loadSchema && !e.Cancel)
            {
                ontology.ObjectProperties.Add((OwlObjectProperty)e.Object);
            }

            if (objectPropertyLoadedHandler != null)
            {
                objectPropertyLoadedHandler(this, e);
            }
        }

        /// <summary>
        /// Same Loading, add, Loaded order, adding to the datatype properties of the loader's
        /// Ontology.
        /// </summary>
        protected void OnDatatypePropertyLoad(ObjectLoadingEventArgs e)
        {
            // fire only if event was specified
            if (datatypePropertyLoadingHandler != null)
            {
                datatypePropertyLoadingHandler(this, e);
            }

            if (loadSchema && !e.Cancel)
            {
                ontology.DatatypeProperties.Add((OwlDatatypeProperty)e.Object);
            }

            if (datatypePropertyLoadedHandler != null)
            {
                datatypePropertyLoadedHandler(this, e);
            }
        }

        /// <summary>
        /// Instances follow the same order but are gated by LoadInstances instead of LoadSchema.
        /// </summary>
        protected void OnInstanceLoad(ObjectLoadingEventArgs e)
        {
            // fire only if event was specified
            if (instanceLoadingHandler != null)
            {
                instanceLoadingHandler(this, e);
            }

            if (loadInstances && !e.Cancel)
            {
                ontology.Instances.Add((OwlInstance)e.Object);
            }

            if (instanceLoadedHandler != null)
            {
                instanceLoadedHandler(this, e);
            }
        }

        #endregion Event Functions 

        #region Helper Classes

        /// <summary>
        /// Holds one child element of an rdf:Description: its qualified name, local name, prefix,
        /// collected text and attributes. Load(Stream) groups these by qualified name and reads
        /// them back after the block's end tag.
        /// </summary>
        private class Token
        {
            #region Fields

            private string fullName;
            private string name;
            private string ns;
            private string value;
            private Dictionary<string, string> attributeTable;

            #endregion Fields

            #region Constructors

            /// <summary>
            /// ns receives the element's prefix, not a namespace URI, and Namespace returns that
            /// prefix.
            /// </summary>
            public Token(string fullName, string name, string ns)
            {
                this.fullName = fullName;
                this.name = name;
                this.ns = ns;
                // Created here so Attributes is never null, even for a child without attributes.
                attributeTable = new Dictionary<string, string>();
            }

            #endregion Constructors

            #region Properties

            public string FullName
            {
                get
                {
                    return fullName;
                }
            }

            public string Name
            {
                get
                {
                    return name;
                }
            }

            public string Namespace
            {
                get
                {
                    return ns;
                }
            }

            public string Value
            {
                get
                {
                    return this.value;
                }
                // Set once, after the element's text has been read; it is empty for empty
                // elements.
                set
                {
                    this.value = value;
                }
            }

            public Dictionary<string, string> Attributes
            {
                get
                {
                    // Returns the live table that Load(Stream) fills in place, keyed by qualified
                    // attribute name such as rdf:resource.
                    return attributeTable;
                }
            }

            #endregion Properties
        }

        #endregion Helper Classes
    }
}
