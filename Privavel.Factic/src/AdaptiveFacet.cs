/*
 * Adds two abstract steps to the Facet base, which concrete facets must implement: building the
 * facet's restriction tree from a repository, and turning the selected restrictions into a query
 * fragment.
 */
using System.Collections.Generic;
using Privavel.Factic.Repository;

namespace Privavel.Factic

{
    public abstract class AdaptiveFacet:Facet,IAdaptiveFacet
    {


        #region Constructor
        public AdaptiveFacet(string rangeURI,List<string> propertyURIs,Dictionary<string,string> parameters):base(rangeURI,propertyURIs,parameters)
        {

        }
        #endregion
        public abstract void ConstructFacet(RepositoryFacade repository);
        public abstract string PrepareRestrictionQuery(string prefix, IEnumerable<Restriction> selectedRestrictions);
        
    }

    public interface IAdaptiveFacet : IFacet { }
}
