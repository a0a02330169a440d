/*
 * A bindable leg of a route between StationA and an optional StationB. Setting either station
 * raises a name change and starts a database load of the lines serving the leg. The first loaded
 * line supplies TopLineID and TopLineColor. Line IDs come from the intersection of both stations'
 * lists, or from StationA alone when StationB is missing.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace TransportMap.Model
{
    public class TransportWay : INotifyPropertyChanged
    {
        private char letterA;
        private char letterB;
        
        private List<TransportLine> transportLinesAcrossPair;
        private TransportStation stationA;
        private TransportStation stationB;

        public char LetterA
        {
            get => letterA;
            set
            {
                letterA = value;
                OnPropertyChanged(nameof(LetterA));
            }
        }

        public char LetterB
        {
            get => letterB;
            set
            {
                letterB = value;
                OnPropertyChanged(nameof(LetterB));
            }
        }

        public string StationAName => StationA?.Name;

        public string StationBName => StationB?.Name;

        public List<TransportLine> TransportLinesAcrossPair
        {
            get => transportLinesAcrossPair;
            set
            {
                transportLinesAcrossPair = value;
                OnPropertyChanged(nameof(TransportLinesAcrossPair));
            }
        }

        public TransportStation StationA
        {
            get => stationA;
            set
            {
                stationA = value;
                // Raises StationAName rather than StationA, so bindings to the displayed name
                // refresh.
                OnPropertyChanged(nameof(StationAName));
                // Starts the line reload without awaiting it; of overlapping loads, only the one
                // for the current stations keeps its lines.
                LoadLinesAcrossAsync();
            }
        }

        public TransportStation StationB
        {
            get => stationB;
            set
            {
                stationB = value;
                OnPropertyChanged(nameof(StationBName));
                LoadLinesAcrossAsync();
            }
        }

        /// <summary>
        /// Taken from the first loaded line. It is 0 until lines are loaded, or when no line serves
        /// the leg.
        /// </summary>
        public int TopLineID
        {
            get
            {
                if (TransportLinesAcrossPair != null && TransportLinesAcrossPair.Count > 0)
                    return TransportLinesAcrossPair[0].ID;

                return 0;
            }
        }

        /// <summary>
        /// Hex color of the first line without '#', or white FFFFFF when there is no line.
        /// </summary>
        public string TopLineColor
        {
            get
            {
                if (TransportLinesAcrossPair != null && TransportLinesAcrossPair.Count > 0)
                    return TransportLinesAcrossPair[0].Color;

                return "FFFFFF";
            }
        }

        /// <summary>
        /// With both stations, returns the type that comes later in the database type list. Types
        /// 1,2,3 with A=1 and B=3 give 3, and equal positions give A's type. With only StationA it
        /// returns A's type; otherwise it returns 0.
        /// </summary>
        public async Task<int> GetTopLineTypeID()
        {
            if (stationA != null && stationB != null)
            {
                var types = await App.Database.GetTypesAsync();

                if (types.IndexOf(stationA.TypeID) < types.IndexOf(stationB.TypeID))
                    return stationB.TypeID;

                return stationA.TypeID;
            }
            else if (stationA != null)
                return stationA.TypeID;

            return 0;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public async void LoadLinesAcrossAsync()
        {
            // Snapshots the IDs before awaiting, so the later check can compare them with the
            // stations set by then.
            string[] ids = GetLinesAcrossIDs();
            List<TransportLine> lines = await App.Database.GetLinesAcrossAsync(ids);
            // A station changed meanwhile, and the newer load sets the lines.
            if (ids.SequenceEqual(GetLinesAcrossIDs()))
                TransportLinesAcrossPair = lines;
        }

        /// <summary>
        /// A way with only StationB gives an empty array.
        /// </summary>
        public string[] GetLinesAcrossIDs()
        {
            if (StationA != null && StationB != null)
                return GetLinesAcrossIDs(StationA, StationB);
            else if (StationA != null)
                return StationA.GetLinesAcrossIDs();

            return new string[0];
        }

        /// <summary>
        /// Null stations count as having no lines. The result keeps A's order without duplicates.
        /// </summary>
        public static string[] GetLinesAcrossIDs(TransportStation stationA, TransportStation stationB)
        {
            var aIDs = stationA?.GetLinesAcrossIDs() ?? new string[0];
            var bIDs = stationB?.GetLinesAcrossIDs() ?? new string[0];
            return aIDs.Intersect(bIDs).ToArray();
        }

        /// <summary>
        /// The same intersection, taken between the way's own line IDs and a further station's.
        /// </summary>
        public static string[] GetLinesAcrossIDs(TransportWay way, TransportStation station)
        {
            var aIDs = way?.GetLinesAcrossIDs() ?? new string[0];
            var bIDs = station?.GetLinesAcrossIDs() ?? new string[0];
            return aIDs.Intersect(bIDs).ToArray();
        }

        /// <summary>
        /// A null propertyName tells listeners that all properties changed.
        /// </summary>
        protected void OnPropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
