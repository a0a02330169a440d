// Stands in for Mono.Android's Android.OS: the saved-state bundle, the device's build version,
// the strict-mode policy and binder tokens.
namespace Android.OS
{
    /// <summary>Saved state; the device never saves any, so it is passed as null or empty.</summary>
    public sealed class Bundle : Java.Lang.Object
    {
    }

    public interface IBinder : Runtime.IJavaObject
    {
    }

    /// <summary>A token naming one window to the system services.</summary>
    sealed class Binder : Java.Lang.Object, IBinder
    {
    }

    public enum BuildVersionCodes
    {
        Gingerbread = 9,
        JellyBeanMr1 = 17,
        Lollipop = 21,
        M = 23,
        P = 28,
        Q = 29,
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The stand-in phone runs Android 10.</summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
        }
    }

    public static class StrictMode
    {
        /// <summary>Nothing here checks a thread's disk or network use, so no policy is kept.</summary>
        public static void SetThreadPolicy(ThreadPolicy policy)
        {
        }

        public sealed class ThreadPolicy : Java.Lang.Object
        {
            ThreadPolicy()
            {
            }

            public sealed class Builder : Java.Lang.Object
            {
                public Builder PermitAll()
                {
                    return this;
                }

                public ThreadPolicy Build()
                {
                    return new ThreadPolicy();
                }
            }
        }
    }
}
