/*
 * Describes one line's schedule between a first and a last station, with timing strings and
 * integer flags. The bool helpers read the flags, and the async helpers look up the end stations
 * through the app database.
 */
using System.Threading.Tasks;

namespace TransportMap.Model
{
    public class Schedule
    {
        public int LineID { get; set; }

        public int FirstStationID { get; set; }

        public int FrequencyMax { get; set; }

        public int FrequencyMost { get; set; }

        public int LastStationID { get; set; }

        public int HasExceptions { get; set; }

        public int ParticularDates { get; set; }

        public int JourneyCount { get; set; }

        public int StationsCount { get; set; }

        public int FromFirstToLast { get; set; }

        /// <summary>
        /// Seven characters, all zeros by default. TransportLine.GetScheduleLinesCount uses this
        /// value as its grouping key.
        /// </summary>
        public string Days { get; set; } = "0000000";

        public string FirstStationTimeMin { get; set; }

        public string FirstStationTimeMax { get; set; }

        public string JourneyTime { get; set; }

        public string LastStationTimeMin { get; set; }

        public string LastStationTimeMax { get; set; }

        /// <summary>
        /// These flags are true only for exactly 1; 0, 2 or any other value reads as false.
        /// </summary>
        public bool HasExceptionsBool()
        {
            return HasExceptions == 1;
        }

        public bool ParticularDatesBool()
        {
            return ParticularDates == 1;
        }

        public bool IsFromFirstToLast()
        {
            return FromFirstToLast == 1;
        }

        /// <summary>
        /// Loads the full station list on every call and picks the station whose StationID matches.
        /// List.Find gives null when none does.
        /// </summary>
        public async Task<TransportStation> GetFirstStation()
        {
            var stations = await App.Database.GetStationsAsync();
            return stations.Find(x => x.StationID == FirstStationID);
        }

        public async Task<TransportStation> GetLastStation()
        {
            var stations = await App.Database.GetStationsAsync();
            return stations.Find(x => x.StationID == LastStationID);
        }
    }
}
