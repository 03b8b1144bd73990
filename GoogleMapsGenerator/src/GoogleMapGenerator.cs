/*
 * Geocodes a configured location over HTTP, reads the first coordinates element from the XML
 * reply, and writes map script data plus a Content element. insertDataToStream drives the flow
 * through buildURL, GetPageContent and GetCoordinates, which chains GetCoordinatesString and
 * ParseCoordinatesString. A failed request or a reply with no coordinates becomes an empty string,
 * then an infinity marker, and ends in writeNullDocument. The script and its onload call go into
 * two hashtables in sharedMemory, which must already exist.
 */
using System;
using System.IO;
using System.Globalization;
using soltelio;
using soltelio.abstracts;
using System.Diagnostics;
using System.Net;
using System.Web;
using System.Collections;
using System.Xml;


namespace GoogleMapsGenerator
{
    public class GoogleMapGenerator : AbstractGenerator
    {
        string url = string.Empty;
        private string s_pageContent;
        HttpWebRequest g_request;
        HttpWebResponse g_response;

        public GoogleMapGenerator(HttpContext Vars, Hashtable Config, Hashtable sharedMemory) : base(Vars, Config, sharedMemory) 
        {
        }

        protected override void insertDataToStream()
        {
            // Config must hold "location" and "key"; the as casts yield null for values that are
            // not strings.
            url = buildURL(Config["location"] as string, Config["key"] as string);
            s_pageContent = GetPageContent(url);
            double x = double.NegativeInfinity;
            double y = double.NegativeInfinity;
            
            GetCoordinates(out x, out y, s_pageContent);

            // PositiveInfinity in both values is the "no coordinates" marker set by
            // ParseCoordinatesString.
            if ((x != double.PositiveInfinity)&(y != double.PositiveInfinity))
            {
                string scriptString = "<script src=\"http://maps.google.com/maps?file=api&amp;v=2&amp;key=" + Config["key"].ToString()
                                    + "\"            " + "type=\"text/javascript\"></script>    <script type=\"text/javascript\">"
                                    + "    function initialize() {      if (GBrowserIsCompatible()) {"
                                    + "        var map = new GMap2(document.getElementById(\"map_canvas\"));"
                                    + "        map.setCenter(new GLatLng(";
                // y comes first because GLatLng takes latitude then longitude, while the reply
                // lists x first; the En-Us culture forces a dot decimal separator, so the
                // JavaScript literal parses.
                scriptString += y.ToString(CultureInfo.CreateSpecificCulture("En-Us")) + "," + x.ToString(CultureInfo.CreateSpecificCulture("En-Us"));
                // Hashtable.Add throws if "Gmaps_js" is already a key, so each sharedMemory can
                // take this script only once.
                scriptString += "), 15); map.openInfoWindow(map.getCenter(), document.createTextNode(\"" + Config["location"].ToString() + "\"));"
                              + "    map.addControl(new GSmallMapControl());   map.addControl(new GMapTypeControl());"
                              + "     }    }    </script>";
                ((Hashtable)sharedMemory["customHeaderTags"]).Add("Gmaps_js", scriptString);
                ((Hashtable)sharedMemory["customBodyLoadEvents"]).Add("Gmaps_js", "initialize()");
                // Config values for elementId and height must be strings, or the casts throw.
                streamer.Streamer.WriteStartElement("Content");
                streamer.Streamer.WriteAttributeString("elementId", (string)Config["elementId"]);
                streamer.Streamer.WriteAttributeString("height", (string)Config["height"]);                
                streamer.Streamer.WriteEndElement();               
            }
            else
                streamer.writeNullDocument();           
        } 
       
        private string getOutput(double x, double y)
        {
            // The div id matches the map_canvas element that the generated script looks up.
            return "<div id=\"map_canvas\" style=\"height: 300px\"></div>";
        }

        private void GetCoordinates(out double x, out double y, string strPageContent)//метод, выполняющий получение координат в виде строки и передачу ее в строку
        {
            string strCoordinates = GetCoordinatesString(strPageContent);
            ParseCoordinatesString(out x, out y, strCoordinates);
        }

        private string GetCoordinatesString(string strPageContent)
        {
            // An empty reply, such as after a failed request, returns an empty string, which
            // ParseCoordinatesString turns into the infinity marker.
            if (string.IsNullOrEmpty(s_pageContent))
                return string.Empty;
            XmlDocument docResponse = new XmlDocument();
            // A null resolver stops external resources from being fetched while the XML loads.
            docResponse.XmlResolver = null;
            docResponse.LoadXml(s_pageContent);
            
            // Only the first coordinates element is read; the others are ignored.
            XmlNodeList l_Coordinates=docResponse.GetElementsByTagName("coordinates");
            if (l_Coordinates.Count!=0)
            {
                XmlNode n_Coordinates = l_Coordinates[0];
                    return n_Coordinates.InnerText;
            }
            return string.Empty;
        }

        private void ParseCoordinatesString(out double x, out double y, string strcoor)//метод, выполняющий разбор координат из строки в виде double-х и их выдача наружу
        {
            if (strcoor == string.Empty)
            {
                x = double.PositiveInfinity;
                y = double.PositiveInfinity;
            }
            else
            {
                string workingString = strcoor;
                // The text needs at least two commas; with fewer, IndexOf returns -1 and Substring
                // throws. Example: "16.5,48.2,0" gives x = 16.5, then the remainder "48.2,0" gives
                // y = 48.2.
                x = Convert.ToDouble(workingString.Substring(0, workingString.IndexOf(",")), CultureInfo.CreateSpecificCulture("En-Us"));

                workingString = workingString.Remove(0, workingString.IndexOf(",") + 1);

                y = Convert.ToDouble(workingString.Substring(0, workingString.IndexOf(",")), CultureInfo.CreateSpecificCulture("En-Us"));
            }
        }

        private string GetPageContent(string url) 
        {
            string strContent;
            try
            {
                g_request = (HttpWebRequest)WebRequest.Create(url);
                g_response = (HttpWebResponse)g_request.GetResponse();

                Stream g_stream = g_response.GetResponseStream();
                // The reply is always decoded with code page 1250, whatever the response headers
                // state.
                StreamReader n_reader = new StreamReader(g_stream, System.Text.Encoding.GetEncoding(1250));
                strContent = n_reader.ReadToEnd();
                g_response.Close();
                return (strContent);
            }
            catch (Exception ex)
            {
                // Any failure is logged and becomes an empty string, so the caller writes the null
                // document.
                CoondaLoger.addEntry("GoogleMapGenerator" + Environment.NewLine
                    + "Core.dll unexpected error:" + Environment.NewLine
                    + ex.Message + Environment.NewLine + Environment.NewLine
                    + ex.StackTrace, EventLogEntryType.Error);
                return string.Empty;
            }
        }

        private string buildURL(string location, string key) 
        {
                   // Only the location is URL-encoded; the key is appended as given, and
                   // output=xml asks for the XML reply that GetCoordinatesString parses.
                   return ("http://maps.google.com/maps/geo?q=" + HttpUtility.UrlEncode(location) + "&output=xml&key=" + key);
        }
    }
}
