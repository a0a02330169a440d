// Stands in for Mono.Android's Android.Locations: the device's location provider. Its fix comes
// from the setting ANDROID_LOCATION ("latitude,longitude", invariant culture); with none set the
// device has location off and no fix.
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.OS;

namespace Android.Locations
{
    public class Location : Java.Lang.Object
    {
        /// <summary>
        /// The provider name is not kept here, unlike Android's Location, which reports it.
        /// </summary>
        public Location(string provider)
        {
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public interface ILocationListener : Runtime.IJavaObject
    {
        void OnLocationChanged(Location location);

        void OnProviderDisabled(string provider);

        void OnProviderEnabled(string provider);

        void OnStatusChanged(string provider, [Runtime.GeneratedEnum] Availability status, Bundle extras);
    }

    public enum Availability
    {
        OutOfService = 0,
        TemporarilyUnavailable = 1,
        Available = 2,
    }

    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";

        readonly List<ILocationListener> listeners = new List<ILocationListener>();

        internal LocationManager()
        {
        }

        public bool IsProviderEnabled(string provider)
        {
            return Fix(provider) != null;
        }

        public Location GetLastKnownLocation(string provider)
        {
            return Fix(provider);
        }

        /// <summary>Delivers the current fix (if any) to the listener on the main thread.</summary>
        public void RequestLocationUpdates(string provider, long minTimeMs, float minDistanceM, ILocationListener listener)
        {
            lock (listeners)
            {
                if (!listeners.Contains(listener))
                {
                    listeners.Add(listener);
                }
            }
            Looper.MainLooper.Post(() =>
            {
                lock (listeners)
                {
                    if (!listeners.Contains(listener))
                    {
                        return;
                    }
                }
                Location fix = Fix(provider);
                if (fix != null)
                {
                    listener.OnLocationChanged(fix);
                }
                else
                {
                    listener.OnProviderDisabled(provider);
                }
            });
        }

        public void RemoveUpdates(ILocationListener listener)
        {
            lock (listeners)
            {
                listeners.Remove(listener);
            }
        }

        static Location Fix(string provider)
        {
            string setting = Environment.GetEnvironmentVariable("ANDROID_LOCATION");
            string[] parts = (setting ?? "").Split(',');
            if (parts.Length == 2
                && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double latitude)
                && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double longitude))
            {
                return new Location(provider)
                {
                    Latitude = latitude,
                    Longitude = longitude,
                };
            }
            return null;
        }
    }
}
