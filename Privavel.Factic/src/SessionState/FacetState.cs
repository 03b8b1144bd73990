/*
 * Holds the per-session state of one facet: the currently selected restriction, and a
 * RestrictionState for each child of it, which are the options offered next. Selecting a
 * restriction replaces both at once, so the user moves one level down, or back up, the facet's
 * tree. InitializeRestrictionCounts briefly swaps the selection to count results for each option.
 * The repository reads the selection through the shared facet-state map.
 */
using System.Collections.Generic;
using System.Linq;
using Privavel.Factic.Repository;

namespace Privavel.Factic.SessionState
{
    public class FacetState
    {
        public IFacet Facet
        {
            get
            {
                return m_Facet;
            }
            private set
            {
                m_Facet = value;
            }
        }
        public string Label
        {
            get
            {
                return Facet.Label;
            }
        }
        public Dictionary<string, RestrictionState> Restrictions
        {
            get
            {
                return m_Restrictions;
            }
            private set
            {
                m_Restrictions = value;
            }
        }
        public Dictionary<string, Restriction> SelectedRestrictions
        {
            get
            {
                return m_SelectedRestrictions;
            }
            private set
            {
                m_SelectedRestrictions = value;
            }
        }
        public bool isVisible//true if at least one restriction is visible
        {
            get
            {
                foreach (var r in Restrictions.Values)
                {
                    if (r.isVisible) return true;
                }
                return false;
            }
        }
        public bool isSelected//true if the root is not selected
        {
            get
            {
                // Right after construction the selection is just the root, so this is false. After
                // a child is selected it becomes true.
                if (SelectedRestrictions.Count == 0) return false;
                if (SelectedRestrictions.Count == 1 && SelectedRestrictions.Values.ToArray()[0] == Facet.RootRestriction) return false;
                return true;
            }
        }
        #region Fields
        
        
        private IFacet m_Facet;
        private Dictionary<string, Restriction> m_SelectedRestrictions = new Dictionary<string, Restriction>();
        private Dictionary<string, RestrictionState> m_Restrictions = new Dictionary<string, RestrictionState>();
        

        #endregion

        public FacetState(IFacet facet)
        {
            Facet = facet;
            // The options start as the root's children, and the root is the selection.
            SelectRestriction(facet.RootRestriction);
        }

        /// <summary>
        /// For each option, only that option is put in the selection, the shared map is queried and
        /// the count stored. Session passes a map that holds this state, so the query sees the
        /// swap. The swap must therefore happen before the call. The saved dictionary object is put
        /// back afterwards. If a count call throws, the temporary selection stays in place.
        /// </summary>
        public void InitializeRestrictionCounts(RepositoryFacade repository, Dictionary<string, FacetState> facetStates)
        {
            //psani dotazu na pocet zaznamu
            Dictionary<string, Restriction> savedSelection = SelectedRestrictions;
            SelectedRestrictions = new Dictionary<string, Restriction>();
            foreach (RestrictionState rs in Restrictions.Values)
            {
                SelectedRestrictions.Add(rs.Restriction.URI,rs.Restriction);
                rs.Count = repository.GetFacetedResourceCount(facetStates);               
                SelectedRestrictions.Remove(rs.Restriction.URI);
            }
            SelectedRestrictions = savedSelection;
        }

        internal void SelectRestriction(Restriction restriction)
        {
            // Both collections are cleared first. Selecting a leaf therefore leaves no options,
            // and isVisible then returns false.
            Restrictions.Clear();
            SelectedRestrictions.Clear();            
            foreach (Restriction r in restriction.restrictions)
                Restrictions.Add( r.URI, new RestrictionState(r));
            SelectedRestrictions.Add(restriction.URI, restriction);
        }
    }
}
