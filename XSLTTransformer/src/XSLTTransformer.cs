/*
 * Transforms the parsed request body with an XSLT stylesheet named by the xslt_sheet setting and
 * writes the result to the output streamer. The constructor puts the reader in string mode. After
 * parsing, postParseOperations runs Transform when a sheet is configured, and writes a null
 * document when none is. Transform loads the sheet from res under the application base directory
 * and reads the input XML into an XPathDocument before transforming it.
 */
using System;
using System.Collections;
using System.IO;

using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Web;


using soltelio.abstracts;

namespace XSLTTransformer
{
    /// <summary>
    /// Module class: Heavy logic is executed here. Loads XSLT transform, parses and evaluates input.
    /// </summary>
    public class XSLTTransformer:AbstractTransformer
    {
  
        public XSLTTransformer(System.Web.HttpContext Vars, System.Collections.Hashtable Config, System.Collections.Hashtable sharedMemory)
            :base(Vars,Config,sharedMemory)
        {
            //This modules is only useful in stream mode
           
             reader.streamType = GeneralXMLReaderType.STRING_READER;
           
        }

        #region overrides

        /// <summary>
        /// executed after the body has been parsed
        /// </summary>
        protected override void postParseOperations()
        {
            try
            {
                if (Config["xslt_sheet"] != null)
                {
                    Transform();
                }else
                {
                    streamer.writeNullDocument();
                }
            }catch(Exception iex)
            {   
                    // An error while loading, reading or transforming is logged with its message
                    // and stack trace, and a null document is written instead.
                    soltelio.CoondaLoger.addEntry("XSLTTransformer\r\nTransformation error: \r\n"+iex.Message+"\r\n\r\n"+iex.StackTrace, System.Diagnostics.EventLogEntryType.Error);
                    streamer.writeNullDocument();
                
            }
        }

        #endregion
        #region XSLT

        private void Transform()
        {
            //Load XSLT
            XslCompiledTransform oXslt = new XslCompiledTransform();
            oXslt.Load(AppDomain.CurrentDomain.BaseDirectory + "res/" + Config["xslt_sheet"]);

            XmlReaderSettings settings = new XmlReaderSettings();
            // DTDs are parsed, but with no resolver no external resource is fetched. Entity
            // expansion is capped at 1024 * 1024 = 1,048,576 characters, and going past that
            // throws into the catch in postParseOperations.
            settings.DtdProcessing = DtdProcessing.Parse;
            settings.XmlResolver = null;
            settings.MaxCharactersFromEntities = 1024 * 1024;

            using (XmlReader inputReader = XmlReader.Create(reader.totalInputXML, settings))
            {
                XPathDocument xpath = new XPathDocument(inputReader);

                // Passing null as the argument list means the stylesheet gets no parameters.
                oXslt.Transform(xpath, null, streamer.Streamer);
            }
            
        }
        #endregion

    }
}
