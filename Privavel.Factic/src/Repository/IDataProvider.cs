using System;
using System.Collections.Generic;
using System.Linq;
using Privavel.Factic.SessionState;

namespace Privavel.Factic.Repository
{
    public interface IDataProvider
    {
        /// <summary>
        /// Sets the preferred and the fallback language used when choosing labels and comments.
        /// </summary>
        void Initialize(string preferredLanguage, string defaultLanguage);

        /// <summary>
        /// Gets a label to the URI in the language preferred by the user, or if not available, the best reasonable guess.
        /// </summary>
        /// <param name="uri">The URI of the instance or class to be labelled</param>
        /// <returns>The best label around</returns>
        string GetLabel(String uri);

        /// <summary>
        /// Gets the label in the given language only.
        /// </summary>
        string GetLabel(string uri, string language);

        /// <summary>
        /// Gets all the language tagged labels to the URI
        /// </summary>
        /// <param name="uri">The URI whose labels are requested</param>
        /// <returns>A map of language tag to label pairs</returns>
        Dictionary<String, string> GetLabels(String uri);

        /// <summary>
        /// Gets a comment in the preferred language, with fallback as for GetLabel.
        /// </summary>
        string GetComment(string uri);
        string GetComment(string uri, string language);

        /// <summary>
        /// Gets all language tagged comments for a specific URI
        /// </summary>
        /// <param name="uri">The URI whose comments are being requested</param>
        /// <returns>A map from language to comment pairs</returns>
        Dictionary<String, string> GetComments(String uri);



        /// <summary>
        /// Property lookups for classes and instances, and the range of a property, given as URIs.
        /// </summary>
        List<String> GetClassProperties(String uri);
        List<String> GetInstanceProperties(String uri);
        List<String> GetPropertyRange(String uri);

        List<IPropertyValue> GetPropertyValues(string uri, string propertyURI);
        
        /// <summary>
        /// Retrieves a list of all instances that are directly associated via another one via transitive properties. Example: for the enumeratedHierarchyFacet.
        /// </summary>
        /// <param name="transitivePropertyURI">The URI of a transitive property</param>
        /// <param name="uri">The URI of a instance to follow</param>
        /// <returns>The list of direct instances</returns>
        List<String> GetDirectResourcesAssociatedVia(String transitivePropertyURI, String uri);

        /// <summary>
        /// Lists resources that match every selected facet; an implementation may cap the number
        /// returned.
        /// </summary>
        List<String> GetFacetedResourceURIs(Dictionary<String, FacetState> facetStates);
        /// <summary>
        /// Counts all matching resources, with no cap.
        /// </summary>
        int GetFacetedResourceCount(Dictionary<String, FacetState> facetStates);
    }

    /// <summary>
    /// A single value of a property; IsLiteral tells whether the value is a literal or a resource.
    /// </summary>
    public interface IPropertyValue
    {
        Boolean IsLiteral { get; }

        String Label { get; }
        String URI { get; }
        String TypeURI { get; }
    }
}
