namespace TransportMap.Data
{
    public class MapProperties
    {
        /// <summary>
        /// Sent as the id query parameter to the update server, and as app_id with the feedback.
        /// </summary>
        public const int APP_ID = 29;

        public const double MAP_START_LAT = 51.11;
        public const double MAP_START_LON = 17.03;
        public const double MAP_START_ZOOM = 11.0;

        //Guide app url
        public const string app_uri_droid = "https://play.google.com/store/apps/details?id=com.example.transport.wroclaw";
        public const string app_uri_ios = "https://itunes.apple.com/us/app/id0000000000";

        //string for Mapbox SDK

        //Mapbox access token
        public const string access_token = "YOUR_MAPBOX_ACCESS_TOKEN";

        public const string mapbox_styleurl = "mapbox://styles/mapbox/streets-v9";
        /// <summary>
        /// These strings hold coordinates with the decimal point removed: "5111" is 51.11 and
        /// "1703" is 17.03, the same values as MAP_START_LAT and MAP_START_LON.
        /// </summary>
        public const string map_center_lat = "5111";
        public const string map_center_lng = "1703";
        public const string map_bounds = "10;16;5123;1680;5103;1715";

        //AdMob interstitial ad unit ids
        public const string addmob_interstitial_unit_id_droid = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID_ANDROID";
        public const string addmob_interstitial_unit_id_droid_debug = "ca-app-pub-3940256099942544/1033173712";

        public const string addmob_interstitial_unit_id_ios = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID_IOS";
        public const string addmob_interstitial_unit_id_ios_debug = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID_IOS_DEBUG";

        //In-App product ids
        public const string product_id = "com.example.transportmap.wroclaw.adsfree";

        //Ads offline
        public const string ads_offline_droid_guide_app_url = "https://play.google.com/store/apps/details?id=com.example.guide.wroclaw";
        public const string ads_offline_ios_guide_app_url = "https://itunes.apple.com/us/app/id0000000001";

        public const string MAP_SIZE = "80";
    }
}
