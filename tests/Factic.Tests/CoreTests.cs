using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Web;
using System.Xml;
using Privavel.Factic;
using Privavel.Factic.Facets.ObjectFacets;
using Privavel.Factic.Repository;
using Privavel.Factic.SessionState;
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
        private const string R = "http://nazou.example/nazou/ontologies/v0.6.17/region#";
        private readonly Core core;
        private readonly XmlNamespaceManager ns = new XmlNamespaceManager(new NameTable());

        public CoreTests(StartedCore started)
        {
            core = started.Core;
            ns.AddNamespace("factic", "http://factic.example#");
        }

        /// <summary>Runs a request the way FacticGenerator does and reads the XML it answers.</summary>
        private XmlDocument Request(Session session, NameValueCollection parameters)
        {
            MemoryStream stream = new MemoryStream();
            core.ProcessRequest(stream, session, parameters);
            XmlDocument response = new XmlDocument();
            stream.Position = 0;
            response.Load(stream);
            return response;
        }

        private static NameValueCollection EventOf(XmlElement restriction)
        {
            string parameters = ((XmlElement)restriction.SelectSingleNode("*[local-name()='event']")).GetAttribute("parameters");
            return HttpUtility.ParseQueryString(parameters);
        }

        private XmlElement Restriction(XmlDocument response, string facetRange, string label)
        {
            return (XmlElement)response.SelectSingleNode("/factic:response/factic:facets/factic:facet[@range='" + facetRange
                + "']/factic:restrictions/factic:restriction[@label='" + label + "']", ns);
        }

        private List<string> ResultLabels(XmlDocument response)
        {
            return response.SelectNodes("/factic:response/factic:results/factic:result", ns).Cast<XmlElement>()
                .Select(e => e.GetAttribute("label")).OrderBy(l => l).ToList();
        }

        [Fact]
        public void FirstRequestListsFacetsWithCountsAndOffers()
        {
            XmlDocument response = Request(core.InitSession(), new NameValueCollection());

            List<string> facets = response.SelectNodes("/factic:response/factic:facets/factic:facet", ns).Cast<XmlElement>()
                .Select(e => e.GetAttribute("label")).OrderBy(l => l).ToList();
            Assert.Equal(new[] { "Benefit", "Contract type", "Management level", "Offer creator", "World" }, facets);
            Assert.Equal("3", Restriction(response, JO + "Benefit", "Company car").GetAttribute("count"));
            Assert.Equal("3", Restriction(response, JO + "Benefit", "Meal vouchers").GetAttribute("count"));
            Assert.Equal("3", Restriction(response, R + "World", "Slovakia").GetAttribute("count"));
            Assert.Equal(new[] { "Accountant", "Java developer", "Project manager", "Receptionist", "Sales director", "Tester" }, ResultLabels(response));
        }

        [Fact]
        public void SelectingRestrictionsNarrowsTheResults()
        {
            Session session = core.InitSession();
            XmlDocument first = Request(session, new NameValueCollection());

            XmlDocument car = Request(session, EventOf(Restriction(first, JO + "Benefit", "Company car")));
            Assert.Equal(new[] { "Java developer", "Project manager", "Sales director" }, ResultLabels(car));
            XmlElement selected = (XmlElement)car.SelectSingleNode("/factic:response/factic:query/factic:selectedFacet/factic:selectedRestriction", ns);
            Assert.Equal("Company car", selected.GetAttribute("label"));
            Assert.Equal("2", Restriction(car, R + "World", "Slovakia").GetAttribute("count"));

            XmlDocument carInSlovakia = Request(session, EventOf(Restriction(car, R + "World", "Slovakia")));
            Assert.Equal(new[] { "Java developer", "Project manager" }, ResultLabels(carInSlovakia));
            Assert.Equal(2, carInSlovakia.SelectNodes("/factic:response/factic:query/factic:selectedFacet", ns).Count);
        }

        [Fact]
        public void EnumeratedHierarchyFacetTakesItsRestrictionsFromTheData()
        {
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

            Assert.Throws<KeyNotFoundException>(() => core.ProcessRequest(new MemoryStream(), core.InitSession(), parameters));
        }
    }
}
