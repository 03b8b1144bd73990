/*
 * Answers the repository questions of the facet browser by building SPARQL strings and running
 * them against a remote endpoint through SemWeb's SparqlHttpSource. A separate in-memory store is
 * filled by LoadData, but no query here reads it. The Perform*Query helpers each run a query into
 * a result sink and flatten the bindings into a row count, URI lists, a string or rows of strings.
 * The lookup methods only assemble query text around these helpers. Faceted searches combine the
 * graph pattern of each selected facet through PrepareResultQuery.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SemWeb;
using SemWeb.Query;
using SemWeb.Remote;
using System.Web;
using Privavel.Factic.Facets;
using Privavel.Factic.SessionState;

namespace Privavel.Factic.Repository
{
    public class SemWebDataProvider : IDataProvider
    {
        private Store localStore;
        private SparqlHttpSource remoteStore;
        /// <summary>
        /// One sink is reused by every count query; its Init resets the count before each new
        /// result set.
        /// </summary>
        private CountResultSink countResultSink = new CountResultSink();

        public SemWebDataProvider(String endpoint)
        {
            localStore = new MemoryStore();
            remoteStore = new SparqlHttpSource(endpoint);
        }

        public void LoadData(String path)
        {
            // Core.watch is a shared stopwatch, so it is reset before starting, which makes the
            // elapsed time cover only this import.
            Core.watch.Reset();
            Core.watch.Start();

            localStore.Import(new RdfXmlReader(path));

            Core.watch.Stop();
            Core.Log("Loading time (" + Core.watch.Elapsed + "): " + path);
        }

        private int PerformCountQuery(String query)
        {
            // The result is the number of rows returned, not a SPARQL COUNT value: a query with
            // three bindings yields 3.
            remoteStore.RunSparqlQuery(query, countResultSink);

            return countResultSink.Count;
        }

        private List<String> PerformListQuery(String query)
        {
            List<String> results = new List<String>();

            QueryResultBuffer resultSink = new QueryResultBuffer();
            remoteStore.RunSparqlQuery(query, resultSink);

            if (resultSink.Bindings.Count > 0)
            {
                // Only the first selected variable of each row is read, as a URI.
                foreach(VariableBindings current in resultSink)
                {
                    results.Add(current.Values[0].Uri);
                }
            }

            return results;
        }

        private String PerformStringQuery(String query)
        {
            QueryResultBuffer resultSink = new QueryResultBuffer();
            remoteStore.RunSparqlQuery(query, resultSink);

            // Returns null when there are no rows; otherwise the first value of the first row must
            // be a Literal, or the cast throws InvalidCastException.
            if (resultSink.Bindings.Count == 0)
                return null;

            return ((Literal)resultSink.Bindings[0].Values[0]).Value;
        }

        private List<List<string>> PerformTableQuery(String query)
        {
            List<List<string>> results = new List<List<string>>();

            QueryResultBuffer resultSink = new QueryResultBuffer();
            remoteStore.RunSparqlQuery(query, resultSink);

            foreach (VariableBindings current in resultSink)
            {
                List<String> row = new List<String>();

                for (int i = 0; i < current.Count; i++)
                {
                    // URI values are stored as their URI; any other value is treated as a literal
                    // and stored as its lexical value. Cells keep the order of the variables.
                    if (current.Values[i].Uri != null)
                        row.Add(current.Values[i].Uri);
                    else
                        row.Add(((Literal)current.Values[i]).Value);
                }

                results.Add(row);
            }

            return results;
        }

        private List<List<String>> PerformLiteralQuery(String query)
        {
            List<List<String>> results = new List<List<string>>();

            QueryResultBuffer resultSink = new QueryResultBuffer();
            remoteStore.RunSparqlQuery(query, resultSink);

            foreach (VariableBindings current in resultSink)
            {
                List<String> row = new List<String>();

                // Each row is [language, value] for the first variable; the language may be null
                // for an untagged literal.
                row.Add(((Literal)current.Values[0]).Language);
                row.Add(((Literal)current.Values[0]).Value);

                results.Add(row);
            }

            return results;
        }

        private List<String> GetLiteralValues(String uri, String propertyURI)
        {
            String query = "SELECT ?value WHERE { <" + uri + "> <" + propertyURI + "> ?value. }";
            List<String> result = new List<String>();

            QueryResultBuffer resultSink = new QueryResultBuffer();
            remoteStore.RunSparqlQuery(query, resultSink);

            foreach (VariableBindings current in resultSink)
            {
                // The foreach casts every bound value to Literal, so the query must bind only
                // literals.
                foreach (Literal value in current.Values)
                    result.Add(value.Value);
            }

            return result;
        }

        internal List<String> GetAllEquivalentClassesOf(String classURI)
        {
            // Blank nodes are filtered out, so only named equivalent classes are returned.
            string queryGetEquivalentClasses = "SELECT DISTINCT ?uri WHERE { ?uri <" + Core.settings.nsOWL + "equivalentClass> <" + classURI + ">. FILTER(!isBlank(?uri)) }";

            return PerformListQuery(queryGetEquivalentClasses);
        }

        internal List<String> GetAllSubClassesOf(String classURI)
        {
            String queryGetSubClasses = "SELECT DISTINCT ?uri WHERE { ?uri <" + Core.settings.nsRDFS + "subClassOf> <" + classURI + ">. FILTER(!isBlank(?uri)) }";

            return PerformListQuery(queryGetSubClasses);
        }

        internal List<String> GetDirectSubClassesOf(String classURI)
        {
            // A subclass counts as direct only if no other named class lies between it and
            // classURI. Example: with B under A, C under B and C also under A, asking for A
            // returns B only. classURI itself is excluded.
            string queryGetDirectSubclasses = "SELECT DISTINCT ?uri WHERE { ?uri <" + Core.settings.nsRDFS + "subClassOf> <" + classURI + ">. OPTIONAL { ?uri <" + Core.settings.nsRDFS + "subClassOf> " +
                "?class. ?class <" + Core.settings.nsRDFS + "subClassOf> <" + classURI + ">. FILTER (?class != ?uri && ?class != <" + classURI + "> && !isBlank(?class))} " +
                "FILTER(!Bound(?class) && ?uri != <" + classURI + "> && !isBlank(?uri)) }";

            return PerformListQuery(queryGetDirectSubclasses);
        }

        internal List<String> GetAllInstancesOf(String classURI)
        {
            string query = "SELECT DISTINCT ?uri WHERE { ?uri <" + Core.settings.nsRDF + "type> <" + classURI + ">. }";

            return PerformListQuery(query);
        }

        internal List<String> GetDirectInstancesOf(String classURI)
        {
            List<String> equivalentClasses = GetAllEquivalentClassesOf(classURI);
            String equivalentClassFilter = "";

            // Produces "?class != <E1> && ?class != <E2> && ", so types that are equivalent to
            // classURI do not count as intermediate subclasses. An empty list leaves just "?class
            // != <classURI> &&  !isBlank(?class)".
            foreach (String uri in equivalentClasses)
            {
                equivalentClassFilter += "?class != <" + uri + "> && ";
            }

            // An instance counts as direct when it is typed with classURI and has no other named
            // type that is a subclass of it.
            string queryGetDirectInstances = "SELECT DISTINCT ?uri WHERE { ?uri <" + Core.settings.nsRDF + "type> <" + classURI + ">. OPTIONAL { ?uri <" + Core.settings.nsRDF + "type> " +
                "?class. ?class <" + Core.settings.nsRDFS + "subClassOf> <" + classURI + ">. FILTER ( ?class != <" + classURI + "> && " + equivalentClassFilter + " !isBlank(?class))} " +
                "FILTER(!Bound(?class)) }";

            return PerformListQuery(queryGetDirectInstances);
        }

        internal List<String> GetAllInstancesAssociatedVia(String propertyURI, String instanceURI)
        {
            String queryGetSubInstances = "SELECT DISTINCT ?uri WHERE { ?uri <" + propertyURI + "> <" + instanceURI + ">. }";

            return PerformListQuery(queryGetSubInstances);
        }

        private string PrepareResultQuery(Dictionary<String, FacetState> facetStates)
        {
            // The index gives each selected facet its own variable prefix (?uri_facet0_,
            // ?uri_facet1_, ...) so their intermediate variables do not collide; it grows only for
            // selected facets.
            int index = 0;
            String query = "";

            foreach (FacetState facetState in facetStates.Values)
            {
                if (!facetState.isSelected) continue;

                // Patterns are concatenated, so different facets combine as a conjunction while
                // choices within one facet are joined by UNION.
                query += facetState.Facet.PrepareRestrictionQuery("?uri_facet" + (index++) + "_", facetState.SelectedRestrictions.Values);
            }

            // There's no restriction, so we just lists all instances there are (all the way down the compositional hierarchy)
            if (query == "")
            {
                // A selected facet whose pattern came back empty also ends up on this fallback.
                query = "SELECT DISTINCT ?uriInstance WHERE { ?uriInstance <" + Core.settings.nsRDF + "type> <http://www.w3.org/2002/07/owl#Thing> }";
            }
            // There are restrictions, so we use them
            else
            {
                query = "SELECT DISTINCT ?uriInstance WHERE { " + query + " }";
            }

            return query;
        }

        public string GetLabel(string uri)
        {
            Dictionary<string, string> labels = GetLabels(uri);

            // The fallback order is the user language, then the default language, then the first
            // label in enumeration order, then the URI itself. With labels {en, de}, language fr
            // and default en, the en label is returned.
            if (labels.ContainsKey(Core.settings.Language)) { return labels[Core.settings.Language]; }
            if (labels.ContainsKey(Core.settings.DefaultLanguage)) { return labels[Core.settings.DefaultLanguage]; }
            if (labels.Count > 0) { return labels.Values.ToArray()[0]; }

            return uri;
        }

        public Dictionary<String, string> GetLabels(String uri)
        {
            Dictionary<String, string> result = new Dictionary<string, string>();

            // The query uses the rdfs: prefix, so prefixRDFS is prepended when it runs.
            String query = "SELECT DISTINCT ?label WHERE { <" + uri + "> rdfs:label ?label. }";

            foreach (List<String> row in PerformLiteralQuery(Core.settings.prefixRDFS + query))
            {
                string language = row[0];
                string label = row[1];

                // Untagged labels are stored under the empty key; only the first label seen for
                // each language is kept, and later ones are dropped.
                if (language == null) language = "";
                if (label == null) label = "N/A";
                if (!result.ContainsKey(language)) result.Add(language, label);
            }

            return result;
        }

        public Dictionary<String, string> GetComments(String uri)
        {
            return null;
        }

        public List<String> GetDirectResourcesAssociatedVia(String transitivePropertyURI, String uri)
        {
            // Same direct-link test as for subclasses, over any property: with x p y, y p z and x
            // p z, asking for z returns y only, since x reaches z through y. Blank nodes and uri
            // itself are excluded.
            String query = "SELECT DISTINCT ?uri WHERE { ?uri <" + transitivePropertyURI + "> <" + uri + ">. OPTIONAL { ?uri <" + transitivePropertyURI + "> " +
                "?instance. ?instance <" + transitivePropertyURI + "> <" + uri + ">. FILTER (?instance != <" + uri + "> && ?uri != ?instance  && !IsBlank(?instance))} " +
                "FILTER(!Bound(?instance) && !IsBlank(?uri) && ?uri != <" + uri + "> ) }";

            return PerformListQuery(query);
        }

        public List<String> GetFacetedResourceURIs(Dictionary<String, FacetState> facetStates)
        {
            // LIMIT 10 caps only the listed URIs; the count below uses the unlimited query.
            String query = PrepareResultQuery(facetStates) + " LIMIT 10";

            return PerformListQuery(query);
        }

        public int GetFacetedResourceCount(Dictionary<String, FacetState> facetStates)
        {
            String query = PrepareResultQuery(facetStates);

            // Counts distinct matching instances as returned rows.
            return PerformCountQuery(query);
        }

        public void Initialize(string preferredLanguage, string defaultLanguage)
        {
        }

        public string GetLabel(string uri, string language)
        {
            return null;
        }

        public string GetComment(string uri)
        {
            return null;
        }

        public string GetComment(string uri, string language)
        {
            return null;
        }

        public List<string> GetClassProperties(string uri)
        {
            return null;
        }

        public List<string> GetInstanceProperties(string uri)
        {
            return null;
        }

        public List<string> GetPropertyRange(string uri)
        {
            return null;
        }

        public List<IPropertyValue> GetPropertyValues(string uri, string propertyURI)
        {
            return null;
        }
    }

    public class CountResultSink : QueryResultSink
    {
        private int m_Count;

        public int Count { get { return m_Count; } }

        public override void Init(SemWeb.Variable[] variables)
        {
            base.Init(variables);
            // Resetting here gives per-query counts even though the sink is reused.
            m_Count = 0;
        }

        public override bool Add(VariableBindings result)
        {
            m_Count++;
            // Returning true asks the query engine to keep delivering results.
            return true;
        }
    }
}
