/*
 * The launcher activity hosts the Xamarin.Forms app and is also the platform side of
 * notifications, key-value preferences and user location. During OnCreate it registers itself with
 * the MapVM singleton for all three before the Forms application loads, and it reports numbered
 * loading progress along the way. Preferences all live in one private SharedPreferences file named
 * after the package. The location flow creates LocationHelper lazily in ShowLocation and passes
 * OnLocationUpdated as its callback. Every step that touches the map returns early until MapVM
 * reports the map initialized and the map style is loaded.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Google.Android.Material.Snackbar;

using Xamarin.Essentials;
using Com.Mapbox.Mapboxsdk;
using Com.Mapbox.Mapboxsdk.Geometry;
using Com.Mapbox.Mapboxsdk.Camera;
using Com.Mapbox.Mapboxsdk.Maps;
using Com.Mapbox.Geojson;

using FFImageLoading.Forms.Platform;
using Plugin.CurrentActivity;
using Plugin.InAppBilling;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using TransportMap.Data;
using TransportMap.Logger;
using TransportMap.Utils;
using TransportMap.Droid.Helpers;
using TransportMap.Model;

namespace TransportMap.Droid
{
    /// <summary>
    /// Listing Orientation and ScreenSize in ConfigurationChanges stops a rotation from recreating
    /// the activity. AdjustResize shrinks the window when the soft keyboard opens.
    /// </summary>
    [Activity(
       Label = "@string/app_name",
        MainLauncher = true,
        Theme = "@style/MainTheme.Base",
        ConfigurationChanges =
            ConfigChanges.Orientation |
            ConfigChanges.ScreenSize,
        ScreenOrientation = ScreenOrientation.Portrait,
        WindowSoftInputMode=SoftInput.AdjustResize
        )
    ]
    public class MainActivity : FormsAppCompatActivity, ILocation, INotify, IPreferences
    {
        /// <summary>
        /// The location methods read this field for its loaded Style and use it to move the camera.
        /// While it is null they do nothing.
        /// </summary>
        public MapboxMap map;
        public MapView mapView;

        /// <summary>
        /// Stays null until the first ShowLocation call. Until then StartLocation and StopLocation
        /// have no effect.
        /// </summary>
        private LocationHelper locationHelper;

        /// <summary>
        /// Makes the move-to-location dialog appear at most once per ShowLocation call.
        /// ShowLocation resets it to false.
        /// </summary>
        private bool moveToUserLocationRequested;

        public override void OnBackPressed()
        {
            // On the routes page, back closes that modal; anywhere else the app goes to the
            // background instead of finishing.
            if ( MapVM.Instance.CurrentPage == Pages.ROUTES )
            {
                // If Navigation is null, the back press does nothing.
                MapVM.Instance.Navigation?.PopModalAsync();
            }
            else
            {
                // MoveTaskToBack keeps the activity and its map alive instead of finishing it.
                MoveTaskToBack(true);
            }
        }

        /// <summary>
        /// Runs on the UI thread. A duration of zero or less, such as the default -1, becomes
        /// LengthIndefinite, while 4000 stays 4000 ms. The action button invokes action only when
        /// it is non-null. Any exception from building the Snackbar is swallowed.
        /// </summary>
        public void Notify(string message, PostAction action, int duration = -1, string actionText = "OK")
        {
            CrossCurrentActivity.Current.Activity.RunOnUiThread(() =>
            {
                duration = duration > 0 ? duration : Snackbar.LengthIndefinite;
                try
                {
                    Snackbar
                        .Make(Window.DecorView, message, duration)
                        .SetAction(actionText, new Action<Android.Views.View>((v) => action?.Invoke()))
                        .Show();
                }
                catch { }
            });
        }

        /// <summary>
        /// Same as Notify, but it needs no instance because it anchors to the decor view of
        /// whatever activity CrossCurrentActivity holds, and its action is optional.
        /// </summary>
        public static void NotifyStatic(string message, PostAction action = null, int duration = -1, string actionText = "OK")
        {
            CrossCurrentActivity.Current.Activity.RunOnUiThread(() =>
            {

                duration = duration > 0 ? duration : Snackbar.LengthIndefinite;
                try
                {
                    Snackbar
                        .Make(CrossCurrentActivity.Current.Activity.Window.DecorView, message, duration)
                        .SetAction(actionText, new Action<Android.Views.View>((v) => action?.Invoke()))
                        .Show();
                }
                catch { }
            });
        }

        /// <summary>
        /// The order matters. The language is set first so the culture applies to everything that
        /// follows. The database and MapVM interfaces are ready before base.OnCreate. Mapbox is
        /// initialized before LoadApplication creates any map view. Forms flags are set before
        /// Forms.Init. Loading progress runs 1, 5, 15, 21, 26, 33, 38, then 100.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            Logger.Logger.Write("MainActivity.OnCreate()>");

            TimeLogger timeLog = TimeLogger.StartLog("OnCreate");

            MapVM.Instance.SetNativeLoadingProgress(1);

            SetAppLang();
            timeLog.WriteAndAdd("Lang set");

            MapVM.Instance.SetNativeLoadingProgress(5);

            // Because the argument is a resource id, this calls Context.GetString(int), not the
            // preference overload defined below.
            App.PrimaryColor = Xamarin.Forms.Color.FromHex(GetString(Resource.Color.colorPrimaryDark));

            // The database folder is the personal folder with a trailing slash appended.
            AppItemDatabase.Init(this, System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) +"/");
            timeLog.WriteAndAdd("DB init");
            MapVM.Instance.SetNativeLoadingProgress(15);

            // MapVM reaches the platform through these three interfaces, all implemented by this
            // activity.
            MapVM.Instance.SetNotifier(this);
            MapVM.Instance.SetPreferenceManager(this);
            MapVM.Instance.SetLocationManager(this);

            timeLog.WriteAndAdd("Interfaces");
            MapVM.Instance.SetNativeLoadingProgress(21);
            base.OnCreate(savedInstanceState);
            timeLog.WriteAndAdd("Activity created");
            MapVM.Instance.SetNativeLoadingProgress(26);

            // Keeps the screen on while this activity's window is visible.
            Window.AddFlags(WindowManagerFlags.KeepScreenOn);

            try
            {
                // Display cutouts only exist from API 28, so short-edges layout is applied only
                // there. Any failure is ignored.
                if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.P)
                {
                    Window.Attributes.LayoutInDisplayCutoutMode = Android.Views.LayoutInDisplayCutoutMode.ShortEdges;
                }
            }
            catch { }

            try
            {
                if (Android.OS.Build.VERSION.SdkInt > Android.OS.BuildVersionCodes.Gingerbread)
                {
                    // PermitAll lifts every StrictMode thread penalty, so work such as disk or
                    // network access on the main thread is not flagged.
                    StrictMode.SetThreadPolicy(new StrictMode.ThreadPolicy.Builder().PermitAll().Build());
                }
            }
            catch { }

            ScreenMeasurement screenMeasurement = ScreenMeasurement.MeasureScreen(this);
            // The status bar and navigation bar heights are stored in MapVM for the shared layout
            // code.
            MapVM.Instance.NotchHeightInDp = screenMeasurement.StatusBarHeight;
            MapVM.Instance.SoftButtonsBarHeightInDp = screenMeasurement.NavigationHeight;
            
            timeLog.WriteAndAdd("Measurements");

            Mapbox.GetInstance(this, "YOUR_MAPBOX_ACCESS_TOKEN");
            timeLog.WriteAndAdd("MapBox instance");
            MapVM.Instance.SetNativeLoadingProgress(33);

            CachedImageRenderer.Init(false);
            timeLog.WriteAndAdd("FFImageLoading");

            CrossCurrentActivity.Current.Init(this, savedInstanceState);
            timeLog.WriteAndAdd("CrossCurrentActivity");

            Forms.SetFlags("FastRenderers_Experimental");
            // SetFlags must run before Forms.Init to take effect.
            Forms.Init(this, savedInstanceState);
            timeLog.WriteAndAdd("Forms.Init");
            MapVM.Instance.SetNativeLoadingProgress(38);

            LoadApplication(new App());
            timeLog.WriteAndAdd("LoadApplication");
            MapVM.Instance.SetNativeLoadingProgress(100);

            timeLog.EndLog();

            Logger.Logger.Write("MainActivity.OnCreate()<");

            // This runs after LoadApplication. Xamarin.Essentials permission requests rely on it,
            // and their results come back through OnRequestPermissionsResult.
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Marking the map uninitialized makes later ShowLocation and StartLocation calls, and
            // location callbacks, return early.
            MapVM.Instance.SetMapUninitialized();

            locationHelper?.StopUpdates();
        }

        protected override void OnResume()
        {
            Logger.Logger.Write("MainActivity.OnResume()>");
            base.OnResume();
        }

        private ISharedPreferences preferences()
        {
            // PackageName + "_preferences" is the same file name that Android's default shared
            // preferences use. Each getter and setter below reopens it through this method.
            return GetSharedPreferences(PackageName + "_preferences", FileCreationMode.Private);
        }


        /// <summary>
        /// Returns defaultValue when the key is absent. The other getters behave the same way.
        /// </summary>
        public string GetString(string name, string defaultValue = null)
        {
            return preferences().GetString(name, defaultValue);
        }

        public void SetString(string name, string value)
        {
            // Commit writes to disk synchronously before the method returns. The other setters
            // work the same way.
            using (var editor = preferences().Edit())
            {
                editor.PutString(name, value);
                editor.Commit();
            }
        }

        public bool GetBool(string name, bool defaultValue = false)
        {
            return preferences().GetBoolean(name, defaultValue);
        }

        public void SetBool(string name, bool value)
        {
            using (var editor = preferences().Edit())
            {
                editor.PutBoolean(name, value);
                editor.Commit();
            }
        }

        public int GetInt(string name, int defaultValue = 0)
        {
            return preferences().GetInt(name, defaultValue);
        }

        public void SetInt(string name, int value)
        {
            using (var editor = preferences().Edit())
            {
                editor.PutInt(name, value);
                editor.Commit();
            }
        }

        public long GetLong(string name, long defaultValue = 0)
        {
            return preferences().GetLong(name, defaultValue);
        }

        public void SetLong(string name, long value)
        {
            using (var editor = preferences().Edit())
            {
                editor.PutLong(name, value);
                editor.Commit();
            }
        }

        /// <summary>
        /// Exactly one flag must be true. If both are false or both are true, the method logs and
        /// returns false without asking for anything. For example, (true) checks
        /// location-when-in-use, asks for it if needed, and returns true only when it ends up
        /// granted.
        /// </summary>
        public async static Task<bool> CheckPermissions(bool isLocation, bool isReadPhoneState = false)
        {
            if (!isLocation && !isReadPhoneState)
            {
                System.Console.WriteLine("Exception: MainActivity->CheckPhoneStatePermissions: at leat one of args has to be true");
                return false;
            }
            if (isLocation && isReadPhoneState)
            {
                System.Console.WriteLine("Exception: MainActivity->CheckPhoneStatePermissions: all args are true : not implemented yet");
                return false;
            }

            if (isLocation)
            {
                var locationStatus = await CheckAndRequestPermissionAsync(new Xamarin.Essentials.Permissions.LocationWhenInUse());
                if (locationStatus != PermissionStatus.Granted)
                {
                    return false;
                }
            }

            if (isReadPhoneState)
            {
                var phoneStateStatus = await CheckAndRequestPermissionAsync(new ReadPhoneStatePermission());
                if (phoneStateStatus != PermissionStatus.Granted)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Asks the user only when the permission is not already granted, and returns the final
        /// status, which can still be Denied.
        /// </summary>
        public async static Task<PermissionStatus> CheckAndRequestPermissionAsync<T>(T permission)
        where T : Xamarin.Essentials.Permissions.BasePermission
        {
            PermissionStatus status = await permission.CheckStatusAsync();

            if (status != PermissionStatus.Granted)
            {
                status = await permission.RequestAsync();
            }

            return status;
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Forwarding the result lets a pending Essentials RequestAsync complete.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// Callback from LocationHelper. Until the map and style are ready it changes nothing, not
        /// even IsLocationEnabled. When location is enabled, it redraws the user point. If the
        /// point lies outside the visible region and no prompt has been shown since the last
        /// ShowLocation, it asks whether to move the camera there. When location is disabled, it
        /// hides the user layer.
        /// </summary>
        private void OnLocationUpdated(bool isLocationEnabled)
        {
            if (MapVM.Instance.IsMapInitialized == false || map?.Style == null)
            {
                return;
            }
            
            MapVM.Instance.IsLocationEnabled = isLocationEnabled;

            if (isLocationEnabled)
            {
                UpdateUserLocationOnMap(locationHelper.Latitude, locationHelper.Longitude);

                if (!moveToUserLocationRequested
                 && !DependencyService.Get<IMapboxMethods>().IsLocationVisible(locationHelper.Latitude, locationHelper.Longitude) )
                {
                    new AlertDialog.Builder(this)
                    .SetMessage(VResources.Get("dlg_location_move_outside_visible_region"))
                    .SetPositiveButton(
                        "OK",
                        delegate (object obj, DialogClickEventArgs args)
                        {
                            // The coordinates are read from locationHelper when OK is tapped, so
                            // the camera goes to the latest fix rather than the one that raised
                            // the dialog.
                            MoveCameraToLocation(map, locationHelper.Latitude, locationHelper.Longitude);
                        })
                    .SetNegativeButton(
                        VResources.Get("feedback_question_negative_n"),
                        delegate (object obj, DialogClickEventArgs args) {})
                    .Create()
                    .Show();

                    // Set as soon as the dialog is shown, whichever button is later chosen, so
                    // further updates do not stack more dialogs.
                    moveToUserLocationRequested = true;
                    return;
                }
            }
            else
            {
                HideUserLocationOnMap();
            }
        }

        /// <summary>
        /// The first call creates the helper, reads the last known location and asks for
        /// permission. Later calls request a fresh location. Both results become IsLocationEnabled.
        /// </summary>
        public async void ShowLocation()
        {
            if (MapVM.Instance.IsMapInitialized == false || map?.Style == null)
            {
                return;
            }

            moveToUserLocationRequested = false;
            if (locationHelper == null)
            {
                locationHelper = new TransportMap.Droid.Helpers.LocationHelper(this, OnLocationUpdated);
                MapVM.Instance.IsLocationEnabled = await locationHelper.GetLastKnownLocationAndProvidePermissionRequest();
            }
            else
            {
                MapVM.Instance.IsLocationEnabled = await locationHelper.RequestLocationAsync();
            }
        }

        /// <summary>
        /// Updates resume only when the map is ready and location was enabled by an earlier
        /// ShowLocation.
        /// </summary>
        public void StartLocation()
        {
            if (MapVM.Instance.IsMapInitialized == false || map?.Style == null)
            {
                return;
            }

            if (MapVM.Instance.IsLocationEnabled == false)
            {
                return;
            }

            locationHelper?.ResumeUpdates();
        }

        /// <summary>
        /// Unlike StartLocation, this does not check map readiness, only whether location is
        /// enabled.
        /// </summary>
        public void StopLocation()
        {
            if (MapVM.Instance.IsLocationEnabled == false)
            {
                return;
            }
            locationHelper?.StopUpdates();
        }

        private static void MoveCameraToLocation(MapboxMap map, double latitude, double longitude)
        {
            // Only the camera target is set; no zoom, tilt or bearing is given to the builder.
            map.AnimateCamera(CameraUpdateFactory.NewCameraPosition(
                new CameraPosition.Builder()
            .Target(new LatLng(latitude, longitude))
            .Build()
            ));
        }

        private static async void UpdateUserLocationOnMap(double latitude, double longitude)
        {
            // The constructor takes longitude before latitude.
            TPointFeature userPointFeature = new TPointFeature(-2, longitude, latitude);
            // The "s-user-location" source is replaced with this single point before the custom
            // layer is shown. The await keeps the layer hidden until the data is set.
            await DependencyService.Get<IMapboxMethods>().SetPointFeatureSource(new List<TPointFeature>() { userPointFeature }, "s-user-location", false);
            DependencyService.Get<IMapboxMethods>().ShowLayers(new[] { "l-user-location-custom" });
        }

        private static void HideUserLocationOnMap()
        {
            DependencyService.Get<IMapboxMethods>().HideLayers(new[] { "l-user-location-custom" });
        }
        
        private void SetAppLang()
        {
            string lang = string.Empty;
            // A stored language preference wins. Because the key then exists, the "en" default on
            // the next line is not used.
            if (GetString(App.PREF_LANG) != null)
            {
                lang = GetString(App.PREF_LANG, "en");
            }
            else
            {
                // With no stored preference, the device's two-letter code, such as "de", is mapped
                // through Util to a language the app uses.
                lang = Util.TryToCalculateRelevantLangCode(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
            }
            // The UI culture and the string table follow the language too, not only formatting.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.GetCultureInfo(lang);
            // VResources switches its own string table to the same language.
            VResources.SetLang(lang);
        }
    }

    /// <summary>
    /// Xamarin.Essentials permission for READ_PHONE_STATE. It is marked as a runtime permission, so
    /// RequestAsync prompts the user.
    /// </summary>
    public class ReadPhoneStatePermission : Xamarin.Essentials.Permissions.BasePlatformPermission
    {
        public override (string androidPermission, bool isRuntime)[] RequiredPermissions =>
            new List<(string androidPermission, bool isRuntime)>
            {
                (Android.Manifest.Permission.ReadPhoneState, true)
            }.ToArray();
    }
}
