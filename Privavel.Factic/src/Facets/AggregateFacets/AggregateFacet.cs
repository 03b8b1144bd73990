/*
 * Abstract AdaptiveFacet subclass that passes its constructor arguments through unchanged and
 * requires each subclass to supply its own ConstructFacet and PrepareRestrictionQuery.
 */
using System.Collections.Generic;
using SemWeb;
using Privavel.Factic.SessionState;
using Privavel.Factic.Repository;

namespace Privavel.Factic.Facets.AggregateFacets
{
    public abstract class AggregateFacet : AdaptiveFacet
    {
        public AggregateFacet(string rangeURI, List<string> propertyURIs, Dictionary<string, string> parameters)
        :   base(rangeURI, propertyURIs, parameters)
        {
        }

        public abstract override void ConstructFacet(RepositoryFacade repository);

        public abstract override string PrepareRestrictionQuery(string prefix, IEnumerable<Restriction> selectedRestrictions);
    }
}
