/*
 * Per-user browsing state: facet states keyed by facet URI, the current result list, and paging
 * values. Its methods pass work to the FacetStates and the repository. TableOverviewProcessor
 * calls SelectRestriction, then InitializeRestrictionCounts, then FindResults, so counts and
 * results reflect the new selection.
 */
using System.Collections.Generic;
using Privavel.Factic.Repository;

namespace Privavel.Factic.SessionState
{
    public class Session
    {
        public int ItemsPerPage
        {
            get
            {
                return m_ItemsPerPage;
            }
            private set
            {
                m_ItemsPerPage = value;
            }
        }
        public int CurrentPage
        {
            get
            {
                return m_CurrentPage;
            }
            private set
            {
                m_CurrentPage = value;
            }
        }
        internal Dictionary<string, FacetState> Facets
        {
            get
            {
                return m_Facets;
            }
            private set
            {
                m_Facets = value;
            }
        }


        internal List<ResultState> Results
        {
            get
            {
                return m_Results;
            }
            private set
            {
                m_Results = value;
            }
        }




        #region Fields
        private int m_CurrentPage = 0;
        /// <summary>
        /// ItemsPerPage is read from settings once, when the session is created. CurrentPage starts
        /// at 0 and is not changed within this class.
        /// </summary>
        private int m_ItemsPerPage = Core.settings.ItemsPerPage;
        private Dictionary<string, FacetState> m_Facets = new Dictionary<string, FacetState>();
        private List<ResultState> m_Results = new List<ResultState>();
        #endregion

        public Session()
        {
        }



        internal void InitializeRestrictionCounts(RepositoryFacade repository)
        {
            //psani dotazu na pocet zaznamu
            foreach (FacetState fs in Facets.Values)
            {
                // The whole Facets map is passed, so each count also reflects the selections in
                // every other facet.
                fs.InitializeRestrictionCounts(repository, Facets);
            }
        }
        internal void AddFacet(IFacet facet,RepositoryFacade repository)
        {
            FacetState f = new FacetState(facet);
            // Dictionary.Add throws if the same facet URI is added twice.
            Facets.Add(facet.URI, f);
        }

        public void RemoveFacet(string uri)
        {
            Facets.Remove(uri);
        }

        internal void SelectRestriction(string facetURI, Restriction restriction)
        {
            // Throws KeyNotFoundException when the facet has not been added to this session.
            Facets[facetURI].SelectRestriction(restriction);
            
        }
        
        internal void FindResults(RepositoryFacade repository)
        {
            // Results are replaced, not appended. Each result URI costs one extra GetLabel call.
            Results = new List<ResultState>();
            foreach (string uri in repository.GetFacetedResourceURIs(Facets))
                Results.Add(new ResultState(uri,repository.GetLabel(uri)));
            
        }
    }
}
