using System;
using System.Collections.Generic;
using Privavel.Factic.Repository;

namespace Privavel.Factic
{
    public interface IFacet
    {
        /// <summary>
        /// The URI of the Facet
        /// </summary>
        String URI { get; }

        /// <summary>
        /// The language tagged labels of the facet
        /// </summary>
        Dictionary<String, String> Labels { get; }

        /// <summary>
        /// The label of the Facet in the appropriate language
        /// </summary>
        string Label { get; }

        /// <summary>
        /// The type of facet
        /// </summary>
        FacetType Type { get; }

        /// <summary>
        /// A URI denoting the range of the facet
        /// </summary>
        String RangeURI { get; }

        /// <summary>
        /// A list of URIS denoting the properties the restrictions are related to
        /// </summary>
        List<String> PropertyURIs { get; }

        /// <summary>
        /// A map of key-value pairs describing additional properties of the facet
        /// </summary>
        Dictionary<String, String> Parameters { get; }

        /// <summary>
        /// An root object representing the potential restrictions of the facet
        /// </summary>
        Restriction RootRestriction { get; }

        /// <summary>
        /// Constructs the facet using the given repository
        /// </summary>
        /// <param name="repository"></param>
        void ConstructFacet(RepositoryFacade repository);
        /// <summary>
        /// Returns a SPARQL group pattern that binds ?uriInstance to the resources matching any of
        /// the selected restrictions. The prefix keeps this facet's intermediate variables apart
        /// from those of other facets.
        /// </summary>
        string PrepareRestrictionQuery(String prefix, IEnumerable<Restriction> selectedRestrictions);
        
        /// <summary>
        /// Gets a list of all the restrictions in a flat form
        /// </summary>
        /// <returns>A list of registered facets</returns>
        Dictionary<String, Restriction> GetRestrictions();
    }
}
