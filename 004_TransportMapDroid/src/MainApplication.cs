/*
 * Android application class that registers itself for activity lifecycle callbacks. As a result,
 * each created, started or resumed activity becomes CrossCurrentActivity.Current.Activity, which
 * NotifyStatic, the share and rate intents, and permission prompts depend on. The remaining
 * callbacks only write log lines.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Plugin.CurrentActivity;

namespace TransportMap.Droid
{
    [Application]
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks
    {
        /// <summary>
        /// Xamarin.Android needs this JNI handle constructor to create Application subclasses from
        /// the Java side.
        /// </summary>
        public MainApplication(System.IntPtr handle, JniHandleOwnership transer)
          : base(handle, transer)
        {
            Logger.Logger.Write("MainApplication()");
        }

        public override void OnCreate()
        {
            Logger.Logger.Write("MainApplication.OnCreate()>");
            base.OnCreate();
            // Callbacks are registered before CrossCurrentActivity is initialized, so every later
            // activity event updates the current activity.
            RegisterActivityLifecycleCallbacks(this);
            CrossCurrentActivity.Current.Init(this);
            Logger.Logger.Write("MainApplication.OnCreate()<");
        }

        public override void OnTerminate()
        {
            Logger.Logger.Write("MainApplication.OnTerminate()>");
            base.OnTerminate();
            // Removes the callback registration added in OnCreate.
            UnregisterActivityLifecycleCallbacks(this);
            Logger.Logger.Write("MainApplication.OnTerminate()<");
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            Logger.Logger.Write("MainApplication.OnActivityCreated()>");
            // The current activity is set on create, start and resume, so returning to an activity
            // makes it current again.
            CrossCurrentActivity.Current.Activity = activity;
            Logger.Logger.Write("MainApplication.OnActivityCreated()<");
        }

        public void OnActivityDestroyed(Activity activity)
        {
            Logger.Logger.Write("MainApplication.OnActivityDestroyed()");
        }

        public void OnActivityPaused(Activity activity)
        {
            Logger.Logger.Write("MainApplication.OnActivityPaused()");
        }

        public void OnActivityResumed(Activity activity)
        {
            Logger.Logger.Write("MainApplication.OnActivityResumed()>");
            CrossCurrentActivity.Current.Activity = activity;
            Logger.Logger.Write("MainApplication.OnActivityResumed()<");
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
            Logger.Logger.Write("MainApplication.OnActivitySaveInstanceState()");
        }

        public void OnActivityStarted(Activity activity)
        {
            Logger.Logger.Write("MainApplication.OnActivityStarted()>");
            CrossCurrentActivity.Current.Activity = activity;
            Logger.Logger.Write("MainApplication.OnActivityStarted()<");
        }

        public void OnActivityStopped(Activity activity)
        {
            Logger.Logger.Write("MainApplication.OnActivityStopped()");
        }
    }
}
