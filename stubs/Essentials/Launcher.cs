// Stands in for Xamarin.Essentials Launcher and Share (Android build): each hands its request to
// the device as the intent Android would start.
using System;
using System.Threading.Tasks;
using Android.Content;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task OpenAsync(Uri uri)
        {
            // A null uri fails here with NullReferenceException, while Xamarin.Essentials throws
            // ArgumentNullException.
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri.OriginalString));
            intent.AddFlags(ActivityFlags.NewTask);
            Android.App.Application.Context.StartActivity(intent);
            return Task.CompletedTask;
        }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            var intent = new Intent().SetAction(Intent.ActionSend);
            intent.SetType("text/plain");
            intent.PutExtra(Intent.ExtraText, request.Text);
            var chooser = Intent.CreateChooser(intent, request.Title);
            chooser.AddFlags(ActivityFlags.NewTask);
            Android.App.Application.Context.StartActivity(chooser);
            return Task.CompletedTask;
        }
    }

    public class ShareRequestBase
    {
        public string Title { get; set; }
    }

    public class ShareTextRequest : ShareRequestBase
    {
        public string Text { get; set; }
    }
}
