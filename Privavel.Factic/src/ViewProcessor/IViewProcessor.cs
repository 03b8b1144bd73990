using System;
using System.Linq;
using System.Xml;
using System.Collections.Specialized;
using Privavel.Factic.Facets;
using Privavel.Factic.Repository;
using Privavel.Factic.SessionState;

namespace Privavel.Factic.ViewProcessor
{
    /// <summary>
    /// A facetview is an input layer on top of the facetexplorer. It does not have to use all the neat facettedness of the facetexplorer, 
    /// and can simply be a linear drilldown sequence. The impelementors will attach label to it, if it isn't already in the system. 
    /// </summary>
    public interface IViewProcessor
    {
        /// <summary>
        /// URI pro identifying the facetview
        /// </summary>
        String URI { get; }

        /// <summary>
        /// Proccesses a send-in facetrequest
        /// </summary>
        /// <param name="core">The core of the factic system, with access to the FacetFactory and the FacetSessions</param>
        /// <param name="session">The sessions</param>
        /// <param name="parameters">An additional data used</param>
        void ProcessRequest(Core core, Session session, NameValueCollection parameters);

        /// <summary>
        /// Processes a rget request (e.g. from a mobile device)
        /// </summary>
        /// <param name="writer">The sting writer which shall encapsulate new the facetbrowsesettings</param>
        /// <param name="repository">The repository the response is built from</param>
        /// <param name="session">the requested session</param>
        void GenerateResponse(XmlWriter writer, RepositoryFacade repository, Session session);
    }
}
