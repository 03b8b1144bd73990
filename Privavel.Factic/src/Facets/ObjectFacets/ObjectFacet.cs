/*
 * Sits between AdaptiveFacet and object-valued facets. It passes constructor arguments through and
 * re-declares both abstract members, so each concrete object facet must still supply them.
 */
using System.Collections.Generic;
using Privavel.Factic.Repository;

namespace Privavel.Factic.Facets.ObjectFacets
{
    public abstract class ObjectFacet:AdaptiveFacet
    {
        #region Constructor
        public ObjectFacet(string rangeURI,List<string> propertyURIs,Dictionary<string,string> parameters):base(rangeURI,propertyURIs,parameters)
        {

        }
        #endregion

        public abstract override void ConstructFacet(RepositoryFacade repository);

        public abstract override string PrepareRestrictionQuery(string prefix, IEnumerable<Restriction> selectedRestrictions);
    }
}
