using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Xamarin.Essentials;

namespace TransportMap.Droid.Helpers
{
    /// <summary>
    /// Keeps the user's latest fix from Android's location manager and calls back with whether
    /// location is on each time it changes.
    /// </summary>
    public class LocationHelper : Java.Lang.Object, ILocationListener
    {
        // Updates come at most every 5 seconds and only after a move of 10 metres.
        private const long MIN_TIME_MS = 5000;
        private const float MIN_DISTANCE_M = 10;

        private readonly LocationManager locationManager;
        private readonly Action<bool> onLocationUpdated;

        public double Latitude { get; private set; }
        public double Longitude { get; private set; }

        public LocationHelper(Context context, Action<bool> onLocationUpdated)
        {
            this.onLocationUpdated = onLocationUpdated;
            locationManager = (LocationManager)context.GetSystemService(Context.LocationService);
        }

        /// <summary>
        /// Asks for the location permission, reports the last known fix at once, then starts
        /// updates; false when the permission is refused or location is off.
        /// </summary>
        public async Task<bool> GetLastKnownLocationAndProvidePermissionRequest()
        {
            if (!await MainActivity.CheckPermissions(true))
            {
                return false;
            }

            Location lastKnown = locationManager.GetLastKnownLocation(LocationManager.GpsProvider);
            if (lastKnown != null)
            {
                OnLocationChanged(lastKnown);
            }

            return await RequestLocationAsync();
        }

        /// <summary>
        /// Asks for a new fix without asking for the permission again; false when it was not
        /// granted or location is off.
        /// </summary>
        public async Task<bool> RequestLocationAsync()
        {
            if (await new Permissions.LocationWhenInUse().CheckStatusAsync() != PermissionStatus.Granted
                || !locationManager.IsProviderEnabled(LocationManager.GpsProvider))
            {
                return false;
            }

            ResumeUpdates();
            return true;
        }

        public void ResumeUpdates()
        {
            locationManager.RequestLocationUpdates(LocationManager.GpsProvider, MIN_TIME_MS, MIN_DISTANCE_M, this);
        }

        public void StopUpdates()
        {
            locationManager.RemoveUpdates(this);
        }

        public void OnLocationChanged(Location location)
        {
            Latitude = location.Latitude;
            Longitude = location.Longitude;
            onLocationUpdated(true);
        }

        public void OnProviderDisabled(string provider)
        {
            onLocationUpdated(false);
        }

        public void OnProviderEnabled(string provider)
        {
        }

        public void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras)
        {
        }
    }
}
