/*
 * Sets up the application and holds app-wide constants, preference keys and small helpers. The
 * constructor gives the trip hub client its app ID and type, then builds the XAML components and
 * the main page. The static Database property forwards to the AppItemDatabase singleton, so
 * AppItemDatabase.Init must run before any code reads it. The remaining helpers open a link, give
 * the current Unix time, capitalise text and name the running platform.
 */
using System;
using System.Linq;
using Dialogs;
using TransportMap.Data;
using TransportMap.Logger;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace TransportMap
{
    public partial class App : Application
    {
        /// <summary>
        /// Compared with the stored version preference in the AppItemDatabase constructor. Raising
        /// this number makes the bundled database be copied over the local file on the next launch.
        /// </summary>
        public static readonly int LOCAL_SRC_DB_VERSION = 700;
        public static readonly int MAP_ACTIONS_ALLOWED = 30;
        public static Color PrimaryColor { get; set; } = Color.FromHex("0288D1");
        public static readonly Color APP_COLOR_PRIMARY_DARK = Color.FromHex("A70000");

        public static readonly string PREF_IS_MAP_DOWNLOADED = "IS_MAP_DOWNLOADED";
        public static readonly string PREF_LANG = "lang";
        public static readonly string PREF_WAS_PURCHASED = "waspurchsed";

        public App ()
        {
            // The client is configured before InitializeComponent, so anything built from XAML or
            // from the main page already sees these settings.
            TripHubClient.AppID = MapProperties.APP_ID;
            TripHubClient.AppType = AppType.Transport;
            InitializeComponent();

            MainPage = new MainPage();
        }

        /// <summary>
        /// Throws rather than returning null when AppItemDatabase.Init has not run yet.
        /// </summary>
        public static AppItemDatabase Database => AppItemDatabase.Instance;

        #region Other
        public static void TryOpenUri(string uri)
        {
            string reformed = uri.StartsWith("http") ? uri : "http://" + uri;
            // The returned task is not awaited, so the method returns before the launch finishes.
            Launcher.OpenAsync(new Uri(reformed));
        }

        /// <summary>
        /// Seconds since the Unix epoch. AppItemDatabase.Result uses it to make its inserted keys
        /// differ.
        /// </summary>
        public static long TimeStamp => DateTimeOffset.Now.ToUnixTimeSeconds();

        public static string FormatTextiOS(string input)
        {
            switch (input)
            {
                case null: return null;
                case ""  : return "";
                // The first character is upper-cased and the rest lower-cased, e.g. "hELLO wORLD"
                // becomes "Hello world". Null and empty input are handled first because First()
                // throws on an empty string.
                default  : return input.First().ToString().ToUpper() + input.Substring(1).ToLower();
            }
        }
        /// <summary>
        /// Gives "Droid" on Android, the iOS platform name on iOS and an empty string elsewhere.
        /// </summary>
        public static string PlatformPrefix => Device.RuntimePlatform switch {
            Device.iOS     => Device.iOS,
            Device.Android => "Droid",
            _              => "",
        };
        #endregion
    }
}
