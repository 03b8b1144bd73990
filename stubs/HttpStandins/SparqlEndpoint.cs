// Stand-in for the SPARQL endpoints named in Privavel.Factic's Settings: answers SPARQL 1.1
// protocol requests (GET ?query=, POST form-encoded query=, POST application/sparql-query) over
// one data file (Turtle or RDF/XML), handing the query work to dotNetRdf's Leviathan engine.
// SELECT/ASK answers are W3C SPARQL XML results; CONSTRUCT/DESCRIBE answers are RDF/XML.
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
            string queryText = null;
            string contentType = (request.Header("Content-Type") ?? "").ToLowerInvariant();
            if (request.Method == "GET")
                queryText = HttpUtility.ParseQueryString(request.Url.Query)["query"];
            else if (request.Method == "POST" && contentType.StartsWith("application/sparql-query"))
                queryText = Encoding.UTF8.GetString(request.Body);
            else if (request.Method == "POST")
                queryText = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(request.Body))["query"];
            if (string.IsNullOrEmpty(queryText))
                return Response.Text(400, "No query given.\n");

            SparqlQuery query;
            try
            {
                query = new SparqlQueryParser().ParseFromString(queryText);
            }
            catch (RdfParseException e)
            {
                return Response.Text(400, "Query parse error: " + e.Message + "\n" + queryText + "\n");
            }

            object result;
            lock (gate)
                result = processor.ProcessQuery(query);

            MemoryStream output = new MemoryStream();
            StreamWriter writer = new StreamWriter(output, new UTF8Encoding(false));
            Response response = new Response();
            if (result is SparqlResultSet)
            {
                new SparqlXmlWriter().Save((SparqlResultSet)result, writer);
                response.ContentType = "application/sparql-results+xml; charset=utf-8";
            }
            else
            {
                new RdfXmlWriter().Save((IGraph)result, writer);
                response.ContentType = "application/rdf+xml; charset=utf-8";
            }
            response.Body = output.ToArray();
            return response;
        }
    }
}
