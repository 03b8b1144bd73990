// Replacement for the SemWeb library's SemWeb.Remote.SparqlHttpSource: sends a query to a SPARQL
// endpoint over the SPARQL protocol (HTTP POST, query= form-encoded) and reads the W3C SPARQL
// XML results format into the given sink.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using SemWeb.Query;

namespace SemWeb.Remote
{
    public class SparqlHttpSource
    {
        private const string ResultsNamespace = "http://www.w3.org/2005/sparql-results#";
        private readonly string url;

        public SparqlHttpSource(string url)
        {
            this.url = url;
        }

        public void RunSparqlQuery(string sparqlQuery, QueryResultSink selectResults)
        {
            byte[] body = Encoding.UTF8.GetBytes("query=" + Uri.EscapeDataString(sparqlQuery));
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.Accept = "application/sparql-results+xml";
            request.ContentLength = body.Length;
            using (Stream requestStream = request.GetRequestStream())
                requestStream.Write(body, 0, body.Length);

            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (Stream responseStream = response.GetResponseStream())
                ReadResults(XmlReader.Create(responseStream), selectResults);
        }

        private static void ReadResults(XmlReader reader, QueryResultSink sink)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(reader);
            XmlNamespaceManager ns = new XmlNamespaceManager(document.NameTable);
            ns.AddNamespace("r", ResultsNamespace);
            if (document.SelectSingleNode("/r:sparql", ns) == null)
                throw new InvalidOperationException("The endpoint did not answer with SPARQL XML results.");

            List<Variable> variables = new List<Variable>();
            foreach (XmlElement variable in document.SelectNodes("/r:sparql/r:head/r:variable", ns))
                variables.Add(new Variable(variable.GetAttribute("name")));
            Variable[] head = variables.ToArray();
            sink.Init(head);

            foreach (XmlElement result in document.SelectNodes("/r:sparql/r:results/r:result", ns))
            {
                Resource[] values = new Resource[head.Length];
                foreach (XmlElement binding in result.SelectNodes("r:binding", ns))
                {
                    int index = variables.FindIndex(v => v.LocalName == binding.GetAttribute("name"));
                    XmlElement term = binding.SelectSingleNode("*", ns) as XmlElement;
                    if (index >= 0 && term != null)
                        values[index] = ReadTerm(term);
                }
                if (!sink.Add(new VariableBindings(values)))
                    break;
            }
            sink.Finished();
        }

        private static Resource ReadTerm(XmlElement term)
        {
            switch (term.LocalName)
            {
                case "uri":
                    return new Entity(term.InnerText);
                case "bnode":
                    // The bnode label is dropped. SemWeb has a separate BNode type, but here every
                    // blank node is a new Entity without a URI, so one label seen in two rows
                    // gives two unrelated objects.
                    return new Entity(null);
                default:
                    string language = term.GetAttribute("xml:lang");
                    // Any rdf:datatype is dropped, and only the text and xml:lang are kept;
                    // SemWeb's Literal also carries a datatype.
                    return new Literal(term.InnerText, language == "" ? null : language);
            }
        }
    }
}
