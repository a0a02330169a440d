/*
 * A station with coordinates, an encoded name and a ';'-separated list of line IDs. It projects
 * its position to Web Mercator meters for angles and points, and maps NameShiftAngle to a label
 * direction and alignment. It resolves its line IDs into line objects from the app database and
 * caches the result. Stations compare by StationID.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TransportMap.Utils;
using TransportMap.Utils.Unicode;
using Xamarin.Forms;

namespace TransportMap.Model
{
    public class TransportStation : BaseObject
    {
        private List<TransportLine> linesAcross;
        private Point point = Point.Zero;
        private string name;
        private string simplifiedName;

        public int AlignPattern = 1;

        public int Main { get; set; }

        public int NameShiftAngle { get; set; }

        public int ParentID { get; set; }

        public int StationID { get; set; }

        public int TypeID { get; set; }

        public double Lat { get; set; }

        public double Lon { get; set; }

        /// <summary>
        /// Decoded from NameC on first read and cached. Setting Name replaces the cached value
        /// without touching NameC.
        /// </summary>
        public string Name
        {
            get => name ?? (name = Crypt.Decode(NameC));
            set => name = value;
        }

        public string LinesAcrossID { get; set; }

        public string LinesStarts { get; set; }

        /// <summary>
        /// The last ID in LinesAcrossID, or "0" when LinesAcrossID is null.
        /// </summary>
        public string LastLineAcrossID
        {
            get
            {
                if (LinesAcrossID != null)
                {
                    return GetLinesAcrossIDs().Last();
                }

                return "0";
            }
        }

        public string SimplifiedName => simplifiedName ?? (simplifiedName = Name.Translit().ToUpper());

        public string Title => Name;

        public string NameC { get; set; }

        /// <summary>
        /// Projects both stations to Web Mercator meters first, so the result is
        /// Direction.GetAngleBetween applied to the projected points.
        /// </summary>
        public double GetAngleToStation(TransportStation station)
        {
            var p1 = WebMercator.LatLonToMeters(Lat, Lon);
            var p2 = WebMercator.LatLonToMeters(station.Lat, station.Lon);

            return Direction.GetAngleBetween(p1, p2);
        }

        /// <summary>
        /// West-side directions (NNW, NW, WW, SW, SSW) align Right, and all others align Left. An
        /// angle of 100 gives NNW and Right; 45 gives NE and Left.
        /// </summary>
        public LabelAlign GetLabelAlign()
        {
            var direction = GetLabelDirection();

            if (direction == Direction.NNW || direction == Direction.NW || direction == Direction.WW ||
                direction == Direction.SW || direction == Direction.SSW)
            {
                return LabelAlign.Right;
            }

            return LabelAlign.Left;
        }

        public string GetLabelDirection()
        {
            return Direction.GetDirection(NameShiftAngle);
        }

        public TransportType GetTransportType()
        {
            return (TransportType) TypeID;
        }

        /// <summary>
        /// A null list gives an empty array; otherwise the string is split on ';' as is.
        /// </summary>
        public static string[] GetLinesAcrossIDs(string linesAcrossIDs)
        {
            if (linesAcrossIDs == null)
                return new string[0];

            return linesAcrossIDs.Split(';');
        }

        /// <summary>
        /// Loads all lines on each uncached call and keeps those whose ID parses and exists, in
        /// list order, skipping the rest.
        /// </summary>
        public async Task<List<TransportLine>> GetLinesAcross()
        {
            if (linesAcross != null)
                return linesAcross;

            // Filled apart and cached once whole, so a call meanwhile loads its own.
            var result = new List<TransportLine>();
            var lines = await App.Database.GetLinesAsync();
            foreach (var strLineID in GetLinesAcrossIDs())
            {
                if (int.TryParse(strLineID, out int lineID))
                {
                    var l = lines.Find(x => x.ID == lineID);
                    if (l != null)
                    {
                        result.Add(l);
                    }
                }
            }

            return linesAcross = result;
        }

        public string[] GetLinesAcrossIDs()
        {
            return GetLinesAcrossIDs(LinesAcrossID);
        }

        /// <summary>
        /// Returns point when it differs from Point.Zero. Otherwise it projects Lat and Lon on each
        /// call without storing the result.
        /// </summary>
        public Point GetXY()
        {
            if (point != Point.Zero)
                return point;

            return WebMercator.LatLonToMeters(Lat, Lon);
        }

        /// <summary>
        /// Equality and the hash code use only StationID, so stations with the same ID count as one
        /// in sets and dictionaries.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is TransportStation station && station.StationID == StationID;
        }

        public override int GetHashCode()
        {
            return StationID;
        }
    }
}
