// Stand-in for the outside HTTP services the project calls: a small HTTP/1.1 server on
// 127.0.0.1:8890 (no Kestrel, no HttpListener: it must also take proxy-style requests whose
// target is an absolute URI on another host). It routes each request to one of
//   /sparql                          SparqlEndpoint (stands for the SPARQL endpoints in Factic's Settings)
//   http://maps.google.com/maps/geo  Geocoder (stands for the Google Maps geocoder, reached through
//                                    the site's defaultProxy)
//   /SemanticLog.asmx                HelloWorldService (stands for the SemanticLog SOAP service)
// Usage: dotnet HttpStandins.dll <sparql data file (Turtle or RDF/XML)> <gazetteer file> [port]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace HttpStandins
{
    public class Request
    {
        public string Method;
        public Uri Url;
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body = new byte[0];

        public string Header(string name)
        {
            string value;
            return Headers.TryGetValue(name, out value) ? value : null;
        }
    }

    public class Response
    {
        public int Status = 200;
        public string ContentType = "text/plain; charset=utf-8";
        public byte[] Body = new byte[0];

        public static Response Text(int status, string text)
        {
            return new Response { Status = status, Body = Encoding.UTF8.GetBytes(text) };
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: HttpStandins <sparql data file> <gazetteer file> [port]");
                return 2;
            }
            int port = args.Length > 2 ? int.Parse(args[2]) : 8890;
            SparqlEndpoint sparql = new SparqlEndpoint(args[0]);
            Geocoder geocoder = new Geocoder(args[1]);
            HelloWorldService soap = new HelloWorldService();

            Func<Request, Response> route = request =>
            {
                string path = request.Url.AbsolutePath;
                if (request.Url.Host == "maps.google.com" && path == "/maps/geo") return geocoder.Handle(request);
                if (path == "/sparql") return sparql.Handle(request);
                if (path == "/SemanticLog.asmx") return soap.Handle(request);
                if (path == "/") return Response.Text(200, "HTTP stand-ins: /sparql, /SemanticLog.asmx, http://maps.google.com/maps/geo (as proxy)\n");
                return Response.Text(404, "Not found: " + request.Url + "\n");
            };

            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("Listening on 127.0.0.1:" + port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Task.Run(() => Serve(client, route));
            }
        }

        private static void Serve(TcpClient client, Func<Request, Response> route)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                Response response;
                Request request = null;
                try
                {
                    request = ReadRequest(stream);
                    if (request == null) return;
                    response = route(request);
                }
                catch (Exception e)
                {
                    response = Response.Text(500, e.ToString());
                }
                Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + (request == null ? "?" : request.Method + " " + request.Url) + " -> " + response.Status);
                // Each connection carries one request: the reply always says Connection: close,
                // and the client is disposed after it, whereas an HTTP/1.1 server keeps a
                // connection open for further requests by default.
                string head = "HTTP/1.1 " + response.Status + " " + Reason(response.Status) + "\r\n"
                    + "Content-Type: " + response.ContentType + "\r\n"
                    + "Content-Length: " + response.Body.Length + "\r\n"
                    + "Connection: close\r\n\r\n";
                byte[] headBytes = Encoding.ASCII.GetBytes(head);
                stream.Write(headBytes, 0, headBytes.Length);
                stream.Write(response.Body, 0, response.Body.Length);
                stream.Flush();
            }
        }

        private static string Reason(int status)
        {
            switch (status)
            {
                case 200: return "OK";
                case 400: return "Bad Request";
                case 404: return "Not Found";
                default: return "Internal Server Error";
            }
        }

        private static string ReadLine(Stream stream)
        {
            StringBuilder line = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n')
                if (b != '\r') line.Append((char)b);
            return b < 0 && line.Length == 0 ? null : line.ToString();
        }

        private static Request ReadRequest(NetworkStream stream)
        {
            string requestLine = ReadLine(stream);
            if (string.IsNullOrEmpty(requestLine)) return null;
            string[] parts = requestLine.Split(' ');
            Request request = new Request { Method = parts[0] };
            string line;
            while (!string.IsNullOrEmpty(line = ReadLine(stream)))
            {
                int colon = line.IndexOf(':');
                if (colon > 0) request.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
            // A proxy-style request names an absolute URI; a direct one names a path on the Host.
            string target = parts[1];
            // An absolute https target is taken only as an address, and its bytes still arrive
            // over plain TCP; a proxy is normally asked for https through CONNECT with a host:port
            // target, which is not tunnelled here.
            request.Url = target.StartsWith("http://") || target.StartsWith("https://")
                ? new Uri(target)
                : new Uri("http://" + (request.Header("Host") ?? "127.0.0.1") + target);

            if (request.Header("Expect") != null && request.Header("Expect").ToLowerInvariant() == "100-continue")
            {
                byte[] cont = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                stream.Write(cont, 0, cont.Length);
            }

            MemoryStream body = new MemoryStream();
            // Only a Content-Length body is read. HTTP/1.1 servers must also accept
            // Transfer-Encoding: chunked, but such a body is left unread here and the request gets
            // an empty body.
            if (request.Header("Content-Length") != null)
                CopyBytes(stream, body, int.Parse(request.Header("Content-Length")));
            request.Body = body.ToArray();
            return request;
        }

        private static void CopyBytes(Stream from, Stream to, int count)
        {
            byte[] buffer = new byte[8192];
            while (count > 0)
            {
                int read = from.Read(buffer, 0, Math.Min(buffer.Length, count));
                if (read <= 0) throw new EndOfStreamException();
                to.Write(buffer, 0, read);
                count -= read;
            }
        }
    }
}
