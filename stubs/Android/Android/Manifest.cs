// Stands in for Mono.Android's Android.Manifest: the names of the permissions the app asks for.
namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string ReadPhoneState = "android.permission.READ_PHONE_STATE";
        }
    }
}
