// Stands in for the Mapbox Android SDK's geometry types (Com.Mapbox.Mapboxsdk.Geometry), with the
// Web Mercator math the renderer projects with.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Com.Mapbox.Mapboxsdk.Geometry
{
    public class LatLng
    {
        /// <summary>
        /// Nothing checks the coordinates here. The SDK's LatLng throws when the latitude is not a
        /// number or lies outside -90 to 90.
        /// </summary>
        public LatLng(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "LatLng [latitude={0}, longitude={1}]", Latitude, Longitude);
        }
    }

    public class LatLngBounds
    {
        internal LatLngBounds(double latNorth, double lonEast, double latSouth, double lonWest)
        {
            LatNorth = latNorth;
            LonEast = lonEast;
            LatSouth = latSouth;
            LonWest = lonWest;
        }

        internal double LatNorth { get; }
        internal double LonEast { get; }
        internal double LatSouth { get; }
        internal double LonWest { get; }

        public bool Contains(LatLng latLng)
        {
            return latLng.Latitude <= LatNorth && latLng.Latitude >= LatSouth
                && latLng.Longitude <= LonEast && latLng.Longitude >= LonWest;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "N:{0}; E:{1}; S:{2}; W:{3}", LatNorth, LonEast, LatSouth, LonWest);
        }

        public class Builder
        {
            readonly List<LatLng> points = new List<LatLng>();

            public Builder Include(LatLng latLng)
            {
                points.Add(latLng);
                return this;
            }

            /// <summary>
            /// Any number of points is accepted here. With none, north and east come out as
            /// double.MinValue and south and west as double.MaxValue. The SDK's builder throws when
            /// it is given fewer than two points.
            /// </summary>
            public LatLngBounds Build()
            {
                double n = double.MinValue, e = double.MinValue, s = double.MaxValue, w = double.MaxValue;
                foreach (var p in points)
                {
                    n = Math.Max(n, p.Latitude);
                    s = Math.Min(s, p.Latitude);
                    e = Math.Max(e, p.Longitude);
                    w = Math.Min(w, p.Longitude);
                }
                return new LatLngBounds(n, e, s, w);
            }
        }
    }

    /// <summary>
    /// Only the bounding box is kept here. The SDK's VisibleRegion also gives the four corner
    /// points: farLeft, farRight, nearLeft and nearRight.
    /// </summary>
    public class VisibleRegion
    {
        internal VisibleRegion(LatLngBounds latLngBounds)
        {
            LatLngBounds = latLngBounds;
        }

        public LatLngBounds LatLngBounds { get; }
    }

    /// <summary>
    /// Web Mercator in world units 0..1 (x eastwards from 180°W, y southwards from the top), and
    /// the 512-pixel tiles Mapbox's vector styles are drawn with.
    /// </summary>
    internal static class WebMercator
    {
        public const double TileSize = 512;

        public static double X(double longitude)
        {
            return (longitude + 180) / 360;
        }

        public static double Y(double latitude)
        {
            double sin = Math.Sin(latitude * Math.PI / 180);
            return 0.5 - Math.Log((1 + sin) / (1 - sin)) / (4 * Math.PI);
        }

        public static double Longitude(double x)
        {
            return x * 360 - 180;
        }

        public static double Latitude(double y)
        {
            return 90 - 360 * Math.Atan(Math.Exp((y - 0.5) * 2 * Math.PI)) / Math.PI;
        }

        /// <summary>The tiles of one zoom level that cover the bounds.</summary>
        public static long TileCount(LatLngBounds bounds, int zoom)
        {
            double n = Math.Pow(2, zoom);
            long Tile(double v) => (long)Math.Min(n - 1, Math.Max(0, Math.Floor(v * n)));
            return (Tile(X(bounds.LonEast)) - Tile(X(bounds.LonWest)) + 1) * (Tile(Y(bounds.LatSouth)) - Tile(Y(bounds.LatNorth)) + 1);
        }
    }
}
