// Stands in for AndroidX.AppCompat.App.AppCompatActivity (Xamarin.AndroidX.AppCompat): an
// activity with the support library's theme and AndroidX's lifecycle, whose observers hear of
// start and resume after the activity, of pause and stop before it.
using AndroidX.Lifecycle;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity
    {
        readonly LifecycleRegistry lifecycle = new LifecycleRegistry();

        public AndroidX.Lifecycle.Lifecycle Lifecycle => lifecycle;

        protected override void OnStart()
        {
            base.OnStart();
            lifecycle.HandleLifecycleEvent(typeof(AndroidX.Lifecycle.Lifecycle.Event.OnStartAttribute));
        }

        protected override void OnResume()
        {
            base.OnResume();
            lifecycle.HandleLifecycleEvent(typeof(AndroidX.Lifecycle.Lifecycle.Event.OnResumeAttribute));
        }

        protected override void OnPause()
        {
            lifecycle.HandleLifecycleEvent(typeof(AndroidX.Lifecycle.Lifecycle.Event.OnPauseAttribute));
            base.OnPause();
        }

        protected override void OnStop()
        {
            lifecycle.HandleLifecycleEvent(typeof(AndroidX.Lifecycle.Lifecycle.Event.OnStopAttribute));
            base.OnStop();
        }
    }
}
