// Stand-in for the SPARQL endpoints named in Privavel.Factic's Settings: answers the SELECT
// queries SparqlHttpSource sends (POST, form-encoded query=) over one data file (Turtle or
// RDF/XML), handing the query work to dotNetRdf's Leviathan engine, with W3C SPARQL XML results.
using System;
using System.IO;
using System.Text;
using System.Web;
using VDS.RDF;
using VDS.RDF.Parsing;
using VDS.RDF.Query;
using VDS.RDF.Query.Datasets;
using VDS.RDF.Writing;

namespace HttpStandins
{
    public class SparqlEndpoint
    {
        private readonly LeviathanQueryProcessor processor;
        private readonly object gate = new object();

        public SparqlEndpoint(string dataFile)
        {
            Graph graph = new Graph();
            FileLoader.Load(graph, dataFile);
            Console.WriteLine("SPARQL data: " + dataFile + " (" + graph.Triples.Count + " triples)");
            processor = new LeviathanQueryProcessor(new InMemoryDataset(graph));
        }

        public Response Handle(Request request)
        {
            string queryText = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(request.Body))["query"];

            SparqlQuery query;
            try
            {
                query = new SparqlQueryParser().ParseFromString(queryText);
            }
            catch (RdfParseException e)
            {
                return Response.Text(400, "Query parse error: " + e.Message + "\n" + queryText + "\n");
            }

            SparqlResultSet result;
            lock (gate)
                result = (SparqlResultSet)processor.ProcessQuery(query);

            MemoryStream output = new MemoryStream();
            StreamWriter writer = new StreamWriter(output, new UTF8Encoding(false));
            new SparqlXmlWriter().Save(result, writer);
            return new Response { ContentType = "application/sparql-results+xml; charset=utf-8", Body = output.ToArray() };
        }
    }
}
