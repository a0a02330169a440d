// Stands in for the Mapbox Android SDK's map (Com.Mapbox.Mapboxsdk.Maps): the view, the map with
// its camera and style, all kept as data; the screen is the device's, projected in Web Mercator.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Com.Mapbox.Geojson;
using Com.Mapbox.Mapboxsdk.Camera;
using Com.Mapbox.Mapboxsdk.Geometry;
using Com.Mapbox.Mapboxsdk.Style.Layers;
using Com.Mapbox.Mapboxsdk.Style.Sources;
using Newtonsoft.Json.Linq;

namespace Com.Mapbox.Mapboxsdk.Maps
{
    public interface IOnMapReadyCallback
    {
        void OnMapReady(MapboxMap p0);
    }

    public class MapboxMapOptions : Java.Lang.Object
    {
        internal double MinZoom { get; private set; } = 0;
        internal double MaxZoom { get; private set; } = 25.5;

        /// <summary>
        /// The context is ignored here and the defaults are returned. The SDK reads the map's
        /// default settings from the context's resources.
        /// </summary>
        public static MapboxMapOptions CreateFromAttributes(Context context)
        {
            return new MapboxMapOptions();
        }

        public MapboxMapOptions InvokeMinZoomPreference(double minZoom)
        {
            MinZoom = minZoom;
            return this;
        }

        public MapboxMapOptions InvokeMaxZoomPreference(double maxZoom)
        {
            MaxZoom = maxZoom;
            return this;
        }
    }

    public class MapView : global::Android.Views.View
    {
        readonly MapboxMap map;
        readonly List<IOnDidFinishLoadingMapListener> mapListeners = new List<IOnDidFinishLoadingMapListener>();
        readonly List<IOnDidFinishLoadingStyleListener> styleListeners = new List<IOnDidFinishLoadingStyleListener>();

        public MapView(Context context, MapboxMapOptions options) : base(context)
        {
            map = new MapboxMap(this, options);
        }

        public interface IOnDidFinishLoadingMapListener
        {
            void OnDidFinishLoadingMap();
        }

        public interface IOnDidFinishLoadingStyleListener
        {
            void OnDidFinishLoadingStyle();
        }

        /// <summary>The map comes to the callback on the main thread, once it is ready.</summary>
        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            Looper.MainLooper.Post(() => callback.OnMapReady(map));
        }

        public void AddOnDidFinishLoadingMapListener(IOnDidFinishLoadingMapListener listener) => mapListeners.Add(listener);
        public void RemoveOnDidFinishLoadingMapListener(IOnDidFinishLoadingMapListener listener) => mapListeners.Remove(listener);
        public void AddOnDidFinishLoadingStyleListener(IOnDidFinishLoadingStyleListener listener) => styleListeners.Add(listener);
        public void RemoveOnDidFinishLoadingStyleListener(IOnDidFinishLoadingStyleListener listener) => styleListeners.Remove(listener);

        internal void StyleLoaded()
        {
            styleListeners.ToList().ForEach(l => l.OnDidFinishLoadingStyle());
            mapListeners.ToList().ForEach(l => l.OnDidFinishLoadingMap());
        }

        // Nothing is drawn, so the lifecycle has nothing to start or free.
        public void OnStart() { }
        public void OnResume() { }
        public void OnPause() { }
        public void OnStop() { }
        public void OnLowMemory() { }
    }

    public class MapboxMap
    {
        readonly MapView mapView;
        readonly MapboxMapOptions options;

        internal MapboxMap(MapView mapView, MapboxMapOptions options)
        {
            this.mapView = mapView;
            this.options = options;
            Projection = new Projection(this, mapView.Context.Resources.DisplayMetrics);
            CameraPosition = new CameraPosition(new LatLng(0, 0), options.MinZoom);
        }

        public event EventHandler<MapClickEventArgs> MapClick;

        public event EventHandler CameraMove;

        public CameraPosition CameraPosition { get; private set; }

        public Projection Projection { get; }

        public UiSettings UiSettings { get; } = new UiSettings();

        /// <summary>Null until the style set last has loaded.</summary>
        public Style Style { get; private set; }

        /// <summary>The style loads on the main thread after this returns; the view's listeners hear of it.</summary>
        public void SetStyle(string uri)
        {
            Style = null;
            Looper.MainLooper.Post(() =>
            {
                Style = new Style(uri);
                mapView.StyleLoaded();
            });
        }

        /// <summary>
        /// All three calls jump to the end position at once, ignoring the duration and the easing
        /// flag, and CameraMove is raised once. The SDK moves the camera over the given time and
        /// raises camera-move events as it goes.
        /// </summary>
        public void AnimateCamera(CameraUpdate update) => MoveCamera(update);
        public void AnimateCamera(CameraUpdate update, int durationMs) => MoveCamera(update);
        public void EaseCamera(CameraUpdate update, int durationMs, bool easingInterpolator) => MoveCamera(update);

        /// <summary>The camera takes its end position at once (zoom kept within the options); CameraMove follows on the main thread.</summary>
        void MoveCamera(CameraUpdate update)
        {
            CameraPosition position = update.GetCameraPosition(this);
            CameraPosition = new CameraPosition(position.Target, Math.Min(options.MaxZoom, Math.Max(options.MinZoom, position.Zoom)));
            Looper.MainLooper.Post(() => CameraMove?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// The features of the named layers' sources that the layers draw (visible, at this zoom,
        /// passing their filter) within the box, topmost layer first.
        /// </summary>
        public IList<Feature> QueryRenderedFeatures(RectF coordinates, params string[] layerIds)
        {
            // Only features of GeoJSON sources can be found here. The SDK also returns features
            // drawn from vector and other tile sources.
            var layers = layerIds.Select(id => Style?.GetLayer(id)).Where(l => l != null && l.IsRendered(CameraPosition.Zoom));
            return layers.OrderByDescending(l => Style.Layers.IndexOf(l))
                .SelectMany(l => Style.GetSource(l.SourceId) is GeoJsonSource source
                    ? source.Features().Where(f => l.Draws(f) && Projection.Touches(f, coordinates))
                    : Enumerable.Empty<Feature>())
                .ToList();
        }

        /// <summary>
        /// Stand-in only: the user taps the map at a coordinate. MapClick is raised on the main
        /// thread as Android would; returns whether a listener handled it.
        /// </summary>
        public bool PerformClick(LatLng point)
        {
            var args = new MapClickEventArgs(true, point);
            bool heard = false;
            Looper.MainLooper.Send(() =>
            {
                heard = MapClick != null;
                MapClick?.Invoke(this, args);
            });
            return heard && args.Handled;
        }

        public class MapClickEventArgs : EventArgs
        {
            public MapClickEventArgs(bool handled, LatLng p0)
            {
                Handled = handled;
                P0 = p0;
            }

            public bool Handled { get; set; }

            public LatLng P0 { get; }
        }

        public class ScaleEventArgs : EventArgs
        {
        }
    }

    public class UiSettings
    {
        public bool TiltGesturesEnabled { get; set; } = true;

        public bool RotateGesturesEnabled { get; set; } = true;
    }

    /// <summary>Screen pixels of the device's display, centred on the camera's target.</summary>
    public class Projection
    {
        /// <summary>How far (in pixels) a drawn point or line reaches beyond its geometry.</summary>
        const float DrawnReach = 4;

        readonly MapboxMap map;

        internal Projection(MapboxMap map, global::Android.Util.DisplayMetrics metrics)
        {
            this.map = map;
            Width = metrics.WidthPixels;
            Height = metrics.HeightPixels;
            Density = metrics.Density;
        }

        internal int Width { get; }
        internal int Height { get; }
        internal float Density { get; }

        double WorldSize => WebMercator.TileSize * Density * Math.Pow(2, map.CameraPosition.Zoom);

        /// <summary>
        /// The screen position here is a flat, unrotated Web Mercator offset from the screen
        /// centre. The SDK's projection also applies the camera's bearing and tilt.
        /// </summary>
        public PointF ToScreenLocation(LatLng location)
        {
            LatLng center = map.CameraPosition.Target;
            return new PointF((float)((WebMercator.X(location.Longitude) - WebMercator.X(center.Longitude)) * WorldSize + Width / 2.0),
                (float)((WebMercator.Y(location.Latitude) - WebMercator.Y(center.Latitude)) * WorldSize + Height / 2.0));
        }

        LatLng FromScreenLocation(double x, double y)
        {
            LatLng center = map.CameraPosition.Target;
            return new LatLng(WebMercator.Latitude(WebMercator.Y(center.Latitude) + (y - Height / 2.0) / WorldSize),
                WebMercator.Longitude(WebMercator.X(center.Longitude) + (x - Width / 2.0) / WorldSize));
        }

        /// <summary>
        /// ignorePadding is never read here, and the region is the box spanned by the two opposite
        /// screen corners. The SDK's version honours the map's padding when asked, and it gives the
        /// corners of a rotated or tilted view.
        /// </summary>
        public VisibleRegion GetVisibleRegion(bool ignorePadding)
        {
            return new VisibleRegion(new LatLngBounds.Builder().Include(FromScreenLocation(0, 0)).Include(FromScreenLocation(Width, Height)).Build());
        }

        /// <summary>A point or line string drawn within reach of the box.</summary>
        internal bool Touches(Feature feature, RectF box)
        {
            JToken geometry = feature.Json["geometry"];
            var coordinates = (string)geometry["type"] == "Point" ? new[] { geometry["coordinates"] } : geometry["coordinates"].ToArray();
            PointF[] points = coordinates.Select(c => ToScreenLocation(new LatLng((double)c[1], (double)c[0]))).ToArray();
            return points.Where((p, i) => SegmentTouches(points[Math.Max(0, i - 1)], p,
                box.Left - DrawnReach, box.Top - DrawnReach, box.Right + DrawnReach, box.Bottom + DrawnReach)).Any();
        }

        /// <summary>Whether the segment a-b crosses the box (Liang-Barsky clipping).</summary>
        static bool SegmentTouches(PointF a, PointF b, double left, double top, double right, double bottom)
        {
            double t0 = 0, t1 = 1, dx = b.X - a.X, dy = b.Y - a.Y;
            foreach (var (p, q) in new[] { (-dx, a.X - left), (dx, right - a.X), (-dy, a.Y - top), (dy, bottom - a.Y) })
            {
                if (p == 0 && q < 0)
                {
                    return false;
                }
                if (p < 0)
                {
                    t0 = Math.Max(t0, q / p);
                }
                else if (p > 0)
                {
                    t1 = Math.Min(t1, q / p);
                }
            }
            return t0 <= t1;
        }
    }

    public class Style
    {
        readonly List<Source> sources = new List<Source>();
        readonly List<Layer> layers = new List<Layer>();
        readonly Dictionary<string, Bitmap> images = new Dictionary<string, Bitmap>();

        internal Style(string uri)
        {
            Uri = uri;
        }

        public string Uri { get; }

        /// <summary>From the bottom layer to the top.</summary>
        public IList<Layer> Layers => layers.ToList();

        public Source GetSource(string id) => sources.Find(s => s.Id == id);

        public void AddSource(Source source)
        {
            if (GetSource(source.Id) != null)
            {
                throw new CannotAddSourceException("Source " + source.Id + " already exists");
            }
            sources.Add(source);
        }

        public Layer GetLayer(string id) => layers.Find(l => l.Id == id);

        public void AddLayer(Layer layer) => AddLayerAt(layer, layers.Count);

        public void AddLayerBelow(Layer layer, string below)
        {
            int index = layers.FindIndex(l => l.Id == below);
            if (index < 0)
            {
                throw new CannotAddLayerException("Could not find layer " + below + " to add " + layer.Id + " below");
            }
            AddLayerAt(layer, index);
        }

        void AddLayerAt(Layer layer, int index)
        {
            if (GetLayer(layer.Id) != null)
            {
                throw new CannotAddLayerException("Layer " + layer.Id + " already exists");
            }
            layers.Insert(index, layer);
        }

        public bool RemoveLayer(Layer layer) => layers.Remove(layer);

        public void AddImage(string name, Bitmap image) => images[name] = image;

        public void AddImages(IDictionary<string, Bitmap> images)
        {
            foreach (var image in images)
            {
                AddImage(image.Key, image.Value);
            }
        }

        /// <summary>Stand-in only: the style as lines of text, its sources and then its layers from the bottom up.</summary>
        public IList<string> Describe()
        {
            return new[] { $"style {Uri}: {sources.Count} sources, {layers.Count} layers, {images.Count} images" }
                .Concat(sources.Select(s => "source " + s))
                .Concat(layers.Select(l => "layer " + l.Summary))
                .ToList();
        }
    }
}
