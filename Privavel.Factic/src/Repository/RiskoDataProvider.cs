/*
 * Loads a list of ontologies into one merged model and answers IDataProvider queries against it:
 * labels, properties, property ranges, property values, linked resources and faceted instance
 * filtering. Initialize builds lookup dictionaries keyed by local names (the text after '#'). It
 * must run before faceted filtering or instance traversal in GetDirectResourcesAssociatedVia,
 * because those read the supertype and deep property indexes. GetFacetedResourceURIs and
 * GetFacetedResourceCount rebuild infoList from the selected facets, then pass each resolvable
 * instance to CheckFacets, which walks the facets in the same order and keeps checkedFacetIndex
 * pointing at the matching FacetInfo for CheckFacet. An instance passes only when every selected
 * facet matches, and a facet matches when any of its selected restrictions does. Because infoList
 * and checkedFacetIndex are instance fields, overlapping faceted calls on one provider share and
 * overwrite them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privavel.Factic.Facets;
using Privavel.Factic.Facets.ObjectFacets;
using Privavel.Factic.SessionState;
using Lanteno.Core;
using SemWeb;
using System.Diagnostics;

namespace Privavel.Factic.Repository
{
    /// <summary>
    /// Implements the IDataProvider to work with Risko
    /// </summary>
    public class RiskoDataProvider : IDataProvider
    {
        /// <summary>
        /// Simple class to get two important information about FacetStates: the propertyURI in different Namespaces and the
        /// restriction URIs
        /// </summary>
        private class FacetInfo
        {
            Privavel.Factic.SessionState.FacetState state;
            /// <summary>
            /// Parallel arrays indexed by property level: propNs[i] and propUri[i] both come from
            /// Facet.PropertyURIs[i], one entry per step of the facet's property path.
            /// </summary>
            string[] propNs;
            string[] propUri;
            /// <summary>
            /// Local names of the selected restrictions, in the order SelectedRestrictions.Values
            /// enumerated at construction; CheckFacet indexes this array while enumerating the same
            /// dictionary again, so the two orders must agree.
            /// </summary>
            string[] resUri;

            public FacetInfo(Privavel.Factic.SessionState.FacetState state)
            {
                this.state = state;
                int size = state.Facet.PropertyURIs.Count;
                propNs = new string[size];
                propUri = new string[size];
                for (int i = 0; i < state.Facet.PropertyURIs.Count; i++)
                {
                    string propertyURI = state.Facet.PropertyURIs[i];
                    string[] parts = propertyURI.Split(new char[] { '#' }, StringSplitOptions.RemoveEmptyEntries);
                    // For "ns#partOf" this gives namespace "ns#" and local name "partOf"; a URI
                    // with no '#' yields the whole string plus '#' as namespace and the whole
                    // string as local name, and a URI with several '#' keeps only the first two
                    // pieces.
                    propNs[i] = parts[0] + "#"; //not a clean way to handle this, but its sufficent right now
                    propUri[i] = parts.Length == 1 ? parts[0] : parts[1];
                }
                
                int count = state.SelectedRestrictions.Count;
                resUri = new string[count];
                int index = 0;
                // Only each restriction's LowerValue is used, reduced to its local name by the
                // same split; the foreach casts every value to ObjectRestriction.
                foreach (ObjectRestriction res in state.SelectedRestrictions.Values)
                {
                    string[] parts = res.LowerValue.Split(new char[] { '#' }, StringSplitOptions.RemoveEmptyEntries);
                    resUri[index] = parts.Length == 1 ? parts[0] : parts[1];
                    index++;
                }
            }

            public string[] PropertyNamespace
            {
                get
                {
                    return propNs;
                }
            }

            public string[] PropertyUri
            {
                get
                {
                    return propUri;
                }
            }

            public string[] RestrictionUri
            {
                get
                {
                    return resUri;
                }
            }
        }
        
        /// <summary>
        /// Value object handed out by GetPropertyValues: object values carry a label and the
        /// referenced instance's full URI, datatype values carry the literal text and the datatype
        /// URI with an empty URI.
        /// </summary>
        private class PropertyValue : IPropertyValue
        {
            private string label;
            private string uri;
            private string typeUri;

            public PropertyValue(string label, string uri, string typeUri)
            {
                this.label = label;
                this.uri = uri;
                this.typeUri = typeUri;
            }

            #region IPropertyValue Members

            /// <summary>
            /// Literal status comes from the URI alone: an empty or null URI, as GetPropertyValues
            /// passes for datatype values, marks a literal regardless of TypeURI.
            /// </summary>
            public bool IsLiteral
            {
                get
                {
                    return string.IsNullOrEmpty(uri);
                }
            }

            public string Label
            {
                get
                {
                    return label;
                }
            }

            public string URI
            {
                get
                {
                    return uri;
                }
            }

            public string TypeURI
            {
                get
                {
                    return typeUri;
                }
            }

            #endregion
        }

        /// <summary>
        /// Splits a URI at its first '#': "ns#Thing" gives Namespace "ns" (without the '#') and
        /// LocalName "Thing"; without a '#' the namespace is empty and the local name is the whole
        /// URI.
        /// </summary>
        private class UriInfo
        {
            string fullUri;
            string ns;
            string localName;

            public UriInfo(string uri)
            {
                fullUri = uri;
                int index = fullUri.IndexOf('#');
                ns = index >= 0 ? fullUri.Substring(0, index) : string.Empty;
                localName = index >= 0 ? fullUri.Substring(index + 1, fullUri.Length - (index + 1)) : fullUri;
            }

            public string Uri
            {
                get
                {
                    return fullUri;
                }
            }

            public string Namespace
            {
                get
                {
                    return ns;
                }
            }

            public string LocalName
            {
                get
                {
                    return localName;
                }
            }

            /// <summary>
            /// Same local-name rule as the constructor without building an object. Because it cuts
            /// at the first '#', "a#b#c" gives "b#c", whereas the Split-based parsing in FacetInfo
            /// and CheckFacet gives "b".
            /// </summary>
            public static string ParseLocalName(string uri)
            {
                int index = uri.IndexOf('#');
                return index >= 0 ? uri.Substring(index + 1, uri.Length - (index + 1)) : uri;
            }
        }

        #region Members

        /// <summary>
        /// Kept after construction because FindClass also searches the loader's SchemaTable
        /// ontologies, not only the merged ontology.
        /// </summary>
        OntologyLoader loader;
        /// <summary>
        /// One FacetInfo per selected facet, rebuilt by each faceted query in the same order as the
        /// state list later passed to CheckFacets.
        /// </summary>
        List<FacetInfo> infoList;
        /// <summary>
        /// Position of the facet CheckFacets is currently testing; CheckFacet reads infoList at
        /// this index, so it only gives the right FacetInfo when called through CheckFacets.
        /// </summary>
        int checkedFacetIndex = 0;
        
        #endregion

        /// <summary>
        /// Filled by Initialize: class local name to the topmost class reached by walking parents.
        /// </summary>
        Dictionary<string, OwlClass> topTypeHierarchyIndex;
        Dictionary<string, Dictionary<string, OwlClass>> subTypeHierarchyIndex;
        /// <summary>
        /// Class local name to every resolvable ancestor, keyed by local name; CheckFacet uses it
        /// so an rdf:type restriction on a superclass also matches instances of its subclasses.
        /// </summary>
        Dictionary<string, Dictionary<string, OwlClass>> superTypeHierarchyIndex;
        /// <summary>
        /// Type local name to the instances declared with that type, keyed by instance local name.
        /// </summary>
        Dictionary<string, Dictionary<string, OwlInstance>> instanceTypeIndex;
        /// <summary>
        /// Object property local name to the instances that have at least one value for that
        /// property.
        /// </summary>
        Dictionary<string, Dictionary<string, OwlInstance>> instancePropertyIndex;
        /// <summary>
        /// Object property local name, then referenced instance local name, then the referring
        /// instances. For example, if A has partOf pointing to B, the entry is ["partOf"]["B"]["A"]
        /// = A; GetDirectResourcesAssociatedVia reads it to find who refers to an instance.
        /// </summary>
        Dictionary<string, Dictionary<string, Dictionary<string, OwlInstance>>> instancePropertyIndexDeep;
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ontologies">Ontologies must be in ascending order, 
        /// i.e. the first ontology in the list should be the one with the lowest importance</param>
        public RiskoDataProvider(List<string> ontologies)
        {
            // Every ontology is loaded into the same loader in list order, and the merged model is
            // taken only after the last load.
            loader = new OntologyLoader();
            foreach (string ont in ontologies)
            {
                loader.Load(ont);
            }
            // Cached so that the lookups below read the merged model directly.
            ontology = loader.Ontology;
        }

        Ontology ontology;

        /// <summary>
        /// Initializes per-model dictionaries that make access to the type hierarchies and instance relations a lot
        /// faster
        /// </summary>
        public void Initialize(string preferredLanguage, string defaultLanguage)
        {
            // All indexes are replaced on each call, so running Initialize again rebuilds them
            // from the current ontology instead of adding to old entries.
            topTypeHierarchyIndex = new Dictionary<string, OwlClass>();
            subTypeHierarchyIndex = new Dictionary<string, Dictionary<string, OwlClass>>();
            superTypeHierarchyIndex = new Dictionary<string, Dictionary<string, OwlClass>>();
            instanceTypeIndex = new Dictionary<string, Dictionary<string, OwlInstance>>();
            instancePropertyIndex = new Dictionary<string, Dictionary<string, OwlInstance>>();
            instancePropertyIndexDeep = new Dictionary<string, Dictionary<string, Dictionary<string, OwlInstance>>>();

            Console.WriteLine("Indexing...");
            Stopwatch sw = new Stopwatch();
            sw.Start();

            #region SuperTypeHierarchyIndex

            // Classes whose reference does not resolve are skipped and get no entry in any
            // hierarchy index.
            foreach (var r in ontology.Classes)
            {
                OwlClass c, topType;
                Dictionary<string, OwlClass> superTypes;

                c = r.Resolve();

                if (c == null)
                {
                    continue;
                }

                // Every resolved class gets an entry, even a root class whose ancestor dictionary
                // stays empty, and a class listed twice reuses its existing dictionary instead of
                // throwing on Add.
                if (!superTypeHierarchyIndex.TryGetValue(c.Uri, out superTypes))
                {
                    superTypes = new Dictionary<string, OwlClass>();
                    superTypeHierarchyIndex.Add(c.Uri, superTypes);
                }

                // Walks up until a class has no parent. If a parent reference fails to resolve,
                // the walk stops early and topType is the last class that did resolve.
                for(topType = c; topType.Parent != null; topType = topType.Parent.Resolve())
                {
                    OwlClass o = topType.Parent.Resolve();

                    if(o == null)
                    {
                        break;
                    }

                    superTypes[o.Uri] = o;
                }

                // Example: for C with parent B and B with parent A, the ancestors of C are B and A
                // and the top type is A; a root class maps to itself.
                topTypeHierarchyIndex[c.Uri] = topType;
            }

            #endregion

            #region InstanceTypeIndex

            // Instances that do not resolve are skipped and appear in none of the instance
            // indexes.
            foreach (var i in ontology.Instances)
            {
                OwlInstance instance;
                Dictionary<string, OwlInstance> typeInstances;

                instance = i.Resolve();

                if (instance == null)
                {
                    continue;
                }

                // Untyped instances are left out of the type index but are still indexed by their
                // object properties below.
                if (instance.Type != null)
                {
                    if (!instanceTypeIndex.TryGetValue(instance.Type.Uri, out typeInstances))
                    {
                        typeInstances = new Dictionary<string, OwlInstance>();
                        instanceTypeIndex.Add(instance.Type.Uri, typeInstances);
                    }

                    // The first instance seen for a URI is kept; later duplicates are ignored
                    // rather than making Add throw.
                    if (!typeInstances.ContainsKey(instance.Uri))
                    {
                        typeInstances.Add(instance.Uri, instance);
                    }
                }

                // An instance with several values for the same property is entered once for that
                // property.
                for (int j = 0; j < instance.Properties.Object.Count; j++)
                {
                    OwlObjectPropertyReference propertyRef = instance.Properties.Object[j];
                    Dictionary<string, OwlInstance> propertyInstances;

                    if (!instancePropertyIndex.TryGetValue(propertyRef.PropertyReference.Uri, out propertyInstances))
                    {
                        propertyInstances = new Dictionary<string, OwlInstance>();
                        instancePropertyIndex.Add(propertyRef.PropertyReference.Uri, propertyInstances);
                    }

                    if (!propertyInstances.ContainsKey(instance.Uri))
                    {
                        propertyInstances.Add(instance.Uri, instance);
                    }
                }

                // Unlike the flat index, this one also keys by the referenced instance, so A with
                // partOf values B and C is stored under both B and C. Referenced.Uri is used
                // without resolving, so targets missing from the ontology still get entries.
                for (int j = 0; j < instance.Properties.Object.Count; j++)
                {
                    OwlObjectPropertyReference propertyRef = instance.Properties.Object[j];
                    Dictionary<string, Dictionary<string, OwlInstance>> propertyInstancesDeep;

                    if (!instancePropertyIndexDeep.TryGetValue(propertyRef.PropertyReference.Uri, out propertyInstancesDeep))
                    {
                        propertyInstancesDeep = new Dictionary<string, Dictionary<string, OwlInstance>>();
                        instancePropertyIndexDeep.Add(propertyRef.PropertyReference.Uri, propertyInstancesDeep);
                    }

                    Dictionary<string, OwlInstance> propertyInstancesDeepIter = new Dictionary<string, OwlInstance>();
                    if (!propertyInstancesDeep.TryGetValue(propertyRef.Referenced.Uri, out propertyInstancesDeepIter))
                    {
                        propertyInstancesDeepIter = new Dictionary<string, OwlInstance>();
                        propertyInstancesDeep.Add(propertyRef.Referenced.Uri, propertyInstancesDeepIter);
                    }

                    if (!propertyInstancesDeepIter.ContainsKey(instance.Uri))
                    {
                        propertyInstancesDeepIter.Add(instance.Uri, instance);
                    }

                }
            }

            #endregion
            
            sw.Stop();
        }

        /// <summary>
        /// Only works on classes and instances. If the URI is neither of those, it will be simply passed trough
        /// </summary>
        public string GetLabel(string uri)
        {
            
            // Lookup uses only the local name, so URIs that differ only in namespace resolve to
            // the same object. Example: "ns#Pump" is looked up as "Pump"; if it resolves without a
            // label the object's Uri is returned, and if it does not resolve the input "ns#Pump"
            // comes back unchanged.
            string localName = UriInfo.ParseLocalName(uri);

            string label = uri;

            OwlObject obj = ontology.ResolveUri(localName);

            if (obj != null)
            {
                label = !string.IsNullOrEmpty(obj.Label) ? obj.Label : obj.Uri;
            }


            return label;
        }

        public string GetLabel(string uri, string language)
        {
            // we don't handle languages yet
            return GetLabel(uri);
        }

        public Dictionary<string, string> GetLabels(string uri)
        {
            // Holds at most one entry, always under "en" whatever languages the ontology has; the
            // map is empty when the local name does not resolve.
            Dictionary<string, string> languagesToLabelsMap = new Dictionary<string, string>();

            string localName = UriInfo.ParseLocalName(uri);

            OwlObject obj = ontology.ResolveUri(localName);
            
            if (obj != null)
            {
                languagesToLabelsMap["en"] = !string.IsNullOrEmpty(obj.Label) ? obj.Label : obj.Uri;
            }

            return languagesToLabelsMap;
        }

        public string GetComment(string uri)
        {
            // No comment text is read from the ontology; each comment query returns an empty
            // string or an empty map.
            return string.Empty;
        }

        public string GetComment(string uri, string language)
        {
            return string.Empty;
        }

        public Dictionary<string, string> GetComments(string uri)
        {
            return new Dictionary<string, string>();
        }

        /// <summary>
        /// Returns an empty list when the class is unknown. Otherwise it lists the object
        /// properties whose domain is the class.
        /// </summary>
        public List<string> GetClassProperties(string uri)
        {
            List<string> result = new List<string>();

            string localName = UriInfo.ParseLocalName(uri);

            // The class is looked up by local name in the merged ontology only, unlike FindClass,
            // which also searches the schema ontologies.
            OwlClass klass = ontology.Classes[localName];

            if (klass == null)
            {
                return result;
            }

            foreach (var r in ontology.ObjectProperties)
            {
                OwlObjectProperty objProp;

                objProp = r.Resolve();

                if (objProp == null)
                {
                    continue;
                }

                foreach (var d in objProp.Domain)
                {
                    OwlClass domain = d.Resolve();

                    // Domain entries are compared with the looked-up class using ==, and each
                    // matching entry adds the property's full URI, so a class named twice in one
                    // domain yields the URI twice.
                    if (domain == klass)
                    {
                        result.Add(objProp.FullUri);
                    }
                }
            }

            return result;
        }

        public List<string> GetInstanceProperties(string uri)
        {
            // Lists one full URI per property value, object properties first and then datatype
            // properties; a property with three values appears three times, and references whose
            // Property is null are dropped. An unknown instance yields an empty list.
            List<string> result = new List<string>();

            string localName = UriInfo.ParseLocalName(uri);

            OwlInstance instance = ontology.Instances[localName];

            if (instance != null)
            {
                foreach (OwlObjectPropertyReference r in instance.Properties.Object)
                {
                    OwlObjectProperty objProp = r.Property;

                    if (objProp != null)
                    {
                        result.Add(objProp.FullUri);
                    }
                }

                foreach (OwlDatatypePropertyReference r in instance.Properties.Datatype)
                {
                    OwlDatatypeProperty datatypeProp = r.Property;

                    if (datatypeProp != null)
                    {
                        result.Add(datatypeProp.FullUri);
                    }
                }
            }

            return result;
        }

        public List<string> GetPropertyRange(string uri)
        {
            List<string> range = new List<string>();

            string localName = UriInfo.ParseLocalName(uri);

            // Object properties take precedence: when the local name is an object property, its
            // resolvable range classes are returned, possibly an empty list, and datatype
            // properties are not consulted.
            OwlObjectProperty objProp = ontology.ObjectProperties[localName];

            if (objProp != null)
            {
                foreach (var r in objProp.Range)
                {
                    OwlClass rangeType = r.Resolve();

                    if (rangeType != null)
                    {
                        range.Add(rangeType.FullUri);
                    }
                }

                return range;
            }

            OwlDatatypeProperty datatypeProp = ontology.DatatypeProperties[localName];

            if (datatypeProp != null)
            {
                // A datatype property contributes its single datatype URI; a name matching neither
                // kind yields an empty list.
                range.Add(datatypeProp.DatatypeUri);
            }

            return range;
        }

        public List<IPropertyValue> GetPropertyValues(string uri, string propertyURI)
        {
            List<IPropertyValue> values = new List<IPropertyValue>();

            string localName = UriInfo.ParseLocalName(uri);
            string localPropertyName = UriInfo.ParseLocalName(propertyURI);
            
            // Instance and property are both found by local name; an unknown instance, or a
            // property of neither kind, gives an empty list.
            OwlInstance instance = ontology.Instances[localName];

            if (instance != null)
            {
                OwlObjectProperty objProp = ontology.ObjectProperties[localPropertyName];

                if (objProp != null)
                {
                    foreach (var p in instance.Properties.Object)
                    {
                        // Property references hold local names, so they are compared with the
                        // parsed local name rather than with the full propertyURI.
                        if (p.PropertyReference.Uri == localPropertyName)                            
                        {
                            // Targets that do not resolve are skipped, so the list may hold fewer
                            // values than the instance has references.
                            OwlInstance otherInstance = p.Referenced.Resolve();

                            if (otherInstance != null)
                            {
                                string label = !string.IsNullOrEmpty(otherInstance.Label) ? otherInstance.Label : otherInstance.Uri;
                                
                                // A non-empty full URI with an empty type makes this a non-literal
                                // value.
                                PropertyValue value = new PropertyValue(label, otherInstance.FullUri, string.Empty);

                                values.Add(value);
                            }
                        }
                    }

                    // Returning here means an object property never falls through to the datatype
                    // branch, even when no values matched.
                    return values;
                }

                OwlDatatypeProperty datatypeProp = ontology.DatatypeProperties[localPropertyName];

                if (datatypeProp != null)
                {
                    foreach (var p in instance.Properties.Datatype)
                    {                            
                        if (p.PropertyReference.Uri == localPropertyName)
                        {
                            // The raw value becomes the label and the URI is empty, so IsLiteral
                            // is true; the type comes from the property declaration, not from the
                            // individual value.
                            PropertyValue value = new PropertyValue(p.Value, string.Empty, datatypeProp.DatatypeUri);

                            values.Add(value);
                        }
                    }

                    return values;
                }

            }

            return values;
        }

        /// <summary>
        /// Meaning: ?uri, transitivePropertyURI, ?x
        /// </summary>
        public List<string> GetDirectResourcesAssociatedVia(string transitivePropertyURI, string uri)
        {

            List<string> resources = new List<string>();

            // Names without '#' are placed in the ontology's base namespace. Example: "Resource"
            // becomes BaseNamespace + "#" and "Resource", so only the full rdfs namespace form
            // reaches the top-level branch.
            string[] typeParts = uri.Split(new char[] { '#' }, StringSplitOptions.RemoveEmptyEntries);
            string typeNamespace = (typeParts.Length == 1 ? ontology.BaseNamespace : typeParts[0]) + '#';
            string typeLocalName = typeParts.Length == 1 ? typeParts[0] : typeParts[1];

            string[] propertyParts = transitivePropertyURI.Split(new char[] { '#' }, StringSplitOptions.RemoveEmptyEntries);
            string propertyNamespace = (propertyParts.Length == 1 ? ontology.BaseNamespace : propertyParts[0]) + '#';
            string propertyLocalName = propertyParts.Length == 1 ? propertyParts[0] : propertyParts[1];

            // The rdfs Resource case ignores the property and returns the distinct roots of all
            // class hierarchies.
            if (typeNamespace == "http://www.w3.org/2000/01/rdf-schema#" && typeLocalName == "Resource")
            {
                #region TopLevelType

                foreach (var r in ontology.Classes)
                {
                    OwlClass klass;

                    klass = r.Resolve();

                    if (klass == null)
                    {
                        continue;
                    }

                    // A root class is listed itself.
                    if (klass.Parent == null)
                    {
                        if (!resources.Contains(klass.Uri))
                            resources.Add(klass.Uri);
                        continue;
                    }
                    // Other classes contribute the root reached from their parent; if the parent
                    // does not resolve, GetTopLevelType receives null, returns null and nothing is
                    // added. The Contains check keeps each root once, at a linear cost per class.
                    OwlClass topLevelType = klass.Parent.Resolve();
                    topLevelType = GetTopLevelType(topLevelType);

                    if (topLevelType != null)
                    {
                        if (!resources.Contains(topLevelType.Uri))
                        {
                            resources.Add(topLevelType.Uri);
                        }
                    }
                }
                #endregion

                return resources;
            }

            // Any other subject is first tried as a class, in the merged ontology and then the
            // schema ontologies; for a class, only rdf:type and rdfs:subClassOf produce results
            // and every other property gives an empty list.
            OwlClass type = FindClass(typeLocalName);

            if (type != null)
            {

                #region InstanceType

                // rdf:type lists instances whose declared type local name equals the class local
                // name; r.Uri is added without a duplicate check.
                if (propertyNamespace == "http://www.w3.org/1999/02/22-rdf-syntax-ns#" && propertyLocalName == "type")
                {
                    foreach (var r in ontology.Instances)
                    {
                        OwlInstance instance = r.Resolve();

                        if (instance != null
                            && instance.Type != null && instance.Type.Uri == typeLocalName)
                        {
                            resources.Add(r.Uri);
                        }
                    }
                }
                #endregion

                #region SubclassOf

                else if (propertyNamespace == "http://www.w3.org/2000/01/rdf-schema#" && propertyLocalName == "subClassOf")
                {
                    // Only direct subclasses are returned, not their descendants.
                    foreach (var subClass in type.Subclasses)
                    {
                        resources.Add(subClass.Uri);

                    }
                }
                #endregion
                return resources;
            }

            #region ObjectProperty

            // For instance subjects, only transitive object properties are followed, and only one
            // step: the instances referring to this one through the property are returned.
            OwlObjectProperty objProp = ontology.ObjectProperties[propertyLocalName];
            if (objProp == null || !objProp.IsTransitive)
            {
                return resources;
            }



            // The subject must be a known instance, and the lookup needs Initialize to have filled
            // instancePropertyIndexDeep; when no instance refers to it through the property the
            // list stays empty.
            OwlInstance referencedInstance = ontology.Instances[typeLocalName];

            if (referencedInstance != null)
            {
                Dictionary<string, Dictionary<string, OwlInstance>> referencing;
                Dictionary<string, OwlInstance> sources;
                if (instancePropertyIndexDeep.TryGetValue(propertyLocalName, out referencing) && referencing.TryGetValue(typeLocalName, out sources))
                    resources.AddRange(sources.Keys);
                return resources;

            }
            #endregion

            return resources;
        }

        /// <summary>
        /// Returns for the URI a class object if it is instance of OWL.Class
        /// </summary>
        /// <param name="uri">The URI of the class we are looking for</param>
        /// <returns>The class found or null if it is not a class</returns>
        private OwlClass FindClass(string uri)
        {
            // The merged ontology is searched first, so its class wins over a same-named class in
            // a schema ontology; null means no source contains the name.
            if (loader.Ontology.Classes.Contains(uri))
            {
                return loader.Ontology.Classes[uri];
            }

            
            foreach (Ontology ont in loader.SchemaTable.Values)
            {
                if (ont.Contains(uri))
                {
                    return ont.Classes[uri];
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the top most OWL.Class on the hierarchy
        /// </summary>
        /// <param name="type">The OWL.Class we want to find the top most level to</param>
        /// <returns>The top most level type</returns>
        private OwlClass GetTopLevelType(OwlClass type)
        {
            // A null argument is returned as null. The walk stops at a class whose Parent is null;
            // if a parent reference fails to resolve the result becomes null, unlike Initialize,
            // which keeps the last resolved class.
            while (type != null)
            {
                IReference<OwlClass> parent = type.Parent;

                if (parent == null)
                {
                    break;
                }
                type = parent.Resolve();
            }
            return type;

        }

        /// <summary>
        /// This function loops through all stateList and calls the checkFacet method.
        /// Increments the checkedFacetIndex
        /// </summary>
        private bool CheckFacets(List<FacetState> stateList, OwlInstance instance)
        {
            // Reset so that infoList[checkedFacetIndex] lines up with the first entry of
            // stateList; both lists were filled together in the same order.
            checkedFacetIndex = 0;

            foreach (FacetState facetState in stateList)
            {
                if (!CheckFacet(facetState, 0, instance))
                {
                    // The first failing facet ends the check, so later facets are not evaluated
                    // and checkedFacetIndex stays on the failing one until the next reset.
                    return false;
                }
                checkedFacetIndex++;
            }
            return true;
        }

        /// <summary>
        /// Performs a recursive call to check the facet until it has reached the last element of propertyURIs
        /// or found the type of the instance is the same as the selected filter.
        /// </summary>
        /// <param name="facetState">FacetState we want to filter with.</param>
        /// <param name="level">The depth to check.</param>
        /// <param name="instance">The instance to check for type and/or properties.</param>
        private bool CheckFacet(FacetState facetState, int level, OwlInstance instance)
        {
            // level selects which step of the facet's property path is tested; the arrays hold one
            // entry per PropertyURIs item.
            FacetInfo info = infoList[checkedFacetIndex];
            string propertyNamespace = info.PropertyNamespace[level];
            string propertyURI = info.PropertyUri[level];
            // An rdf:type step matches when the instance's type, or any indexed ancestor of it,
            // equals any selected restriction.
            if (propertyNamespace.Equals("http://www.w3.org/1999/02/22-rdf-syntax-ns#") && propertyURI.Equals("type"))
            {
                if (instance.Type == null)
                {
                    return false;
                }
                // i follows the enumeration of SelectedRestrictions.Values so that it pairs each
                // restriction with the local name FacetInfo stored for it.
                int i = 0;
                Dictionary<string, Restriction> selectedRestrictions = facetState.SelectedRestrictions;
                foreach (ObjectRestriction restriction in selectedRestrictions.Values)
                {
                    string uri = info.RestrictionUri[i];
                    i++;
                    if (instance.Type.Uri.Equals(uri))
                    {
                        return true;
                    }
                    else
                    {
                        Dictionary<string, OwlClass> superTypes;
                        // Example: for restriction "Machine" and instance type "Pump" whose
                        // ancestors are Device and Machine, the direct comparison fails and the
                        // supertype lookup succeeds. The index field is null until Initialize has
                        // run.
                        if (superTypeHierarchyIndex.TryGetValue(instance.Type.Uri, out superTypes) && superTypes.ContainsKey(uri))
                        {
                            return true;
                        }
                    }
                }

            }
            else
            {
                // Any other step follows every value of the instance's object property with that
                // local name; one path that reaches a match is enough.
                for (int i = 0; i < instance.Properties.Object.Count; i++)
                {
                    OwlObjectPropertyReference propRef = instance.Properties.Object[i];            
                    if (propRef.PropertyReference.Uri == propertyURI)
                    {
                        OwlInstance nextInstance = propRef.Referenced.Resolve();
                        if (nextInstance != null)
                        {
                            // Example: with PropertyURIs [partOf, locatedIn], level 0 follows
                            // partOf to the next instance, and level 1 follows locatedIn and
                            // compares those targets with the restrictions.
                            if (level < facetState.Facet.PropertyURIs.Count - 1)
                            {
                                if (CheckFacet(facetState, level + 1, nextInstance)) return true;
                            }
                            else
                            { //we reached the max depth and check only against the selected restrictions.
                                // At the last step the target's local name is compared with each
                                // restriction's local name, parsed again from LowerValue rather
                                // than taken from RestrictionUri; the target must still resolve to
                                // be compared.
                                Dictionary<string, Restriction> selectedRestrictions = facetState.SelectedRestrictions;
                                foreach (ObjectRestriction restriction in selectedRestrictions.Values)
                                {
                                    string[] parts = restriction.LowerValue.Split(new char[] { '#' }, StringSplitOptions.RemoveEmptyEntries);
                                    string uri = parts.Length == 1 ? parts[0] : parts[1];
                                    if (propRef.Referenced.Uri == uri)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Reached when nothing matched, including when an rdf:type step has no selected
            // restrictions.
            return false;
        }

        public List<string> GetFacetedResourceURIs(Dictionary<string, FacetState> facetStates)
        {
            // infoList is replaced and filled in step with stateList so CheckFacets can pair them
            // by index; only facets marked isSelected take part.
            infoList = new List<FacetInfo>();
           
            List<FacetState> stateList = new List<FacetState>();
            foreach (FacetState state in facetStates.Values)
            {
                if (state.isSelected)
                {
                    infoList.Add(new FacetInfo(state));
                    stateList.Add(state);
                }
            }

            List<string> resourceURIs = new List<string>();

            // With no selected facet, every instance entry is listed by its reference URI,
            // including entries that do not resolve.
            if (stateList.Count == 0) 
            {
                foreach (var r in ontology.Instances)
                {
                    resourceURIs.Add(r.Uri);
                }
                return resourceURIs;
            }

            // Otherwise only resolvable instances that satisfy all selected facets are returned.
            foreach (var r in ontology.Instances)
            {
                OwlInstance instance = r.Resolve();

                if (instance == null)
                {
                    continue;
                }

                if (CheckFacets(stateList, instance))
                {
                    resourceURIs.Add(instance.Uri);
                }
            }
            return resourceURIs;

        }

        public int GetFacetedResourceCount(Dictionary<string, FacetState> facetStates)
        {
            // Built like GetFacetedResourceURIs, so with facets selected the count equals the
            // length of the list that method returns for the same facet states; with none selected
            // it returns the instance count without enumerating.
            infoList = new List<FacetInfo>();

            List<FacetState> stateList = new List<FacetState>();
            foreach (FacetState state in facetStates.Values)
            {
                if (state.isSelected)
                {
                    infoList.Add(new FacetInfo(state));
                    stateList.Add(state);
                }
            }

            if (stateList.Count == 0)
            {
                return ontology.Instances.Count;
            }

            int count = 0;

            foreach (var r in ontology.Instances)
            {
                OwlInstance instance = r.Resolve();

                if (instance == null)
                {
                    continue;
                }

                if (CheckFacets(stateList, instance))
                {
                    count++;
                }
            }

            return count;

        }
    }
}
