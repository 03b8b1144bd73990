/*
 * Facet of type AggregateCount, built with an empty parameters dictionary. Construction registers
 * the inherited root restriction under its URI, runs the child-restriction step, and then loads
 * labels through the base's InitializeLabels.
 */
using System;
using System.Collections.Generic;
using SemWeb;
using Privavel.Factic.SessionState;
using Privavel.Factic.Repository;

namespace Privavel.Factic.Facets.AggregateFacets
{
    public class CountFacet : AggregateFacet
    {
        public override FacetType Type { get { return FacetType.AggregateCount; } }

        public CountFacet(string rangeURI, List<string> propertyURIs)
            : base(rangeURI, propertyURIs, new Dictionary<string, string>())
        {
        }

        public override void ConstructFacet(RepositoryFacade repository)
        {
            // Dictionary.Add throws on a repeated URI, so ConstructFacet can run only once per
            // instance.
            restrictions.Add(RootRestriction.URI, RootRestriction);
            AddChildRestrictions(repository, RootRestriction, RangeURI);
            InitializeLabels(repository);
        }

        public override string PrepareRestrictionQuery(string prefix, IEnumerable<Restriction> selectedRestrictions)
        {
            return null;
        }

        private void AddChildRestrictions(RepositoryFacade repository, Restriction parent, String rangeURI)
        {
        }
    }
}
