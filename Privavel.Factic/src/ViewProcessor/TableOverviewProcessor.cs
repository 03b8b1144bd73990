/*
 * Handles one request for the table overview view. It applies an optional restriction selection
 * taken from the request parameters, then recomputes restriction counts and results, logging how
 * long each took. It then writes XML: the view element, the visible facets with their options and
 * select links, the current query with its parent chains, and the first page of results. The links
 * it writes carry the same parameters ProcessRequest reads back.
 */
using System;
using System.Linq;
using System.Xml;
using Privavel.Factic.SessionState;
using System.Collections.Specialized;
using System.Web;
using Privavel.Factic.Repository;

namespace Privavel.Factic.ViewProcessor
{
    class TableOverviewProcessor:IViewProcessor
    {
        private RepositoryFacade Repository;
        public string URI
        {
            // The same value is written as the view type and as the view= parameter of every link,
            // so clicked events return to this processor.
            get { return "factic:TableOverview"; }
        }

        public TableOverviewProcessor(RepositoryFacade repository)
        {
            this.Repository = repository;
        }
        public void ProcessRequest(Core core,Session session, NameValueCollection parameters)
        {
            // Only the "selectRestriction" event changes state; any other request just recomputes
            // counts and results. The restriction is resolved through the facet definition's
            // dictionary, so an unknown facet or restriction URI throws.
            if (parameters["event"] == "selectRestriction")
            {
                string facetURI = HttpUtility.UrlDecode(parameters["facet"]);
                string restrictionURI = HttpUtility.UrlDecode(parameters["restriction"]);
                session.SelectRestriction(facetURI, core.GetFacet(facetURI).GetRestrictions()[restrictionURI]);
            }
            // Core.watch is shared and static. Reset then Start makes each log line time only its
            // own phase. Counts run before results, and both run after the selection so they
            // reflect it.
            Core.watch.Reset();
            Core.watch.Start();
            session.InitializeRestrictionCounts(Repository);
            Core.watch.Stop();
            Core.Log("Facet Counts: "+ Core.watch.Elapsed);
            Core.watch.Reset();
            Core.watch.Start();
            session.FindResults(Repository);
            Core.watch.Stop();
            Core.Log("Result URIs: " + Core.watch.Elapsed); 
        }
        public void GenerateResponse(XmlWriter writer,RepositoryFacade repository,Session session)
        {
            // The response elements are written in this order: view, facets, query, results.
            GenerateView(writer, repository, session);
            GenerateFacets(writer, repository, session);
            GenerateQuery(writer, repository, session);
            GenerateResults(writer, repository, session);            
        }

        public void GenerateView(XmlWriter writer, RepositoryFacade repository, Session session)
        {
            writer.WriteStartElement("factic:view");
            writer.WriteAttributeString("type", URI);
            writer.WriteAttributeString("title", "Factic Browser - Overview");
            writer.WriteEndElement();
        }

        private void GenerateFacets(XmlWriter writer, RepositoryFacade repository, Session session)
        {
            writer.WriteStartElement("factic:facets");
            foreach (var fs in session.Facets.Values)
            {
                // A facet with no visible option is left out of the output entirely.
                if(!fs.isVisible)continue;
                writer.WriteStartElement("factic:facet");
                writer.WriteAttributeString("uri", fs.Facet.URI);
                writer.WriteAttributeString("label", fs.Label);
                writer.WriteAttributeString("type", fs.Facet.Type.ToString());
                writer.WriteAttributeString("range", fs.Facet.RangeURI);
                writer.WriteAttributeString("active", "true");
                writer.WriteAttributeString("annotated", "true");
                writer.WriteStartElement("factic:restrictions");
                
                foreach (var r in fs.Restrictions.Values)
                {
                    if (!r.isVisible) continue;
                    writer.WriteStartElement("factic:restriction");
                    writer.WriteAttributeString("uri", r.Restriction.URI);
                    writer.WriteAttributeString("label", r.Label);
                    writer.WriteAttributeString("count", r.Count.ToString());
                    writer.WriteStartElement("factic:event");
                    writer.WriteAttributeString("name", "selectRestriction");
                    // The link parameters have the form
                    // "view=factic:TableOverview&event=selectRestriction&facet=<encoded facet
                    // URI>&restriction=<encoded restriction URI>". ProcessRequest URL-decodes the
                    // same names.
                    string parameters = "view="+this.URI+"&event=selectRestriction&facet="+HttpUtility.UrlEncode(fs.Facet.URI)+"&restriction="+HttpUtility.UrlEncode(r.Restriction.URI);
                    writer.WriteAttributeString("parameters",parameters);
                    writer.WriteEndElement();
                    
                    writer.WriteEndElement();
                }                
                writer.WriteEndElement();                
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        private void GenerateQuery(XmlWriter writer, RepositoryFacade repository, Session session)
        {
            writer.WriteStartElement("factic:query");
            foreach (var fs in session.Facets.Values)
            {
                // Facets whose only selection is the root, or that have no selection, are omitted
                // from the query.
                if (!fs.isSelected) continue;
                writer.WriteStartElement("factic:selectedFacet");
                writer.WriteAttributeString("uri", fs.Facet.URI);
                writer.WriteAttributeString("label", fs.Label);

                foreach (var r in fs.SelectedRestrictions.Values)
                {
                    writer.WriteStartElement("factic:selectedRestriction");
                    writer.WriteAttributeString("uri", r.URI);
                    writer.WriteAttributeString("label", r.Label);
                    GenerateParentRestriction(writer, fs, r);
                    writer.WriteEndElement();
                }
                

                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }


        /// <summary>
        /// Recursion writes the parent element and nests the grandparent's element inside it before
        /// closing, stopping where Parent is null. For example, with selection B under A under
        /// root, the output is parentRestriction(A) containing parentRestriction(root), each with a
        /// link to select that ancestor.
        /// </summary>
        private void GenerateParentRestriction(XmlWriter writer,FacetState fs, Restriction r)
        {
            if (r.Parent == null) return;
            writer.WriteStartElement("factic:parentRestriction");
            writer.WriteAttributeString("uri", r.Parent.URI);
            writer.WriteAttributeString("label", r.Parent.Label);
            writer.WriteStartElement("factic:event");
            writer.WriteAttributeString("name", "selectRestriction");
            string parameters = "view=" + this.URI + "&event=selectRestriction&facet=" + HttpUtility.UrlEncode(fs.Facet.URI) + "&restriction=" + HttpUtility.UrlEncode(r.Parent.URI);
            writer.WriteAttributeString("parameters", parameters);
            writer.WriteEndElement();
            GenerateParentRestriction(writer, fs, r.Parent);
            writer.WriteEndElement();
        }
        private void GenerateResults(XmlWriter writer, RepositoryFacade repository, Session session)
        {
            writer.WriteStartElement("factic:results");
            // Only the first page is written: min(ItemsPerPage, result count), starting at index
            // 0. For example, with 10 per page, 3 results give 3 entries and 25 results give 10.
            // The index attribute is zero-based.
            for (int i = 0; i < Math.Min(session.ItemsPerPage, session.Results.Count); i++)
            {
                writer.WriteStartElement("factic:result");
                writer.WriteAttributeString("uri", session.Results[i].URI);
                writer.WriteAttributeString("label", session.Results[i].Label);
                writer.WriteAttributeString("index", i.ToString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

    }
}
