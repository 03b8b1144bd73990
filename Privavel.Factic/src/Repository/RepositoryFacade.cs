/*
 * Owns one data provider per named repository, each built from an endpoint setting, and routes
 * facet queries to them. While useRiskoDB is false, every result, count, label and hierarchy query
 * goes to the "JobOffer" provider. Otherwise these queries go to a RiskoDataProvider loaded from
 * an ontology file list. Other named providers are reachable only through GetProvider.
 */
using System.Collections.Generic;

namespace Privavel.Factic.Repository
{
    public class RepositoryFacade
    {
        /// <summary>
        /// Keys are "Domain", "UserModel", "JobOffer", "Publication" and "Facets".
        /// </summary>
        private Dictionary<string, IDataProvider> repositories;
        private IDataProvider riskoDB;
        /// <summary>
        /// The field is private and nothing in this class assigns it. So the riskoDB branches never
        /// run and riskoDB stays null.
        /// </summary>
        private bool useRiskoDB = false; 
        public RepositoryFacade()
        {
            repositories = new Dictionary<string, IDataProvider>();
            // "Domain" and "Facets" are separate provider objects built from the same
            // SPARQLFacetsEndpoint setting.
            repositories.Add("Domain", new SemWebDataProvider(Core.settings.SPARQLFacetsEndpoint));
            repositories.Add("UserModel", new SemWebDataProvider(Core.settings.SPARQLUserModelEndpoint));
            repositories.Add("JobOffer", new SemWebDataProvider(Core.settings.SPARQLJobOfferEndpoint));
            repositories.Add("Publication", new SemWebDataProvider(Core.settings.SPARQLPublicationEndpoint));
            repositories.Add("Facets", new SemWebDataProvider(Core.settings.SPARQLFacetsEndpoint));
            if (useRiskoDB)
            {
                List<string> ontologies = new List<string>();
                ontologies.Add("F:\\factic\\ontologies\\ACM-small.owl");
                riskoDB=new RiskoDataProvider(ontologies);
                // The Risko provider receives both language settings before any query is made.
                riskoDB.Initialize(Core.settings.Language, Core.settings.DefaultLanguage);
            }
        }
        public IDataProvider GetProvider(string id)
        {
            // Throws KeyNotFoundException for an id outside the five keys added in the
            // constructor.
            return repositories[id];
        }
        
        /// <summary>
        /// The whole facet-state map is passed on, so the provider sees every facet's current
        /// selection when it builds the result query.
        /// </summary>
        public List<string> GetFacetedResourceURIs(Dictionary<string, SessionState.FacetState> facetStates)
        {
            if (useRiskoDB)
            {
                return riskoDB.GetFacetedResourceURIs(facetStates);
            }
            else
            {
                return GetProvider("JobOffer").GetFacetedResourceURIs(facetStates);
            }
        }
        
        /// <summary>
        /// FacetState.InitializeRestrictionCounts calls this once per offered restriction. A count
        /// refresh therefore costs one provider call per option across all facets.
        /// </summary>
        public int GetFacetedResourceCount(Dictionary<string, SessionState.FacetState> facetStates)
        {
            if (useRiskoDB)
            {
                return riskoDB.GetFacetedResourceCount(facetStates);
            }
            else
            {
                return GetProvider("JobOffer").GetFacetedResourceCount(facetStates);
            }
        }
      
        internal string GetLabel(string uri)
        {
            if (useRiskoDB)
            {
                return riskoDB.GetLabel(uri);
            }
            else
            {
                return GetProvider("JobOffer").GetLabel(uri);
            }
        }
        
        internal Dictionary<string, string> GetLabels(string uri)
        {
            if (useRiskoDB)
            {
                return riskoDB.GetLabels(uri);
            }
            else
            {
                return GetProvider("JobOffer").GetLabels(uri);
            }
        }

        /// <summary>
        /// The facade and the providers both take the property first, then the resource URI.
        /// </summary>
        internal List<string> GetDirectResourcesAssociatedVia(string transitivePropertyURI, string uri)
        {
            if (useRiskoDB)
            {
                return riskoDB.GetDirectResourcesAssociatedVia(transitivePropertyURI, uri);
            }
            else
            {
                // EnumeratedHierarchyFacet calls this with rdfs:subClassOf and rdf:type to find
                // the children of a class.
                return GetProvider("JobOffer").GetDirectResourcesAssociatedVia(transitivePropertyURI, uri);
            }
        }
    }
}
