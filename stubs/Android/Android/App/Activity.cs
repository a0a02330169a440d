// Stands in for Mono.Android's Android.App.Activity and Application: the app's screen and process.
// The Perform* members (stand-in only) are how the device drives them, calling the On* methods in
// Android's order; the base On* methods tell the application's registered lifecycle callbacks, and
// the application's memory calls its registered component callbacks.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Host;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public class Activity : ContextWrapper
    {
        Window window;

        public Activity()
            : base(PackageContext.Instance)
        {
        }

        public Application Application => PackageContext.Instance.Application as Application;

        public Window Window => window ??= new Window(this);

        public IWindowManager WindowManager => (IWindowManager)GetSystemService(WindowService);

        /// <summary>Stand-in only: between start and stop.</summary>
        public bool Started { get; private set; }

        /// <summary>Stand-in only: between resume and pause.</summary>
        public bool Resumed { get; private set; }

        public void SetContentView(View view)
        {
            Window.SetContentView(view);
        }

        public void RunOnUiThread(Action action)
        {
            // As on Android: at once on the main thread, else queued to it.
            if (Looper.MainLooper.IsCurrentThread)
            {
                action();
            }
            else
            {
                Looper.MainLooper.Post(action);
            }
        }

        /// <summary>
        /// In this stub nonRoot is ignored, true is always returned and pause and stop run at once.
        /// On Android, when nonRoot is false the task moves only if this activity is its root, and
        /// otherwise false is returned.
        /// </summary>
        public bool MoveTaskToBack(bool nonRoot)
        {
            Screen.Show("(the app went to the background)");
            PerformPause();
            PerformStop();
            return true;
        }

        public void Finish()
        {
            Looper.MainLooper.Post(() =>
            {
                if (Resumed)
                {
                    PerformPause();
                }
                // Here stop runs even when the activity is already stopped, as after
                // MoveTaskToBack, so OnStop can run twice in this stub. Android takes a stopped
                // activity straight to destroy.
                PerformStop();
                PerformDestroy();
            });
        }

        /// <summary>What the user is asked to allow, by permission; permissions asking the same are asked once.</summary>
        static readonly Dictionary<string, string> permissionGroups = new Dictionary<string, string>
        {
            [Manifest.Permission.AccessCoarseLocation] = "access this device's location",
            [Manifest.Permission.AccessFineLocation] = "access this device's location",
            [Manifest.Permission.ReadPhoneState] = "make and manage phone calls",
        };

        /// <summary>Asks the user for the permissions not yet granted, one question per group, then reports the results.</summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            var results = permissions.Select(CheckSelfPermission).ToArray();
            var groups = permissions.Where(p => CheckSelfPermission(p) != Permission.Granted)
                .GroupBy(p => permissionGroups.TryGetValue(p, out string group) ? group : "use " + p.Substring(p.LastIndexOf('.') + 1))
                .ToList();
            AskPermissions(permissions, requestCode, results, groups, 0);
        }

        void AskPermissions(string[] permissions, int requestCode, Permission[] results, List<IGrouping<string, string>> groups, int index)
        {
            if (index == groups.Count)
            {
                Looper.MainLooper.Post(() => PerformRequestPermissionsResult(requestCode, permissions, results));
                return;
            }
            Screen.Ask("Permission", $"Allow {AppLabel()} to {groups[index].Key}?", new[] { "Allow", "Deny" }, choice =>
            {
                foreach (string permission in groups[index])
                {
                    if (choice == 0)
                    {
                        lock (PackageContext.Instance.Granted)
                        {
                            PackageContext.Instance.Granted.Add(permission);
                        }
                    }
                    results[Array.IndexOf(permissions, permission)] = choice == 0 ? Permission.Granted : Permission.Denied;
                }
                AskPermissions(permissions, requestCode, results, groups, index + 1);
            });
        }

        string AppLabel()
        {
            int id = Resources.GetIdentifier("app_name", "string", PackageName);
            return id != 0 ? Resources.GetString(id) : PackageName;
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
            Application?.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));
        }

        protected virtual void OnStart()
        {
            Application?.Dispatch(c => c.OnActivityStarted(this));
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
            Application?.Dispatch(c => c.OnActivityResumed(this));
        }

        protected virtual void OnPause()
        {
            Application?.Dispatch(c => c.OnActivityPaused(this));
        }

        protected virtual void OnStop()
        {
            Application?.Dispatch(c => c.OnActivityStopped(this));
        }

        protected virtual void OnDestroy()
        {
            Application?.Dispatch(c => c.OnActivityDestroyed(this));
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        // Stand-in only: the device's calls.

        public void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }

        public void PerformStart()
        {
            OnStart();
            Started = true;
        }

        public void PerformRestart()
        {
            OnRestart();
            PerformStart();
        }

        public void PerformResume()
        {
            OnResume();
            Resumed = true;
        }

        public void PerformPause()
        {
            Resumed = false;
            OnPause();
        }

        public void PerformStop()
        {
            Started = false;
            OnStop();
        }

        public void PerformDestroy()
        {
            OnDestroy();
        }

        public void PerformBackPressed()
        {
            OnBackPressed();
        }

        public void PerformRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }

    public class Application : ContextWrapper
    {
        readonly List<IActivityLifecycleCallbacks> callbacks = new List<IActivityLifecycleCallbacks>();

        public Application()
            : base(PackageContext.Instance)
        {
            PackageContext.Instance.Application = this;
        }

        /// <summary>
        /// Both arguments are ignored in this stub. In Xamarin.Android this constructor wraps an
        /// existing Java object through its handle and ownership.
        /// </summary>
        public Application(IntPtr javaReference, JniHandleOwnership transfer)
            : this()
        {
        }

        /// <summary>The process's application context.</summary>
        public static Context Context => PackageContext.Instance.ApplicationContext;

        public virtual void OnCreate()
        {
        }

        public virtual void OnTerminate()
        {
        }

        /// <summary>Tells the registered component callbacks, as Android's Application does.</summary>
        public virtual void OnTrimMemory(TrimMemory level)
        {
            foreach (var callback in ComponentCallbacks().OfType<IComponentCallbacks2>())
            {
                callback.OnTrimMemory(level);
            }
        }

        public virtual void OnLowMemory()
        {
            foreach (var callback in ComponentCallbacks())
            {
                callback.OnLowMemory();
            }
        }

        static IComponentCallbacks[] ComponentCallbacks()
        {
            lock (PackageContext.Instance.ComponentCallbacks)
            {
                return PackageContext.Instance.ComponentCallbacks.ToArray();
            }
        }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            lock (callbacks)
            {
                callbacks.Add(callback);
            }
        }

        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            lock (callbacks)
            {
                callbacks.Remove(callback);
            }
        }

        internal void Dispatch(Action<IActivityLifecycleCallbacks> call)
        {
            IActivityLifecycleCallbacks[] registered;
            lock (callbacks)
            {
                registered = callbacks.ToArray();
            }
            foreach (var callback in registered)
            {
                call(callback);
            }
        }

        // Stand-in only: the device's calls.

        public void PerformCreate()
        {
            OnCreate();
        }

        /// <summary>The system runs low on memory while the app is in the foreground.</summary>
        public void PerformLowMemory()
        {
            OnTrimMemory(TrimMemory.RunningCritical);
            OnLowMemory();
        }

        public interface IActivityLifecycleCallbacks : IJavaObject
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);

            void OnActivityDestroyed(Activity activity);

            void OnActivityPaused(Activity activity);

            void OnActivityResumed(Activity activity);

            void OnActivitySaveInstanceState(Activity activity, Bundle outState);

            void OnActivityStarted(Activity activity);

            void OnActivityStopped(Activity activity);
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public string Theme { get; set; }

        public bool MainLauncher { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; }

        public SoftInput WindowSoftInputMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
    }
}
