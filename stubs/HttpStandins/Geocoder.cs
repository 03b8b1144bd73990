// Stand-in for the Google Maps geocoder (http://maps.google.com/maps/geo?q=<place>&output=xml&key=<key>),
// reached through a proxy setting: answers KML whose Placemark <coordinates> hold
// "longitude,latitude,0" for a place found in the gazetteer file, and KML with status 602 and no
// coordinates for a place it does not know.
// Gazetteer file: one place a line, "name<TAB>latitude<TAB>longitude"; '#' starts a comment line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security;
using System.Text;
using System.Web;

namespace HttpStandins
{
    public class Geocoder
    {
        private readonly Dictionary<string, string[]> places = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);

        public Geocoder(string gazetteerFile)
        {
            foreach (string line in File.ReadAllLines(gazetteerFile, Encoding.UTF8))
            {
                if (line.Trim() == "" || line.StartsWith("#")) continue;
                string[] fields = line.Split('\t');
                double.Parse(fields[1], CultureInfo.InvariantCulture);
                double.Parse(fields[2], CultureInfo.InvariantCulture);
                places[fields[0].Trim()] = new[] { fields[0].Trim(), fields[1].Trim(), fields[2].Trim() };
            }
            Console.WriteLine("Gazetteer: " + gazetteerFile + " (" + places.Count + " places)");
        }

        public Response Handle(Request request)
        {
            string q = (HttpUtility.ParseQueryString(request.Url.Query)["q"] ?? "").Trim();
            string[] place;
            StringBuilder kml = new StringBuilder();
            kml.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<kml xmlns=\"http://earth.google.com/kml/2.0\"><Response>\n");
            kml.Append("<name>").Append(SecurityElement.Escape(q)).Append("</name>\n");
            if (places.TryGetValue(q, out place))
            {
                kml.Append("<Status><code>200</code><request>geocode</request></Status>\n");
                kml.Append("<Placemark id=\"p1\"><address>").Append(SecurityElement.Escape(place[0])).Append("</address>");
                kml.Append("<Point><coordinates>").Append(place[2]).Append(",").Append(place[1]).Append(",0</coordinates></Point></Placemark>\n");
            }
            else
                kml.Append("<Status><code>602</code><request>geocode</request></Status>\n");
            kml.Append("</Response></kml>\n");
            return new Response { ContentType = "application/vnd.google-earth.kml+xml; charset=UTF-8", Body = Encoding.UTF8.GetBytes(kml.ToString()) };
        }
    }
}
