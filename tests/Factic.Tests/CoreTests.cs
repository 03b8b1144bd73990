/*
 * Checks the Factic Core against the job-offer data. StartedCore starts one Core, and xUnit passes
 * that fixture to the CoreTests constructor, so Startup runs once for the class and both tests
 * share its state. One test builds a hierarchy facet from the repository and compares its root
 * restrictions, and the other expects an unknown view to fail with KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Privavel.Factic;
using Privavel.Factic.Facets.ObjectFacets;
using Privavel.Factic.Repository;
using Xunit;

namespace Factic.Tests
{
    /// <summary>One started Core over the job-offer data (db/factic/joboffers.ttl) behind the
    /// SPARQL endpoint stand-in, as FacticGenerator keeps one per application.</summary>
    public class StartedCore
    {
        public readonly Core Core;

        public StartedCore()
        {
            StandIns.Require();
            Core = new Core(null);
            Core.Startup();
        }
    }

    public class CoreTests : IClassFixture<StartedCore>
    {
        private const string JO = "http://nazou.example/nazou/ontologies/v0.6.17/offer-job#";
        private readonly Core core;

        public CoreTests(StartedCore started)
        {
            core = started.Core;
        }

        [Fact]
        public void EnumeratedHierarchyFacetTakesItsRestrictionsFromTheData()
        {
            // The facet follows hasBenefit and then rdf:type, and its root restrictions are taken
            // from the data. Sorting the lower values keeps the comparison independent of the
            // repository's order.
            EnumeratedHierarchyFacet facet = new EnumeratedHierarchyFacet(JO + "Benefit", new List<string> { JO + "hasBenefit", "http://www.w3.org/1999/02/22-rdf-syntax-ns#type" });
            facet.ConstructFacet(new RepositoryFacade());

            Assert.Equal(new[] { JO + "CarBenefit", JO + "EducationBenefit", JO + "MealBenefit" },
                facet.RootRestriction.restrictions.Cast<ObjectRestriction>().Select(r => r.LowerValue).OrderBy(u => u));
        }

        [Fact]
        public void UnknownViewFails()
        {
            NameValueCollection parameters = new NameValueCollection();
            parameters["view"] = "factic:NoSuchView";

            // ProcessRequest gets a fresh session from InitSession and an empty stream, and the
            // lookup of the view name is expected to throw.
            Assert.Throws<KeyNotFoundException>(() => core.ProcessRequest(new MemoryStream(), core.InitSession(), parameters));
        }
    }
}
