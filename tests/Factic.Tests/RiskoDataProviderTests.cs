/*
 * Checks RiskoDataProvider against the offers ontology file copied beside the test assembly. It
 * covers labels and comments, class and instance properties, property ranges and values, and the
 * resources reached directly through a property. It also covers the faceted search that finds and
 * counts offers having selected benefit classes. xUnit builds a new instance per test, so every
 * test gets its own provider from the constructor, which loads the one file and calls Initialize
 * before any query. BenefitSelection builds the facet state dictionary that GetFacetedResourceURIs
 * and GetFacetedResourceCount take, so the last two tests express their selection through it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Privavel.Factic;
using Privavel.Factic.Facets.ObjectFacets;
using Privavel.Factic.Repository;
using Privavel.Factic.SessionState;
using Xunit;

namespace Factic.Tests
{
    /// <summary>RiskoDataProvider over Data/offers.owl: offers with benefits (classes under
    /// Benefit), duty locations (regions joined by the transitive isPartOf) and a salary.</summary>
    public class RiskoDataProviderTests
    {
        /// <summary>
        /// Prefixed to every local name of the offers file; properties and ranges come back as full
        /// URIs, while GetDirectResourcesAssociatedVia and the faceted queries give local names, as
        /// the assertions show.
        /// </summary>
        private const string NS = "http://example.org/offers#";
        private const string RDF = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
        private readonly RiskoDataProvider provider;

        public RiskoDataProviderTests()
        {
            // The path is built from the assembly's base directory, so offers.owl has to be copied
            // to a Data folder in the build output.
            provider = new RiskoDataProvider(new List<string> { Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "offers.owl") });
            // Called once per test before any query; the label assertions expect the English
            // texts.
            provider.Initialize("en", "en");
        }

        /// <summary>The facet states Privavel.Factic builds, with the given restrictions selected
        /// on a benefit facet (offer hasBenefit, then rdf:type).</summary>
        private static Dictionary<string, FacetState> BenefitSelection(params string[] classes)
        {
            // The facet path goes from an offer through hasBenefit to a benefit resource and then
            // through rdf:type to its class, so selecting a class under Benefit picks offers that
            // have a benefit of that class.
            EnumeratedHierarchyFacet facet = new EnumeratedHierarchyFacet(NS + "Benefit", new List<string> { NS + "hasBenefit", RDF + "type" });
            FacetState state = new FacetState(facet);
            // Cleared so the selection holds exactly the classes passed in.
            state.SelectedRestrictions.Clear();
            foreach (string cls in classes)
            {
                // Each restriction uses the full class URI for both of its first two arguments and
                // hangs under the facet's root restriction; Dictionary.Add throws if two
                // restrictions have the same URI.
                ObjectRestriction restriction = new ObjectRestriction(NS + cls, NS + cls, facet.RootRestriction);
                state.SelectedRestrictions.Add(restriction.URI, restriction);
            }
            // Keyed by facet URI, one entry for the single benefit facet.
            return new Dictionary<string, FacetState> { { facet.URI, state } };
        }

        [Fact]
        public void LabelsAndComments()
        {
            Assert.Equal("Company car", provider.GetLabel(NS + "CarBenefit"));
            // Asking for sk gives the same text as the plain call.
            Assert.Equal("Company car", provider.GetLabel(NS + "CarBenefit", "sk"));
            // An individual gives its local name and a URI not in the file gives the full URI, so
            // GetLabel returns text rather than null in both cases.
            Assert.Equal("car1", provider.GetLabel(NS + "car1"));
            Assert.Equal("Europe", provider.GetLabels(NS + "Europe")["en"]);
            Assert.Equal(NS + "Nothing", provider.GetLabel(NS + "Nothing"));
            // With no comment present, GetComment gives an empty string and GetComments an empty
            // collection.
            Assert.Equal("", provider.GetComment(NS + "Europe"));
            Assert.Empty(provider.GetComments(NS + "Europe"));
        }

        [Fact]
        public void ClassAndInstanceProperties()
        {
            // Sorted because the order of class properties is not part of the check; an unknown
            // class gives an empty list.
            Assert.Equal(new[] { NS + "hasBenefit", NS + "hasDutyLocation" }, provider.GetClassProperties(NS + "Offer").OrderBy(u => u));
            Assert.Empty(provider.GetClassProperties(NS + "Nothing"));
            // One entry per value, so developer's two benefits list hasBenefit twice; nothing is
            // sorted here, so the order is checked too.
            Assert.Equal(new[] { NS + "hasBenefit", NS + "hasBenefit", NS + "hasDutyLocation", NS + "salary" }, provider.GetInstanceProperties(NS + "developer"));
        }

        [Fact]
        public void PropertyRangeAndValues()
        {
            Assert.Equal(new[] { NS + "Benefit" }, provider.GetPropertyRange(NS + "hasBenefit"));
            // A datatype property's range is an XML Schema datatype URI.
            Assert.Equal(new[] { "http://www.w3.org/2001/XMLSchema#int" }, provider.GetPropertyRange(NS + "salary"));

            List<IPropertyValue> benefits = provider.GetPropertyValues(NS + "developer", NS + "hasBenefit");
            // Compared without sorting, so meal1 must come before car1.
            Assert.Equal(new[] { NS + "meal1", NS + "car1" }, benefits.Select(v => v.URI));
            Assert.False(benefits[0].IsLiteral);
            IPropertyValue salary = provider.GetPropertyValues(NS + "developer", NS + "salary").Single();
            Assert.True(salary.IsLiteral);
            // A literal value is read through Label, here the salary 2000.
            Assert.Equal("2000", salary.Label);
        }

        [Fact]
        public void DirectResourcesAssociatedViaAProperty()
        {
            // CarBenefit is declared before its parent Benefit
            Assert.Equal(new[] { "Offer", "Benefit", "Region" }, provider.GetDirectResourcesAssociatedVia("http://www.w3.org/2000/01/rdf-schema#subClassOf", "http://www.w3.org/2000/01/rdf-schema#Resource"));
            // Only direct subclasses are returned, as local names.
            Assert.Equal(new[] { "CarBenefit", "MealBenefit" }, provider.GetDirectResourcesAssociatedVia("http://www.w3.org/2000/01/rdf-schema#subClassOf", NS + "Benefit").OrderBy(u => u));
            // Through rdf:type the direct resources of a class are its instances.
            Assert.Equal(new[] { "car1", "car2" }, provider.GetDirectResourcesAssociatedVia(RDF + "type", NS + "CarBenefit").OrderBy(u => u));
            // Like the subclasses of a class, the resources under a region are those that are part of it.
            Assert.Equal(new[] { "Austria", "Slovakia" }, provider.GetDirectResourcesAssociatedVia(NS + "isPartOf", NS + "Europe").OrderBy(u => u));
        }

        [Fact]
        public void FacetedResourcesOfASelectedRestriction()
        {
            Dictionary<string, FacetState> car = BenefitSelection("CarBenefit");

            // Two offers have a car benefit; sorted since the order is not checked.
            Assert.Equal(new[] { "developer", "manager" }, provider.GetFacetedResourceURIs(car).OrderBy(u => u));
            Assert.Equal(2, provider.GetFacetedResourceCount(car));
        }

        [Fact]
        public void AnyOfSeveralSelectedRestrictionsMatches()
        {
            // With car alone the count is 2 and with meal added it is 3, so the selected
            // restrictions of one facet widen the result rather than narrow it.
            Assert.Equal(3, provider.GetFacetedResourceCount(BenefitSelection("MealBenefit", "CarBenefit")));
        }
    }
}
