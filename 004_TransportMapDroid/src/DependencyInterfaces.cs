/*
 * Android side of the shared utilities interface, registered through the assembly Dependency
 * attribute so shared Xamarin.Forms code can resolve it from DependencyService. It sorts the
 * display rotation into portrait or landscape, always reports no notch, and opens other apps
 * through intents. Opening a link and sharing both start from the activity that
 * CrossCurrentActivity currently tracks, which MainApplication keeps up to date.
 */
using System;
using Android.Content;
using Android.Net;
using Android.Runtime;
using Java.Lang;
using Xamarin.Forms;
using Plugin.CurrentActivity;
using Android.OS;
using TransportMap.Data;

[assembly: Dependency(typeof(TransportMap.Droid.DependencyInterfaces))]
namespace TransportMap.Droid
{
    public class DependencyInterfaces : Java.Lang.Object, IUtils
    {
        public DeviceOrientations GetOrientation()
        {
            var orientation = Android.App.Application.Context.GetSystemService (Context.WindowService).JavaCast<Android.Views.IWindowManager> ().DefaultDisplay.Rotation;

            // Only the two sideways rotations count as landscape. Rotation0 and the upside-down
            // Rotation180 both fall through to portrait.
            if (orientation == Android.Views.SurfaceOrientation.Rotation90 || orientation == Android.Views.SurfaceOrientation.Rotation270) {
                return DeviceOrientations.Landscape;
            }
            return DeviceOrientations.Portrait;
        }

        public bool IsNotch()
        {
            return false;
        }

        public void RateApp(string url)
        {
            // Only null falls back to the app's store link; an empty string is passed on to
            // Uri.Parse unchanged.
            if (url == null)
            {
                url = MapProperties.app_uri_droid;
            }
            var uri = Android.Net.Uri.Parse(url);
            var intent = new Intent(Intent.ActionView, uri);
            intent.AddFlags(ActivityFlags.NewTask);
            CrossCurrentActivity.Current.Activity.StartActivity(intent);
        }

        public void ShareApp()
        {
            try
            {
                var context = CrossCurrentActivity.Current.Activity;
                var title = context.Resources.GetString(Resource.String.share_app);
                Intent sendIntent = new Intent();
                sendIntent.SetAction(Intent.ActionSend);
                sendIntent.PutExtra(Intent.ExtraText, MapProperties.app_uri_droid);
                sendIntent.SetType("text/plain");
                sendIntent.AddFlags(ActivityFlags.NewTask);

                // The chooser wraps the plain-text send intent and uses the localized share_app
                // string as its title.
                Intent shareIntent = Intent.CreateChooser(sendIntent, title);
                shareIntent.AddFlags(ActivityFlags.NewTask);
                context.StartActivity(shareIntent);
            }
            catch (System.Exception ex)
            {
                // Failures such as a missing current activity are written to the console, so the
                // caller never sees an exception.
                System.Console.WriteLine(ex.ToString());
            }
        }
    }
}
