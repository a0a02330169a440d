/*
 * A pair of stations A and B, with coordinates, types, encoded names and line lists for each end.
 * Names decode lazily, Flip swaps the two ends, and GetLinesAcross finds the lines that serve
 * both.
 */
using System.Linq;
using TransportMap.Utils.Unicode;

namespace TransportMap.Model
{
    public class TransportPair : BaseObject
    {
        private string nameA;
        private string nameB;

        private string[] linesAcross;

        public int StationIDA { get; set; }

        public int StationIDB { get; set; }

        public int TypeIDA { get; set; }

        public int TypeIDB { get; set; }

        public double LatA { get; set; }

        public double LonA { get; set; }

        public double LatB { get; set; }

        public double LonB { get; set; }

        public string NameA => nameA ?? (nameA = Crypt.Decode(NameAC));

        public string NameB => nameB ?? (nameB = Crypt.Decode(NameBC));

        public string LinesAcrossA { get; set; }

        public string LinesAcrossB { get; set; }

        public string NameAC { get; set; }

        public string NameBC { get; set; }

        /// <summary>
        /// Copies A's values aside before overwriting them with B's. The cached decoded names are
        /// cleared, so NameA and NameB decode again from the swapped encoded values.
        /// </summary>
        public void Flip()
        {
            var stationIDA = StationIDA;
            var latA = LatA;
            var lonA = LonA;
            var linesAcrossA = LinesAcrossA;
            var typeIDA = TypeIDA;
            var nameAC = NameAC;
            nameA = null;

            StationIDA = StationIDB;
            LatA = LatB;
            LonA = LonB;
            LinesAcrossA = LinesAcrossB;
            TypeIDA = TypeIDB;
            NameAC = NameBC;

            StationIDB = stationIDA;
            LatB = latA;
            LonB = lonA;
            LinesAcrossB = linesAcrossA;
            TypeIDB = typeIDA;
            NameBC = nameAC;
            nameB = null;
        }

        /// <summary>
        /// Intersects the ';'-separated ID lists of both ends, keeping A's order without
        /// duplicates: 1;2;3 and 3;1 give 1 and 3. A missing list on either end gives an empty
        /// array that is not cached, so a later call can still compute the result and cache it.
        /// </summary>
        public string[] GetLinesAcross()
        {
            if (linesAcross != null)
                return linesAcross;

            if (LinesAcrossA == null || LinesAcrossB == null)
                return new string[0];

            return linesAcross = TransportStation.GetLinesAcrossIDs(LinesAcrossA)
                .Intersect(TransportStation.GetLinesAcrossIDs(LinesAcrossB))
                .ToArray();
        }
    }
}
