/*
 * Writes the XML gathered by the base serializer's reader to its streamer, either unchanged or run
 * through an XSLT style sheet. The postParseOperations override picks the route: when Config holds
 * an "xslt_sheet" entry, Transform loads that sheet, transforms reader.totalInputXML and writes
 * the UTF-8 result. Failures while loading the sheet, reading the input or transforming are
 * logged, and processing carries on.
 */
using soltelio;
using soltelio.abstracts;
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Web;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;

namespace XHTMLSerializer
{
    public class XHTMLSerializer : AbstractSerializer
    {
        public XHTMLSerializer(HttpContext Vars, Hashtable Config, Hashtable sharedMemory) : base(Vars, Config, sharedMemory)
        {
            reader.streamType = GeneralXMLReaderType.STRING_READER;
        }
        
        protected override void postParseOperations()
        {
            if (Config["xslt_sheet"] != null)
            {
                Transform();
            }
            else
            {
                // The cast requires totalInputXML to be a MemoryStream; any other stream type
                // throws InvalidCastException here.
                streamer.Write(streamToString((MemoryStream)reader.totalInputXML));
            }
        }

        private void Transform()
        {
            // Transform total XML stream using the configured XSLT style sheet
            XslCompiledTransform transformer = new XslCompiledTransform();
            XPathDocument inputStream;
            MemoryStream outputStream;
            XmlTextWriter outputDoc;

            try
            {
                // The sheet path is built by plain concatenation, so a value of "page.xsl"
                // resolves to the application base directory followed by "res/page.xsl".
                transformer.Load(AppDomain.CurrentDomain.BaseDirectory + "res/" + Config["xslt_sheet"]);
            } catch (Exception e)
            {
                CoondaLoger.addEntry("XHTMLSerializer\r\nCouldn't find xslt style sheet: " + Config["xslt_sheet"] + "\r\n" + e.Message + "\r\n\r\n" + e.StackTrace, EventLogEntryType.Error);
            }


            try
            {
                inputStream = new XPathDocument(reader.totalInputXML);
            }
            catch (Exception e)
            {
                CoondaLoger.addEntry("XHTMLSerializer\r\nInvalid input XML stream. \r\n" + e.Message + "\r\n\r\n" + e.StackTrace, EventLogEntryType.Error);
                // Falls back to a document holding only an empty root element, so the
                // transformation still runs.
                inputStream = new XPathDocument(new StringReader("<null />"));
            }

            outputStream = new MemoryStream();
            outputDoc = new XmlTextWriter(outputStream, Encoding.UTF8);

            try
            {
                // Passing null for the argument list means the style sheet receives no external
                // parameters.
                transformer.Transform(inputStream, null, outputDoc);
            }
            catch (Exception e)
            {
                CoondaLoger.addEntry("XHTMLSerializer\r\nError in the XSLT transformation. \r\n" + e.Message + "\r\n\r\n" + e.StackTrace, EventLogEntryType.Error);
            }
            // Flushing pushes the writer's buffered output into outputStream before it is
            // converted to text.
            outputDoc.Flush();
            streamer.Write(streamToString(outputStream));
        }
    }
}
