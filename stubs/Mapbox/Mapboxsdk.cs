// Stands in for the Mapbox Android SDK's entry point (Com.Mapbox.Mapboxsdk.Mapbox) and telemetry
// switch (Com.Mapbox.Android.Telemetry); the namespaces the head only names are here too.
using Android.Content;

namespace Com.Mapbox.Mapboxsdk
{
    public class Mapbox
    {
        static Mapbox instance;

        /// <summary>No tile or style is fetched here, so the token is not kept.</summary>
        public static Mapbox GetInstance(Context context, string accessToken)
        {
            return instance ?? (instance = new Mapbox());
        }
    }
}

namespace Com.Mapbox.Android.Telemetry
{
    public static class TelemetryEnabler
    {
        public enum State
        {
            Enabled,
            Disabled,
        }

        /// <summary>Nothing is sent here, so the state is only given back.</summary>
        public static State UpdateTelemetryState(State state)
        {
            return state;
        }
    }
}

// The head's MapViewRenderer names these two namespaces in its usings and calls nothing of them;
// one type each (as the SDK has) keeps the usings valid.
namespace Com.Mapbox.Mapboxsdk.Annotations
{
    public class Marker
    {
    }
}

namespace Com.Mapbox.Mapboxsdk.Maps.Widgets
{
    public class CompassView
    {
    }
}
