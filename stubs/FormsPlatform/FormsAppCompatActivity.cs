// Stands in for Xamarin.Forms.Platform.Android's FormsAppCompatActivity: the activity that shows
// a Forms application. LoadApplication shows its MainPage through the platform, which also takes
// the application's modal navigation; DisplayAlert and DisplayActionSheet requests are asked of
// the user on the device's screen; the application hears of start, sleep and resume.
using System.Linq;
using Android.Host;
using Android.OS;
using AndroidX.AppCompat.App;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AppCompatActivity
    {
        Application application;
        Platform platform;
        bool restarted;

        protected void LoadApplication(Application application)
        {
            this.application = application;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, OnAlertRequested);
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, OnActionSheetRequested);

            platform = new Platform(this);
            SetContentView(platform.View);
            application.NavigationProxy.Inner = platform;
            platform.SetPage(application.MainPage);
        }

        protected override void OnRestart()
        {
            base.OnRestart();
            restarted = true;
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (restarted)
            {
                application?.SendResume();
            }
            else
            {
                application?.SendStart();
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
            application?.SendSleep();
        }

        protected override void OnDestroy()
        {
            platform?.Dispose();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            base.OnDestroy();
        }

        /// <summary>An alert dialog: the accept button (if any), then the cancel button.</summary>
        void OnAlertRequested(Page sender, AlertArguments arguments)
        {
            string[] choices = new[] { arguments.Accept, arguments.Cancel }.Where(c => c != null).ToArray();
            Screen.Ask(arguments.Title, arguments.Message, choices, choice => arguments.SetResult(arguments.Accept != null && choice == 0));
        }

        /// <summary>A list dialog: the buttons, then the destruction and cancel buttons (if any).</summary>
        void OnActionSheetRequested(Page sender, ActionSheetArguments arguments)
        {
            string[] choices = arguments.Buttons.Concat(new[] { arguments.Destruction, arguments.Cancel }).Where(c => c != null).ToArray();
            Screen.Ask(arguments.Title, null, choices, choice => arguments.SetResult(choices[choice]));
        }
    }
}
