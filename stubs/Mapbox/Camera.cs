// Stands in for the Mapbox Android SDK's camera (Com.Mapbox.Mapboxsdk.Camera): positions and the
// updates that move the map to them.
using System;
using System.Globalization;
using Com.Mapbox.Mapboxsdk.Geometry;
using Com.Mapbox.Mapboxsdk.Maps;

namespace Com.Mapbox.Mapboxsdk.Camera
{
    /// <summary>
    /// CameraPosition here holds only a target and a zoom, and ToString prints only those two. The
    /// SDK's CameraPosition also carries bearing and tilt, which this class neither stores nor
    /// prints.
    /// </summary>
    public class CameraPosition
    {
        internal CameraPosition(LatLng target, double zoom)
        {
            Target = target;
            Zoom = zoom;
        }

        public LatLng Target { get; }

        public double Zoom { get; }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Target: {0}, Zoom:{1}", Target, Zoom);
        }

        /// <summary>What is not set (no target, zoom -1) keeps the map's current value.</summary>
        public class Builder
        {
            LatLng target;
            double zoom = -1;

            public Builder Target(LatLng target)
            {
                this.target = target;
                return this;
            }

            public Builder Zoom(double zoom)
            {
                this.zoom = zoom;
                return this;
            }

            public CameraPosition Build()
            {
                return new CameraPosition(target, zoom);
            }
        }
    }

    public class CameraUpdate
    {
        readonly Func<MapboxMap, CameraPosition> position;

        internal CameraUpdate(Func<MapboxMap, CameraPosition> position)
        {
            this.position = position;
        }

        internal CameraPosition GetCameraPosition(MapboxMap map)
        {
            return position(map);
        }
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewCameraPosition(CameraPosition cameraPosition)
        {
            return new CameraUpdate(map => new CameraPosition(cameraPosition.Target ?? map.CameraPosition.Target,
                cameraPosition.Zoom >= 0 ? cameraPosition.Zoom : map.CameraPosition.Zoom));
        }

        public static CameraUpdate ZoomTo(double zoom)
        {
            return new CameraUpdate(map => new CameraPosition(map.CameraPosition.Target, zoom));
        }

        /// <summary>Centres the bounds and takes the largest zoom that shows them inside the padding.</summary>
        public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int padding)
        {
            return new CameraUpdate(map =>
            {
                double west = WebMercator.X(bounds.LonWest), east = WebMercator.X(bounds.LonEast);
                double north = WebMercator.Y(bounds.LatNorth), south = WebMercator.Y(bounds.LatSouth);
                double scale = Math.Min((map.Projection.Width - 2 * padding) / (east - west), (map.Projection.Height - 2 * padding) / (south - north));
                LatLng center = new LatLng(WebMercator.Latitude((north + south) / 2), WebMercator.Longitude((west + east) / 2));
                return new CameraPosition(center, Math.Log(scale / (WebMercator.TileSize * map.Projection.Density), 2));
            });
        }
    }
}
