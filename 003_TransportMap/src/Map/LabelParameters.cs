/*
 * Holds the lines and the line-bound station pairs used for one label, and builds a key from the
 * line IDs.
 */
using System.Collections.Generic;
using TransportMap.Model;

namespace TransportMap.Map
{
    public class LabelParameters
    {
        public List<TransportLine> Lines { get; } = new List<TransportLine>();

        public List<TransportPairWithLine> Pairs { get; set; } = new List<TransportPairWithLine>();

        /// <summary>
        /// Joins each line ID in hexadecimal with no separator, in list order: IDs 10 and 255 give
        /// "AFF". An empty list gives an empty string.
        /// </summary>
        public string GetLineIDs()
        {
            var id = string.Empty;
            foreach (var line in Lines)
            {
                id += line.ID.ToString("X");
            }

            return id;
        }
    }
}
