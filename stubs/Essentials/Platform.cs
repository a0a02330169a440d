// Stands in for Xamarin.Essentials.Platform (Android build): holds the activity permission
// requests are made from and hands the user's answers back to the waiting request.
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        static readonly Dictionary<int, TaskCompletionSource<Permission[]>> requests = new Dictionary<int, TaskCompletionSource<Permission[]>>();
        static int nextRequestCode = 1000;
        static Activity activity;

        public static void Init(Activity activity, Bundle bundle)
        {
            // Only this activity is kept. Xamarin.Essentials also registers activity lifecycle
            // callbacks and follows whichever activity comes to the front later.
            Platform.activity = activity;
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            TaskCompletionSource<Permission[]> request;
            lock (requests)
            {
                if (!requests.Remove(requestCode, out request))
                {
                    return;
                }
            }
            request.TrySetResult(grantResults);
        }

        internal static Activity CurrentActivity =>
            activity ?? throw new System.NullReferenceException("The current Activity can not be detected. Ensure that you have called Init in your Activity or Application class.");

        internal static Task<Permission[]> RequestPermissions(string[] permissions)
        {
            var request = new TaskCompletionSource<Permission[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            int requestCode;
            lock (requests)
            {
                requestCode = nextRequestCode++;
                requests.Add(requestCode, request);
            }
            CurrentActivity.RequestPermissions(permissions, requestCode);
            return request.Task;
        }
    }
}
