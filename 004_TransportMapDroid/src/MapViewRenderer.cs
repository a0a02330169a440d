/*
 * Hosts a Mapbox MapView for XamarinMapView and stores both the view and its MapboxMap on
 * MainActivity, where other code reads them. Setup runs in stages. OnElementChanged builds the
 * view with the zoom limits, registers this renderer for activity lifecycle and memory callbacks,
 * and asks for the map. OnMapReady sets the style, the start camera and the gesture limits, then
 * attaches the event handlers. Each finished style load runs InitAsync, which adds the station,
 * line and transport icons and then marks MapVM as initialized. Pause and resume detach and
 * reattach the click and camera handlers. A tap is turned into a list of ClickResult for MapVM by
 * querying features in a small square around it.
 */
using System;
using System.Linq;


using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Content.PM;
using Android.Graphics;
using Android.Locations;

using Mapbox = Com.Mapbox.Mapboxsdk;
using Com.Mapbox.Mapboxsdk.Camera;
using Com.Mapbox.Mapboxsdk.Geometry;
using Com.Mapbox.Mapboxsdk.Maps;
using Com.Mapbox.Mapboxsdk.Annotations;

using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using TransportMap.Droid;
using CurrentActivity = Plugin.CurrentActivity.CrossCurrentActivity;
using Com.Mapbox.Android.Telemetry;
using Com.Mapbox.Mapboxsdk.Maps.Widgets;
using Com.Mapbox.Mapboxsdk.Style.Layers;
using static Com.Mapbox.Mapboxsdk.Maps.MapboxMap;
using static Android.Locations.LocationManager;
using ALocation = Android.Locations.Location;
using Com.Mapbox.Geojson;
using Com.Mapbox.Mapboxsdk.Style.Expressions;
using TransportMap.View;
using TransportMap.Logger;
using TransportMap.Map;
using Android.Views;
using AndroidX.Lifecycle;
using Java.Interop;
using TransportMap.Data;

[assembly: ExportRenderer(typeof(TransportMap.XamarinMapView), typeof(TransportMap.Droid.MapViewRenderer))]
namespace TransportMap.Droid
{
    using Logger = TransportMap.Logger.Logger;

    /// <summary>
    /// Mapbox map view renderer.
    /// https://github.com/mapbox/mapbox-gl-native
    /// https://github.com/mapbox/mapbox-plugins-android
    /// http://mapbox.github.io/mapbox-gl-native/android/api/
    /// </summary>
    public class MapViewRenderer : ViewRenderer<XamarinMapView, Android.Views.View>,
                                    IOnMapReadyCallback, 
                                    ILifecycleObserver,
                                    IComponentCallbacks2,
                                    MapView.IOnDidFinishLoadingMapListener,
                                    MapView.IOnDidFinishLoadingStyleListener
    {
        //----------------------------------------------------------------------------------------
        #region Constants and fields
        public const int CLICK_RADIUS_DP = 8;

        /// <summary>
        /// Set on the first attach in OnElementChanged; every later member reads mapView or map
        /// through it, so those members rely on that attach having run.
        /// </summary>
        MainActivity mainActivity;
        #endregion

        //----------------------------------------------------------------------------------------
        #region Constructors
        [Obsolete("This constructor is obsolete as of version 2.5. Please use ViewRenderer(Context) instead.")]
        public MapViewRenderer(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
        {
        }

        public MapViewRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// Passes a null context to the base renderer.
        /// </summary>
        public MapViewRenderer() : base(null)
        {
        }
        #endregion

        //======================================================================================
        #region ViewRenderer methods

        protected override void Dispose(bool disposing)
        {
            Logger.Write("MapViewRenderer.Dispose()>");

            // Handlers are only detached when a map view was created; RemoveMapEvents also does
            // nothing until the map itself exists.
            if (mainActivity.mapView != null)
            {
                RemoveMapEvents();
            }

            base.Dispose(disposing);

            Logger.Write("MapViewRenderer.Dispose()<");
        }

        protected override void OnElementChanged(ElementChangedEventArgs<XamarinMapView> e)
        {
            Logger.Write("MapViewRenderer.OnElementChanged()>");

            base.OnElementChanged(e);

            // Work is done only for a fresh attach. When an old element is replaced or the element
            // is cleared, the method returns and the existing map view is kept.
            if ((e.OldElement != null) || (Element == null))
            {
                return;
            }

            try
            {
                if (Control == null)
                {
                    // The map view and map are kept on MainActivity rather than in this renderer.
                    mainActivity = CurrentActivity.Current.Activity as MainActivity;

                    // The options start from the activity's attributes; the using releases the
                    // options wrapper once the view has been built with them.
                    using (var options = MapboxMapOptions.CreateFromAttributes(mainActivity))
                    {
                        options.InvokeMaxZoomPreference(MapConst.MAX_ZOOM);
                        options.InvokeMinZoomPreference(MapConst.MIN_ZOOM);

                        mainActivity.mapView = new MapView(CurrentActivity.Current.Activity, options);
                    }
                    SetNativeControl(mainActivity.mapView);
                    // The map is not ready yet; Mapbox later calls OnMapReady on this renderer.
                    mainActivity.mapView.GetMapAsync(this);

                    // Pause, resume and low memory reach the map view through this renderer.
                    mainActivity.Lifecycle.AddObserver(this);
                    // This makes Android call OnLowMemory, OnTrimMemory and OnConfigurationChanged
                    // here.
                    mainActivity.RegisterComponentCallbacks(this);

                    // Disable telemetry
                    TelemetryEnabler.UpdateTelemetryState(TelemetryEnabler.State.Disabled);

                    mainActivity.mapView.SystemUiVisibilityChange += (sender, e2) =>
                    {
                        var info = $"Visibility = {e2.Visibility}";
                    };
                }
            }
            catch (Exception)
            {
            }

            Logger.Write("MapViewRenderer.OnElementChanged()<");
        }
        #endregion

        //======================================================================================
        #region Implementation of IOnMapReadyCallback

        public void OnMapReady(MapboxMap mapboxMap)
        {
            Logger.Write("MapViewRenderer.OnMapReady()>");

            // With a null map nothing is stored and no handlers are attached.
            if (mapboxMap == null)
            {
                return;
            }
            // From here on, AddMapEvents, RemoveMapEvents and the click and camera handlers can
            // reach the map.
            mainActivity.map = mapboxMap;

            // Set streets style - by default
            mainActivity.map.SetStyle("mapbox://styles/mapbox/streets-v9");

            // Force map zoom and coords
            mainActivity.map.AnimateCamera(CameraUpdateFactory
                .NewCameraPosition(new CameraPosition.Builder()
                .Target(new LatLng(MapProperties.MAP_START_LAT, MapProperties.MAP_START_LON))
                .Zoom(MapProperties.MAP_START_ZOOM)
                .Build()));

            // With tilt and rotate gestures off, users can only pan and zoom, so the map keeps a
            // flat, unrotated view.
            mainActivity.map.UiSettings.TiltGesturesEnabled = false;
            mainActivity.map.UiSettings.RotateGesturesEnabled = false;

            // Handlers are attached only now that map is set, because AddMapEvents returns early
            // while it is null.
            AddMapEvents();

            Logger.Write("MapViewRenderer.OnMapReady()<");
        }

        /// <summary>
        /// This is paired with RemoveMapEvents: OnMapReady and Resumed attach the handlers, and
        /// Paused and Dispose detach them. Before OnMapReady has stored the map it does nothing.
        /// </summary>
        private void AddMapEvents()
        {
            Logger.Write("MapViewRenderer.AddMapEvents()>");

            if (mainActivity.map == null)
            {
                return;
            }
            mainActivity.map.MapClick += MapClicked;
            mainActivity.map.CameraMove += CameraMove;

            // The style listener is what triggers InitAsync, so a style that finishes loading
            // while the handlers are detached gets no custom images.
            mainActivity.mapView.AddOnDidFinishLoadingMapListener(this);
            mainActivity.mapView.AddOnDidFinishLoadingStyleListener(this);


            Logger.Write("MapViewRenderer.AddMapEvents()<");
        }

        private void CameraMove(object sender, EventArgs e)
        {
            // Every camera move reports the zoom rounded to three decimals, so 12.34567 is sent as
            // 12.346.
            MapVM.Instance.OnNativeZoomChanged(Math.Round(mainActivity.map.CameraPosition.Zoom, 3));
        }

        private void RemoveMapEvents()
        {
            Logger.Write("MapViewRenderer.RemoveMapEvents()>");

            if (mainActivity.map == null)
            {
                return; // ne dela če ni kart pripravljenih ...
            }
            mainActivity.map.MapClick -= MapClicked;
            mainActivity.map.CameraMove -= CameraMove;

            mainActivity.mapView.RemoveOnDidFinishLoadingMapListener(this);
            mainActivity.mapView.RemoveOnDidFinishLoadingStyleListener(this);

            Logger.Write("MapViewRenderer.RemoveMapEvents()<");
        }

        private void MapClicked(object o, MapClickEventArgs args)
        {
            Logger.Write("MapViewRenderer.MapClicked()>");

            // A tap whose latitude is exactly 0 is taken as having no valid point and is ignored.
            if (args.P0.Latitude == 0)
            {
                return;
            }

            PointF tapPoint = mainActivity.map.Projection.ToScreenLocation(args.P0);
            // The radius is 8 dp times the rounded density. A density of 2.625 rounds to 3, which
            // gives 24 px, so the query square is 48 by 48 px centred on the tap.
            float clickRadius = CLICK_RADIUS_DP * (float)Math.Round(Context.Resources.DisplayMetrics.Density);
            RectF tapRect = new RectF(tapPoint.X - clickRadius, tapPoint.Y - clickRadius,
                                      tapPoint.X + clickRadius, tapPoint.Y + clickRadius);

            try
            {
                // Retrieve all clickable features
                var features = mainActivity.map.QueryRenderedFeatures(tapRect, MapVM.Instance.GetClickableLayers().ToArray());

                if (features.Count != 0)
                {
                    // Each feature found fills one slot, in the order the query returned them.
                    ClickResult[] results = new ClickResult[features.Count()];

                    int i = 0;
                    // The counter i is captured by the lambda and moves the write position forward
                    // for each feature.
                    features.ToList().ForEach(f => 
                    {
                        // Every result gets priority 100 and the tap's coordinates. A missing
                        // property becomes -1 for the ID fields and an empty string for the rest.
                        // A LINEID or STATIONID that is not numeric makes int.Parse throw; the
                        // catch below then drops the whole tap, so MapVM gets nothing.
                        results[i] = new ClickResult
                        {
                            Priority = 100,
                            Lat = args.P0.Latitude,
                            Lon = args.P0.Longitude,
                            LineID = f.HasProperty("LINEID") ? int.Parse(f.GetStringProperty("LINEID")) : -1,
                            LineName = f.HasProperty("LINENAME") ? f.GetStringProperty("LINENAME") : "",
                            LinesAcrossID = f.HasProperty("LINESACROSSID") ? f.GetStringProperty("LINESACROSSID") : "",
                            StationID = f.HasProperty("STATIONID") ? int.Parse(f.GetStringProperty("STATIONID")) : -1,
                            FeatureType = f.HasProperty("TYPE") ? f.GetStringProperty("TYPE") : "",
                            LabelName = f.HasProperty("LABELID") ? f.GetStringProperty("LABELID") : "",
                            LabelZoom = f.HasProperty("ZOOMID") ? f.GetStringProperty("ZOOMID") : ""
                        };
                        i++;
                    });

                    // MapVM is called only when at least one feature was hit; a tap on empty map
                    // sends nothing.
                    MapVM.Instance.MapClicked(results.ToList());
                }
            }
            catch (Exception) { /*Ignored*/ }

            Logger.Write("MapViewRenderer.MapClicked()<");
        }

        #endregion

        //======================================================================================
        #region Implementation of ILifecyclve Observer

        [Lifecycle.Event.OnStop, Export]
        public void Stopped()
        {
            Logger.Write("MapViewRenderer.Stopped()>");

            // MapView needs the host's lifecycle passed to it; this observer method forwards the
            // activity's stop.
            mainActivity.mapView.OnStop();

            Logger.Write("MapViewRenderer.Stopped()<");
        }

        [Lifecycle.Event.OnStart, Export]
        public void Started()
        {
            Logger.Write("MapViewRenderer.Started()>");

            mainActivity.mapView.OnStart();

            Logger.Write("MapViewRenderer.Started()<");
        }

        [Lifecycle.Event.OnResume, Export]
        public void Resumed()
        {
            Logger.Write("MapViewRenderer.Resumed()>");
            // Handlers are reattached before the view resumes, in reverse order to Paused.
            AddMapEvents();
            mainActivity.mapView.OnResume();

            Logger.Write("MapViewRenderer.Resumed()<");
        }

        [Lifecycle.Event.OnPause, Export]
        public void Paused()
        {
            Logger.Write("MapViewRenderer.Paused()>");
            // Handlers are detached before the view pauses, so no clicks or camera moves reach
            // MapVM while the activity is in the background.
            RemoveMapEvents();
            mainActivity.mapView.OnPause();

            Logger.Write("MapViewRenderer.Paused()<");
        }
        #endregion

        //======================================================================================
        #region Implementation of IComponentCallbacks2

        public void OnTrimMemory([GeneratedEnum] TrimMemory level)
        {
            // Trim-memory requests are only logged; they are not passed to the map view.
            Logger.Write("MapViewRenderer.OnTrimMemory()");
        }

        void Android.Content.IComponentCallbacks.OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            // Configuration changes are only logged here.
            Logger.Write("MapViewRenderer.OnConfigurationChanged()");
        }

        public void OnLowMemory()
        {
            Logger.Write("MapViewRenderer.OnLowMemory()>");
            // Low-memory warnings are passed to the map view so it can release what it holds.
            mainActivity.mapView.OnLowMemory();
            Logger.Write("MapViewRenderer.OnLowMemory()<");
        }
        #endregion
        
        #region MapView.IOnDidFinishLoadingMapListener Members

        public void OnDidFinishLoadingMap()
        {
            Logger.Write("MapViewRenderer.OnDidFinishLoadingMap()");
        }

        /// <summary>
        /// Custom images belong to a style, so they are added again each time a style finishes
        /// loading. InitAsync is not awaited, so this returns before the images are in place.
        /// </summary>
        public void OnDidFinishLoadingStyle()
        {
            Logger.Write("MapViewRenderer.OnDidFinishLoadingStyle()>");
            InitAsync();
            Logger.Write("MapViewRenderer.OnDidFinishLoadingStyle()<");
        }

        #endregion

        #region Inner methods
        /// <summary>
        /// This is async void: its caller cannot wait for it or catch its errors. The station and
        /// line plates are drawn first, then 16 bundled icons, black and white for transport types
        /// 1 to 8, each under the same name as its drawable resource. MapVM.IsMapInitialized is set
        /// only after all images are added.
        /// </summary>
        private async void InitAsync()
        {
            Logger.Log("MapViewRenderer.InitAsync()>");

            // The drawer is given the display density, the same scale the map uses to convert dp.
            PlateDrawer drawer = new PlateDrawer(Context.Resources.DisplayMetrics.Density);

            // Add custom images
            mainActivity.map.Style.AddImages(await drawer.DrawStationPlates());
            // Each await resumes here before the next plate set is drawn, so the station plates
            // are always added before the line plates.
            mainActivity.map.Style.AddImages(await drawer.DrawLinePlates());

            mainActivity.map.Style.AddImage("ic_transport_1_black_8dp", 
                BitmapFactory.DecodeResource(Context.Resources, Resource.Drawable.ic_transport_1_black_8dp));
            mainActivity.map.Style.AddImage("ic_transport_1_white_8dp", 
                BitmapFactory.DecodeResource(Context.Resources, Resource.Drawable.ic_transport_1_white_8dp));
            mainActivity.map.Style.AddImage("ic_transport_2_black_8dp", 
                BitmapFactory.DecodeResource(Context.Resources, Resource.Drawable.ic_transport_2_black_8dp));
            mainActivity.map.Style.AddImage("ic_transport_2_white_8dp", 
                BitmapFactory.DecodeResource(Context.Resources, Resource.Drawable.ic_transport_2_white_8dp));
            mainActivity.map.Style.AddImage("ic_transport_3_black_8dp", 
                BitmapFactory.DecodeResource(Context.Resources, Resource.Drawable.ic_transport_3_black_8dp));
            mainActivity.map.Style.AddImage("ic_transport_3_white_8dp", 
                BitmapFactory.DecodeResource(Context.Resources, Resource.Drawable.ic_transport_3_white_8dp));
            mainActivity.map.Style.AddImage("ic_transport_4_black_8dp", 
                BitmapFactory.DecodeResource(Context.Resources, Resource.Drawable.ic_transport_4_black_8dp));
            mainActivity.map.Style.AddImage("ic_transport_4_white_8dp", 
                BitmapFactory.DecodeResource(Context.Resources, Resource.Drawable.ic_transport_4_white_8dp));
            mainActivity.map.Style.AddImage("ic_transport_5_black_8dp", 
                BitmapFactory.DecodeResource(Context.Resources, Resource.Drawable.ic_transport_5_black_8dp));
            mainActivity.map.Style.AddImage("ic_transport_5_white_8dp", 
                BitmapFactory.DecodeResource(Context.Resources, Resource.Drawable.ic_transport_5_white_8dp));
            mainActivity.map.Style.AddImage("ic_transport_6_black_8dp", 
                BitmapFactory.DecodeResource(Context.Resources, Resource.Drawable.ic_transport_6_black_8dp));
            mainActivity.map.Style.AddImage("ic_transport_6_white_8dp", 
                BitmapFactory.DecodeResource(Context.Resources, Resource.Drawable.ic_transport_6_white_8dp));
            mainActivity.map.Style.AddImage("ic_transport_7_black_8dp", 
                BitmapFactory.DecodeResource(Context.Resources, Resource.Drawable.ic_transport_7_black_8dp));
            mainActivity.map.Style.AddImage("ic_transport_7_white_8dp", 
                BitmapFactory.DecodeResource(Context.Resources, Resource.Drawable.ic_transport_7_white_8dp));
            mainActivity.map.Style.AddImage("ic_transport_8_black_8dp", 
                BitmapFactory.DecodeResource(Context.Resources, Resource.Drawable.ic_transport_8_black_8dp));
            mainActivity.map.Style.AddImage("ic_transport_8_white_8dp", 
                BitmapFactory.DecodeResource(Context.Resources, Resource.Drawable.ic_transport_8_white_8dp));

            // If any step above throws, this flag is never set.
            MapVM.Instance.IsMapInitialized = true;
            Logger.Log("MapViewRenderer.InitAsync()<");
        }

        /// <summary>
        /// Reports the zoom with the same rounding to three decimals as CameraMove.
        /// </summary>
        private void ScaleChange(object sender, ScaleEventArgs e)
        {
            MapVM.Instance.OnNativeZoomChanged(Math.Round(mainActivity.map.CameraPosition.Zoom, 3));
        }
        #endregion
    }
}
