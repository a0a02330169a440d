/*
 * Point map feature with one coordinate and string attributes, compared by position.
 */
using System.Collections.Generic;

namespace TransportMap.Model
{
    public class TPointFeature : CustomFeature
    {
        public double Lat { get; set; }

        public double Lon { get; set; }

        public Dictionary<string, string> Attributes { get; } = new Dictionary<string, string>();

        public TPointFeature(int identifier, double lon, double lat)
        {
            Identifier = identifier;
            Lat = lat;
            Lon = lon;
        }

        /// <summary>
        /// Equality looks only at Lat and Lon, so two points at the same spot are equal even if
        /// their identifiers or attributes differ.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is TPointFeature feature && feature.Lat == Lat && feature.Lon == Lon;
        }

        /// <summary>
        /// Equal points give equal hashes, as Equals needs: Lat 10.5 and Lon 2 give 21000000.
        /// </summary>
        public override int GetHashCode()
        {
            return (int)(Lat * Lon * 1000000);
        }
    }
}
