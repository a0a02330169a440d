/*
 * A serializable summary of a journey built from a sequence of ways. SetWays derives the end
 * stations, their colors and types, the ordered stop IDs and a hash key. The From and To colors
 * and icons are computed from those values on each read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace TransportMap.Model
{
    [Serializable]
    public class TransportRoute
    {
        /// <summary>
        /// Prefix of every Hash value.
        /// </summary>
        public const string START = "ROUTE_";

        private ObservableCollection<TransportWay> ways;

        public int TypeFrom { get; set; }

        public int TypeTo { get; set; }

        public string ColorValueFrom { get; set; }

        public string ColorValueTo { get; set; }

        public string Hash { get; set; }

        public string StationFrom { get; set; }

        public string StationTo { get; set; }

        public List<int> Stops { get; set; }

        public Color ColorFrom => Color.FromHex(ColorValueFrom);

        public Color ColorTo => Color.FromHex(ColorValueTo);

        public string TypeIconFrom => GetStationIcon(TypeFrom, ColorFrom);

        public string TypeIconTo => GetStationIcon(TypeTo, ColorTo);

        /// <summary>
        /// Unix time in milliseconds, reset on each SetWays call.
        /// </summary>
        public long Created { get; set; } = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        /// <summary>
        /// Within this class, only FromWays creates routes, and it fills the fields through
        /// SetWays.
        /// </summary>
        private TransportRoute()
        {
        }

        public static TransportRoute FromWays(ObservableCollection<TransportWay> ways)
        {
            var transportRoute = new TransportRoute();
            transportRoute.SetWays(ways);
            return transportRoute;
        }

        /// <summary>
        /// Keeps the given collection itself and rebuilds Stops in place.
        /// </summary>
        public void SetWays(ObservableCollection<TransportWay> ways)
        {
            this.ways = ways;
            if (Stops == null)
                Stops = new List<int>();
            else
                Stops.Clear();

            for (var i = 0; i < ways.Count; i++)
            {
                // Ways without a StationA add nothing, so the end data is set only when the first
                // or last way has a station A.
                if (ways[i].StationA != null)
                {
                    if (i == 0)
                    {
                        // TopLineColor is hex without '#', and it is white FFFFFF when the way has
                        // no lines.
                        ColorValueFrom = "#" + ways[i].TopLineColor;
                        StationFrom = ways[i].StationA.Name;
                        TypeFrom = ways[i].StationA.TypeID;
                    }

                    if (i == ways.Count - 1)
                    {
                        ColorValueTo = "#" + ways[i].TopLineColor;
                        // A last way with only station A ends the route at that station.
                        StationTo = ways[i].StationB != null ? ways[i].StationB.Name : ways[i].StationA.Name;
                        TypeTo = ways[i].StationB != null ? ways[i].StationB.TypeID : ways[i].StationA.TypeID;
                    }

                    // Each way adds A and then B, so a station shared by consecutive ways appears
                    // twice.
                    Stops.Add(ways[i].StationA.StationID);

                    if (ways[i].StationB != null)
                    {
                        Stops.Add(ways[i].StationB.StationID);
                    }
                }
            }

            Created = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

            // For example, stops 5 and 7 give ROUTE_5_7_.
            Hash = START;
            foreach (var stop in Stops)
            {
                Hash += stop + "_";
            }
        }

        public ObservableCollection<TransportWay> GetWays()
        {
            return ways;
        }

        /// <summary>
        /// Xamarin color channels run from 0 to 1, so this tests whether red plus green exceeds 460
        /// out of 510. Yellow (1,1) gets the black icon, and blue (0,0) gets the white one.
        /// </summary>
        private string GetStationIcon(int typeID, Color color)
        {
            if ((color.R + color.G) * 255 > 460)
                return $"ic_transport_{typeID}_black_24dp.png";

            return $"ic_transport_{typeID}_white_24dp.png";
        }
    }
}
