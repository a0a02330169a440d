/*
 * Polyline map feature whose vertices are stored as parallel Lat and Lon arrays, with string
 * attributes.
 */
using System.Collections.Generic;

namespace TransportMap.Model
{
    public class TLineFeature : CustomFeature
    {
        public double[] Lat { get; set; }

        public double[] Lon { get; set; }

        public Dictionary<string, string> Attributes { get; } = new Dictionary<string, string>();

        /// <summary>
        /// Takes longitude before latitude, the reverse of the property order.
        /// </summary>
        public TLineFeature(int identifier, double[] lon, double[] lat)
        {
            Identifier = identifier;
            Lat = lat;
            Lon = lon;
        }

        /// <summary>
        /// The collection initializer adds the LINEID, STYLE and TYPE="line" entries to the
        /// get-only Attributes dictionary. The line ID also becomes the feature identifier.
        /// </summary>
        public static TLineFeature CreatePolyline(int lineID, double[] lon, double[] lat, string style)
        {
            return new TLineFeature(lineID, lon, lat)
            {
                Attributes = {{"LINEID", lineID.ToString()}, {"STYLE", style}, {"TYPE", "line"}}
            };
        }
    }
}
