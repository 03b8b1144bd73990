/*
 * Abstract base for facets over literal values: it only passes its construction arguments on to
 * AdaptiveFacet and declares ConstructFacet and PrepareRestrictionQuery abstract again, so every
 * concrete literal facet must supply both.
 */
using System;
using System.Collections.Generic;
using Privavel.Factic.Repository;

namespace Privavel.Factic.Facets.LiteralFacets
{
    public abstract class LiteralFacet : AdaptiveFacet
    {
        public LiteralFacet(String rangeURI, List<String> propertyURIs, Dictionary<String, String> parameters) :
            base(rangeURI, propertyURIs, parameters)
        {
        }

        public abstract override void ConstructFacet(RepositoryFacade repository);

        public abstract override string PrepareRestrictionQuery(string prefix, IEnumerable<Restriction> selectedRestrictions);
    }
}
