/*
 * Core builds the application's facets and view processors once per instance, then serves sessions
 * and requests from those lookup tables. Startup must run first because it fills both tables
 * through Initialize. After that, InitSession copies every registered facet into a new Session,
 * and ProcessRequest picks a view processor by the request's "view" parameter. That processor
 * updates the session, and then the response is written as an XML document around the processor's
 * own output. The settings object, the stopwatch and the log writer are static, so all Core
 * instances share them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SemWeb;
using System.IO;
using SemWeb.Query;
using System.Diagnostics;
using System.Xml;
using Privavel.Factic.Facets;
using Privavel.Factic.Facets.ObjectFacets;
using Privavel.Factic.SessionState;
using Privavel.Factic.ViewProcessor;
using System.Collections.Specialized;
using Privavel.Factic.Repository;

namespace Privavel.Factic
{
    public class Core
    {
        /// <summary>
        /// Read by other classes for namespace prefixes, language choices and the
        /// transitive-property key.
        /// </summary>
        internal static Privavel.Factic.Properties.Settings settings = new Privavel.Factic.Properties.Settings();
        internal static Stopwatch watch = new Stopwatch();

        /// <summary>
        /// Static, so a writer supplied to any Core instance is used by every instance; Log writes
        /// nothing until one is supplied.
        /// </summary>
        private static StreamWriter log = null;

        public static void Log(string message)
        {
            if (log != null)
            {
                log.WriteLine(message);
            }
        }

        /// <summary>
        /// Passed to every facet and view processor, so they all query the same repository.
        /// </summary>
        RepositoryFacade repository = new RepositoryFacade();

        /// <summary>
        /// Keyed by each facet's URI; GetFacet and InitSession read from it.
        /// </summary>
        Dictionary<string, IFacet> facets = new Dictionary<string, IFacet>();
        /// <summary>
        /// Keyed by each processor's URI, which ProcessRequest matches against the request's "view"
        /// value.
        /// </summary>
        Dictionary<string, IViewProcessor> viewProcessors = new Dictionary<string, IViewProcessor>();

        /// <summary>
        /// A null log leaves any writer set earlier in place; AutoFlush makes each logged line
        /// reach the stream immediately.
        /// </summary>
        public Core(StreamWriter log)
        {
            if (log != null)
            {
                Core.log = log;
                Core.log.AutoFlush = true;
            }
        }

        /// <summary>
        /// Not idempotent: a second call adds the same URIs again, and Dictionary.Add throws
        /// ArgumentException on a duplicate key.
        /// </summary>
        private void Initialize()
        {
            InitializeViewProcessors();
            InitializeFacets();
        }

        private void InitializeViewProcessors()
        {
            IViewProcessor p = new TableOverviewProcessor(repository);
            viewProcessors.Add(p.URI, p);
        }

        /// <summary>
        /// Registers ten SimpleObjectHierarchy facets. Each one has a range URI, the property URIs
        /// that lead to it, and one entry under transitivePropertyKey. Most use rdfs:subClassOf for
        /// that entry. World uses isPartOf, both as a property and as the entry. OfferCreator,
        /// ManagementLevel, Language and TravelingLevel use rdf:type. Each facet is constructed
        /// against the repository before it is keyed by its URI.
        /// </summary>
        private void InitializeFacets()
        {
            IFacet facet;
            List<string> properties = new List<string>();
            Dictionary<string, string> parameters = new Dictionary<string, string>();

            properties.Add(settings.nsJO + "hasBenefit");
            properties.Add(settings.nsRDF + "type");
            parameters.Add(settings.transitivePropertyKey, settings.nsRDFS + "subClassOf");
            facet = CreateFacet(FacetType.SimpleObjectHierarchy, settings.nsJO + "Benefit", properties, parameters);
            facet.ConstructFacet(repository);
            facets.Add(facet.URI, facet);

            properties = new List<string>();
            parameters = new Dictionary<string, string>();
            properties.Add(settings.nsJO + "offersPosition");
            properties.Add(settings.nsRDF + "type");
            parameters.Add(settings.transitivePropertyKey, settings.nsRDFS + "subClassOf");
            facet = CreateFacet(FacetType.SimpleObjectHierarchy, settings.nsC + "ProfessionClassification", properties, parameters);
            facet.ConstructFacet(repository);
            facets.Add(facet.URI, facet);

            properties = new List<string>();
            parameters = new Dictionary<string, string>();
            properties.Add(settings.nsJO + "hasContractType");
            properties.Add(settings.nsRDF + "type");
            parameters.Add(settings.transitivePropertyKey, settings.nsRDFS + "subClassOf");
            facet = CreateFacet(FacetType.SimpleObjectHierarchy, settings.nsJO + "ContractType", properties, parameters);
            facet.ConstructFacet(repository);
            facets.Add(facet.URI, facet);

            properties = new List<string>();
            parameters = new Dictionary<string, string>();
            properties.Add(settings.nsJO + "hasJobTerm");
            properties.Add(settings.nsRDF + "type");
            parameters.Add(settings.transitivePropertyKey, settings.nsRDFS + "subClassOf");
            facet = CreateFacet(FacetType.SimpleObjectHierarchy, settings.nsJO + "JobTerm", properties, parameters);
            facet.ConstructFacet(repository);
            facets.Add(facet.URI, facet);

            properties = new List<string>();
            parameters = new Dictionary<string, string>();
            properties.Add(settings.nsJO + "isOfferedBy");
            properties.Add(settings.nsJO + "isActiveIn");
            properties.Add(settings.nsRDF + "type");
            parameters.Add(settings.transitivePropertyKey, settings.nsRDFS + "subClassOf");
            facet = CreateFacet(FacetType.SimpleObjectHierarchy, settings.nsC + "IndustryClassification", properties, parameters);
            facet.ConstructFacet(repository);
            facets.Add(facet.URI, facet);

            properties = new List<string>();
            parameters = new Dictionary<string, string>();
            properties.Add(settings.nsJO + "hasDutyLocation");
            properties.Add(settings.nsR + "isPartOf");
            parameters.Add(settings.transitivePropertyKey, settings.nsR + "isPartOf");
            facet = CreateFacet(FacetType.SimpleObjectHierarchy, settings.nsR + "World", properties, parameters);
            facet.ConstructFacet(repository);
            facets.Add(facet.URI, facet);

            properties = new List<string>();
            parameters = new Dictionary<string, string>();
            properties.Add(settings.nsOFR + "hasCreator");
            parameters.Add(settings.transitivePropertyKey, settings.nsRDF + "type");
            facet = CreateFacet(FacetType.SimpleObjectHierarchy, settings.nsOFR + "OfferCreator", properties, parameters);
            facet.ConstructFacet(repository);
            facets.Add(facet.URI, facet);

            properties = new List<string>();
            parameters = new Dictionary<string, string>();
            properties.Add(settings.nsJO + "isOfManagementLevel");
            parameters.Add(settings.transitivePropertyKey, settings.nsRDF + "type");
            facet = CreateFacet(FacetType.SimpleObjectHierarchy, settings.nsJO + "ManagementLevel", properties, parameters);
            facet.ConstructFacet(repository);
            facets.Add(facet.URI, facet);

            properties = new List<string>();
            parameters = new Dictionary<string, string>();
            properties.Add(settings.nsOFR + "hasSource");
            properties.Add(settings.nsOFR + "language");
            parameters.Add(settings.transitivePropertyKey, settings.nsRDF + "type");
            facet = CreateFacet(FacetType.SimpleObjectHierarchy, settings.nsR + "Language", properties, parameters);
            facet.ConstructFacet(repository);
            facets.Add(facet.URI, facet);

            properties = new List<string>();
            parameters = new Dictionary<string, string>();
            properties.Add(settings.nsJO + "involvesTraveling");
            parameters.Add(settings.transitivePropertyKey, settings.nsRDF + "type");
            facet = CreateFacet(FacetType.SimpleObjectHierarchy, settings.nsJO + "TravelingLevel", properties, parameters);
            facet.ConstructFacet(repository);
            facets.Add(facet.URI, facet);
        }

        /// <summary>
        /// Returns null for any type other than the two handled here, including AggregateCount.
        /// EnumeratedHierarchy ignores the parameters dictionary.
        /// </summary>
        private IFacet CreateFacet(FacetType type, string rangeURI, List<string> propertyURIs, Dictionary<string, string> parameters)
        {
            switch (type)
            {
                case FacetType.EnumeratedHierarchy:
                    return new EnumeratedHierarchyFacet(rangeURI, propertyURIs);
                case FacetType.SimpleObjectHierarchy:
                    return new SimpleHierarchyFacet(rangeURI, propertyURIs, parameters);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for a URI that is not registered.
        /// </summary>
        internal IFacet GetFacet(string uri)
        {
            return facets[uri];
        }

        /// <summary>
        /// Appends a new Guid after the class name, so each call yields a distinct URI, such as
        /// nsFactic + "Restriction" + a fresh Guid.
        /// </summary>
        internal static string GenerateURI(string className)
        {
            return settings.nsFactic + className + Guid.NewGuid();
        }

        public void Startup()
        {
            Core.Log("Factic Start -----------------------------------------------------");
            // Reset clears any time from an earlier run, so the logged figure covers only this
            // initialization.
            watch.Reset();
            watch.Start();
            Initialize();
            watch.Stop();
            Core.Log("Facet Init: " + watch.Elapsed);


        }

        /// <summary>
        /// Returns a session with no facets if Startup has not run yet.
        /// </summary>
        public SessionState.Session InitSession()
        {
            SessionState.Session result = new SessionState.Session();

            foreach (IFacet facet in facets.Values)
            {
                result.AddFacet(facet, repository);
            }
            return result;
        }

        public void ProcessRequest(Stream stream, SessionState.Session session, NameValueCollection parameters)
        {
            // A missing or empty view falls back to the default table overview key.
            String view = parameters["view"];
            if(view == null || view == "")
                view = "factic:TableOverview";

            // An unregistered view throws KeyNotFoundException. The cast below also requires the
            // chosen processor to be a TableOverviewProcessor.
            IViewProcessor p = viewProcessors[view];
            p.ProcessRequest(this, session, parameters);
            GenerateResponse(stream, session, (TableOverviewProcessor)p);
        }

        private void GenerateResponse(Stream outStream, SessionState.Session session, TableOverviewProcessor p)
        {
            // Output is UTF-8 and indented with one tab per nesting level.
            XmlTextWriter w = new XmlTextWriter(outStream, Encoding.UTF8);
            w.Formatting = Formatting.Indented;
            w.Indentation = 1;
            w.IndentChar = '\t';

            w.WriteStartDocument();
            // The root element is factic:response in the nsFactic namespace, and the processor
            // writes its content inside it.
            w.WriteStartElement("factic", "response", new Privavel.Factic.Properties.Settings().nsFactic);
            
            p.GenerateResponse(w, repository, session);
            w.WriteEndElement();
            w.WriteEndDocument();

            // The writer is flushed but not closed, so the caller still owns outStream and keeps
            // it open.
            w.Flush();
        }
    }
}
