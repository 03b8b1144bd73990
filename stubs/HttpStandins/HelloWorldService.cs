// Stand-in for the SemanticLog SOAP 1.1 web service (contract "SemanticLog.SemanticLogSoap" of
// Privavel.Factic's SemanticLogSoapClient): answers the HelloWorld operation (SOAPAction
// http://tempuri.org/HelloWorld, body <HelloWorld xmlns="http://tempuri.org/"/>) with
// <HelloWorldResponse><HelloWorldResult>; any other request gets a SOAP fault.
using System;
using System.Text;
using System.Xml;

namespace HttpStandins
{
    public class HelloWorldService
    {
        private const string Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string Tempuri = "http://tempuri.org/";

        public Response Handle(Request request)
        {
            string action = (request.Header("SOAPAction") ?? "").Trim('"');
            XmlElement operation = null;
            try
            {
                XmlDocument envelope = new XmlDocument();
                envelope.XmlResolver = null;
                envelope.LoadXml(Encoding.UTF8.GetString(request.Body));
                XmlNamespaceManager ns = new XmlNamespaceManager(envelope.NameTable);
                ns.AddNamespace("s", Soap);
                operation = envelope.SelectSingleNode("/s:Envelope/s:Body/*", ns) as XmlElement;
            }
            catch (XmlException)
            {
            }

            // An ASMX service at this path also answers a GET with ?wsdl with its service
            // description; here a GET, like any request other than the HelloWorld POST, gets this
            // SOAP fault.
            if (request.Method != "POST" || action != Tempuri + "HelloWorld" || operation == null
                || operation.LocalName != "HelloWorld" || operation.NamespaceURI != Tempuri)
                return Envelope(500, "<soap:Fault><faultcode>soap:Client</faultcode><faultstring>Unknown operation: SOAPAction '"
                    + System.Security.SecurityElement.Escape(action) + "'</faultstring></soap:Fault>");

            return Envelope(200, "<HelloWorldResponse xmlns=\"" + Tempuri + "\"><HelloWorldResult>Hello World</HelloWorldResult></HelloWorldResponse>");
        }

        private static Response Envelope(int status, string body)
        {
            string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"" + Soap + "\"><soap:Body>"
                + body + "</soap:Body></soap:Envelope>";
            return new Response { Status = status, ContentType = "text/xml; charset=utf-8", Body = Encoding.UTF8.GetBytes(xml) };
        }
    }
}
