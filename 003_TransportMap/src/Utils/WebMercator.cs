/*
 * Projects latitude and longitude in degrees onto spherical Web Mercator metres, and measures the
 * straight-line distance between projected points; the four-number overload projects both ends
 * first.
 */
using System;
using Xamarin.Forms;

namespace TransportMap.Utils
{
    public class WebMercator
    {
        private const int EarthRadius = 6378137;
        /// <summary>
        /// Half the equator's length, about 20037508 m, so longitude 180 maps to X equal to this
        /// value.
        /// </summary>
        private const double OriginShift = 2 * Math.PI * EarthRadius / 2.0;

        public static Point LatLonToMeters(double lat, double lon)
        {
            Point p = new Point
            {
                X = lon * OriginShift / 180,
                Y = Math.Log(Math.Tan((90 + lat) * Math.PI / 360)) / (Math.PI / 180)
            };
            // Y is first a Mercator ordinate in degrees; this scales it like X, so latitude 0
            // gives 0.
            p.Y = p.Y * OriginShift / 180;
            return p;
        }

        public static double GetDistance(Point a, Point b)
        {
            return Math.Sqrt(Math.Pow(a.X - b.X, 2) + Math.Pow(a.Y - b.Y, 2));
        }

        public static double GetDistance(double aLat, double aLon, double bLat, double bLon)
        {
            return GetDistance(LatLonToMeters(aLat, aLon), LatLonToMeters(bLat, bLon));
        }
    }
}
