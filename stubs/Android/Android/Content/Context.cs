// Stands in for Mono.Android's Android.Content: Context, ContextWrapper and the app's package
// context behind them (its resources, shared preferences, system services, started intents and
// the component callbacks its application tells of memory pressure).
using System;
using System.Collections.Generic;
using Android.Content.Res;
using Android.Host;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string WindowService = "window";
        public const string LocationService = "location";
        public const string InputMethodService = "input_method";

        public abstract Resources Resources { get; }

        public abstract string PackageName { get; }

        public abstract Context ApplicationContext { get; }

        public string GetString(int resId)
        {
            return Resources.GetString(resId);
        }

        public abstract ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode);

        public abstract Java.Lang.Object GetSystemService(string name);

        public abstract void StartActivity(Intent intent);

        public abstract PM.Permission CheckSelfPermission(string permission);

        /// <summary>Registers with the app's application, which calls it on memory pressure.</summary>
        public void RegisterComponentCallbacks(IComponentCallbacks callback)
        {
            lock (PackageContext.Instance.ComponentCallbacks)
            {
                PackageContext.Instance.ComponentCallbacks.Add(callback);
            }
        }
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper(Context @base)
        {
            BaseContext = @base;
        }

        public Context BaseContext { get; }

        public override Resources Resources => BaseContext.Resources;

        public override string PackageName => BaseContext.PackageName;

        public override Context ApplicationContext => BaseContext.ApplicationContext;

        public override ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            return BaseContext.GetSharedPreferences(name, mode);
        }

        public override Java.Lang.Object GetSystemService(string name)
        {
            return BaseContext.GetSystemService(name);
        }

        public override void StartActivity(Intent intent)
        {
            BaseContext.StartActivity(intent);
        }

        public override PM.Permission CheckSelfPermission(string permission)
        {
            return BaseContext.CheckSelfPermission(permission);
        }
    }

    /// <summary>
    /// The installed app's own context (Android's ContextImpl): one per process, shared by the
    /// application and its activities.
    /// </summary>
    sealed class PackageContext : Context
    {
        static readonly Lazy<PackageContext> instance = new Lazy<PackageContext>(() => new PackageContext());

        readonly Dictionary<string, SharedPreferences> preferences = new Dictionary<string, SharedPreferences>();
        readonly Dictionary<string, Java.Lang.Object> services = new Dictionary<string, Java.Lang.Object>();

        PackageContext()
        {
            Package = AppPackage.Load();
        }

        public static PackageContext Instance => instance.Value;

        internal AppPackage Package { get; }

        /// <summary>Permissions the user granted, by name.</summary>
        internal HashSet<string> Granted { get; } = new HashSet<string>();

        internal List<IComponentCallbacks> ComponentCallbacks { get; } = new List<IComponentCallbacks>();

        internal Context Application { get; set; }

        public override Resources Resources => Package.Resources;

        public override string PackageName => Package.Name;

        public override Context ApplicationContext => Application ?? this;

        public override ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            lock (preferences)
            {
                if (!preferences.TryGetValue(name, out SharedPreferences prefs))
                {
                    prefs = new SharedPreferences(name);
                    preferences.Add(name, prefs);
                }
                return prefs;
            }
        }

        public override Java.Lang.Object GetSystemService(string name)
        {
            lock (services)
            {
                if (!services.TryGetValue(name, out Java.Lang.Object service))
                {
                    service = name switch
                    {
                        WindowService => new Views.WindowManager(),
                        LocationService => new Locations.LocationManager(),
                        InputMethodService => new Views.InputMethods.InputMethodManager(),
                        _ => null,
                    };
                    services[name] = service;
                }
                return service;
            }
        }

        public override void StartActivity(Intent intent)
        {
            // No other app is installed: the started intent is what the user sees.
            Screen.Show("startActivity: " + intent);
        }

        public override PM.Permission CheckSelfPermission(string permission)
        {
            lock (Granted)
            {
                // In this stub only permissions the user allowed through RequestPermissions count
                // as granted, so even a normal permission such as INTERNET is denied. Android
                // grants normal permissions declared in the manifest at install.
                return Granted.Contains(permission) ? PM.Permission.Granted : PM.Permission.Denied;
            }
        }
    }

    public enum FileCreationMode
    {
        Private = 0,
    }

    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000,
    }

    public interface IComponentCallbacks : Runtime.IJavaObject
    {
        void OnConfigurationChanged(Configuration newConfig);

        void OnLowMemory();
    }

    public interface IComponentCallbacks2 : IComponentCallbacks
    {
        void OnTrimMemory([Runtime.GeneratedEnum] TrimMemory level);
    }

    public enum TrimMemory
    {
        Complete = 80,
        Moderate = 60,
        Background = 40,
        UiHidden = 20,
        RunningCritical = 15,
        RunningLow = 10,
        RunningModerate = 5,
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400,
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
    }
}
