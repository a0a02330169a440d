/*
 * A station pair tied to one line, with label decisions for the map. The distance in Web Mercator
 * meters sets the lowest zoom at which a plate fits between the stations. The per-end stat lists
 * decide whether a label is shown, and the line is resolved from a supplied list. The line lookup
 * and the label decision are cached after first use.
 */
using System;
using System.Collections.Generic;
using TransportMap.Utils;

namespace TransportMap.Model
{
    public class TransportPairWithLine : TransportPair
    {
        private bool? isNeedToShowLabel;

        private TransportLine line;

        public int SO { get; set; }

        public int LineID { get; set; }

        public int LineTypeID { get; set; }

        public string PairsStatA { get; set; }

        public string PairsStatB { get; set; }

        /// <summary>
        /// Stays 18 until SetMinZoomForPlate finds a zoom at which the plate fits.
        /// </summary>
        public int MinPlateZoom { get; private set; } = 18;

        public string LabelName { get; set; }

        /// <summary>
        /// Straight-line distance between the two projected points, in Web Mercator meters rather
        /// than ground distance.
        /// </summary>
        public double GetDistanceInMeters()
        {
            var ptsA = WebMercator.LatLonToMeters(LatA, LonA);
            var ptsB = WebMercator.LatLonToMeters(LatB, LonB);

            return Math.Sqrt(Math.Pow(ptsA.X - ptsB.X, 2) + Math.Pow(ptsA.Y - ptsB.Y, 2));
        }

        /// <summary>
        /// The scale factor doubles per zoom, from 0.5 at 11 to 16 at 16. The first zoom where
        /// plateWidth is under 0.8 * 0.047 * distance * density * factor wins. For example,
        /// distance 1000 and density 2 give 75.2 * factor, so a plateWidth of 100 first fits at
        /// zoom 13 (150.4). Types other than Metro and Tram are raised to at least 14. If no zoom
        /// fits, MinPlateZoom keeps its earlier value.
        /// </summary>
        public void SetMinZoomForPlate(double plateWidth, double density)
        {
            var metersInPixel = 0.047;
            var distance = GetDistanceInMeters();

            for (int zoom = 11; zoom <= 16; zoom++)
            {
                double inPixels = 1;
                switch (zoom)
                {
                    case 11:
                        inPixels = 0.5;
                        break;
                    case 12:
                        inPixels = 1;
                        break;
                    case 13:
                        inPixels = 2;
                        break;
                    case 14:
                        inPixels = 4;
                        break;
                    case 15:
                        inPixels = 8;
                        break;
                    case 16:
                        inPixels = 16;
                        break;
                    case 17:
                        inPixels = 32;
                        break;
                    case 18:
                        inPixels = 64;
                        break;
                }

                if (plateWidth < 0.8 * metersInPixel * distance * density * inPixels)
                {
                    if (GetTransportType() != TransportType.Metro && GetTransportType() != TransportType.Tram &&
                        zoom < 14)
                    {
                        MinPlateZoom = 14;
                        break;
                    }

                    MinPlateZoom = zoom;
                    break;
                }
            }
        }

        /// <summary>
        /// The first line found is cached and returned on later calls, whatever list is passed. A
        /// null result is not cached.
        /// </summary>
        public TransportLine GetTransportLine(List<TransportLine> lines)
        {
            if (line != null)
                return line;

            return line = lines.Find(x => x.ID == LineID);
        }

        public TransportType GetTransportType()
        {
            return (TransportType) LineTypeID;
        }

        /// <summary>
        /// Pairs the entries of the two comma lists by position and shows the label when any entry
        /// on either side exceeds 2. Text that fails to parse counts as 0, so 1,3 and 0,0 give
        /// true. PairsStatB needs at least as many entries as PairsStatA. The result is cached
        /// after the first call.
        /// </summary>
        public bool? IsNeedToShowLabel()
        {
            if (isNeedToShowLabel.HasValue)
                return isNeedToShowLabel;

            isNeedToShowLabel = false;

            var a = PairsStatA.Split(',');
            var b = PairsStatB.Split(',');

            for (int i = 1; i <= a.Length; i++)
            {
                int.TryParse(a[i - 1], out int statA);
                int.TryParse(b[i - 1], out int statB);

                if (statA > 2 || statB > 2)
                {
                    isNeedToShowLabel = true;
                    break;
                }
            }

            return isNeedToShowLabel;
        }

        /// <summary>
        /// Equality and the hash code use only ID.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is TransportPairWithLine pair && pair.ID == ID;
        }

        public override int GetHashCode()
        {
            return ID;
        }
    }
}
