/*
 * Starts the download of an offline Mapbox map region and is registered as the Xamarin.Forms
 * dependency for IMapDownload. It first awaits MainActivity's permission check and stops with a
 * user notice if permission is refused. It then reads the zoom range and bounding box from
 * MapProperties.map_bounds and builds a tile-pyramid definition for the streets style at the
 * screen's pixel density. It attaches JSON metadata holding the region name. Finally it hands the
 * definition to the offline manager together with an OfflineRegionCallback.
 */
using System;

using Android.Util;
using Org.Json;
using Com.Mapbox.Mapboxsdk.Geometry;
using Com.Mapbox.Mapboxsdk.Offline;
using Android.Widget;
using CurrentActivity = Plugin.CurrentActivity.CrossCurrentActivity;
using Android;
using Android.Content.PM;
using Android.App;
using Android.Locations;
using Android.Content;

using TransportMap.Droid;
using TransportMap.Data;
using Mapbox = Com.Mapbox.Mapboxsdk;

[assembly: Xamarin.Forms.Dependency(typeof(TransportMap.Droid.MapDownload))]
namespace TransportMap.Droid {
    public class MapDownload : IMapDownload
    {
        //----------------------------------------------------------------------------------------
        #region Public methods
        public const string JSON_CHARSET = "UTF-8";
        /// <summary>
        /// The JSON key under which the region's display name is stored in the region metadata.
        /// </summary>
        public const string JSON_FIELD_REGION_NAME = "REGION_NAME";

        /// <summary>
        /// This is async void, so callers cannot await it or see its exceptions; it returns to them
        /// at the first await.
        /// </summary>
        public async void StartDownloadOfflineMap() 
        {
            if (!await MainActivity.CheckPermissions(false, true))
            {
                // No permissions granted, so the download offline map process will be ended
                MainActivity.NotifyStatic(VResources.Get("dialog_no_permissions_for_download_offline_map"));
                System.Console.WriteLine("CheckPhoneState permissions was not granted. " +
                    "Offline map download process were not started.");
                // Returns before the offline manager is touched, so no region is created without
                // permission.
                return;
            }


            Mapbox.Offline.OfflineManager offlineManager = Mapbox.Offline.OfflineManager.GetInstance(Android.App.Application.Context);

            // Create a bounding box for the offline region
            string[] values = MapProperties.map_bounds.Split(new char[] { ';' });
            // map_bounds holds six semicolon-separated numbers: min zoom, max zoom, then two
            // corner points as latitude and longitude in hundredths of a degree. The zoom values
            // are parsed with the invariant culture.
            double mapMinZoom = double.Parse(values[0], System.Globalization.CultureInfo.InvariantCulture); // 10
            double mapMaxZoom = double.Parse(values[1], System.Globalization.CultureInfo.InvariantCulture); // 16
            // Dividing by 100 gives degrees. For example, a field of "5123" becomes 51.23.
            double boundsLatMin = double.Parse(values[2]) / 100d; // 51.23
            double boundsLonMin = double.Parse(values[3]) / 100d; // 16.80
            double boundsLatMax = double.Parse(values[4]) / 100d; // 51.03
            double boundsLonMax = double.Parse(values[5]) / 100d; // 17.15

            // The builder spans every point passed to Include, so the box covers both corners
            // whichever way the min and max values are ordered.
            LatLngBounds latLngBounds = new LatLngBounds.Builder().Include(new LatLng(boundsLatMin, boundsLonMin))
                                                                    .Include(new LatLng(boundsLatMax, boundsLonMax))
                                                                    .Build();

            // Passing the display density makes tiles download at the device's resolution.
            float pixelDensity = Android.App.Application.Context.Resources.DisplayMetrics.Density;

            // Define the offline region
            Mapbox.Offline.OfflineTilePyramidRegionDefinition definition = new Mapbox.Offline.OfflineTilePyramidRegionDefinition(
                            "mapbox://styles/mapbox/streets-v9",
                            latLngBounds,
                            mapMinZoom,
                            mapMaxZoom,
                            pixelDensity);

            // Set the metadata
            byte[] metadata;
            // If the metadata cannot be built, the region is still created, only with null
            // metadata.
            try
            {
                Context context = CurrentActivity.Current.Activity;
                JSONObject jsonObject = new JSONObject();
                jsonObject.Put(MapDownload.JSON_FIELD_REGION_NAME, context.GetString(Resource.String.offline_map_name));
                string json = jsonObject.ToString();
                metadata = System.Text.Encoding.UTF8.GetBytes(json);
            }
            catch (System.Exception)
            {
                metadata = null;
            }

            // Create the offline region and launch the download
            offlineManager.CreateOfflineRegion(definition, metadata, new OfflineRegionCallback());
        }
        #endregion
    }
}
