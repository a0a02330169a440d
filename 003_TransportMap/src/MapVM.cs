/*
 * Runs the transit map screen as one shared view model. Once the native map reports itself
 * initialized, it loads colors, layers, lines, stations, schedules and saved routes into the map.
 * It tracks the journey the user builds as a chain of at most four station-to-station ways, and it
 * resets layer opacity whenever the journey or the selection changes. Search text is debounced,
 * and it can also carry semicolon-separated commands that move the camera, toggle the GUI or run
 * embedded scripts. Purchase state, offline map download, database update checks and saved routes
 * are kept in application properties and preferences.
 */
using Dialogs;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Timers;
using TransportMap.Data;
using TransportMap.Logger;
using TransportMap.Map;
using TransportMap.Model;
using TransportMap.Scripting;
using TransportMap.Utils;
using TransportMap.Utils.Unicode;
using TransportMap.View;
using Xamarin.Forms;

namespace TransportMap
{
    /// <summary>
    /// Map-screen state shared by the whole app. The private constructor makes Instance the only
    /// way to get one, so every page binds to the same Ways, selection and timers.
    /// </summary>
    public class MapVM : BaseVM, INotifyPropertyChanged
    {
        #region Loading
        /// <summary>
        /// Percentage reported by the platform side, 0 to 100. It forms one half of the combined
        /// startup progress bar.
        /// </summary>
        private int nativeInitialLoadingProgress = 0;

        /// <summary>
        /// Percentage reported by Load, 0 to 100. It forms the other half of the combined startup
        /// progress bar.
        /// </summary>
        private int sharedInitialLoadingProgress = 0;

        /// <summary>
        /// When true, ParseActions runs every semicolon-separated command in the search text. Only
        /// the exact "enable_terminal;go;" and "disable_terminal;go;" inputs change it.
        /// </summary>
        private bool terminalMode = false;

        public Pages CurrentPage { get; set; }

        /// <summary>
        /// Replaced through SetLocationManager. It may be null, in which case the location calls
        /// below do nothing.
        /// </summary>
        private ILocation locationManager;

        private IMapboxMethods mapboxMethods;

        private TransportMap.Map.LayerManager layerManager;

        /// <summary>
        /// Created on first access and bound to Mapbox, so the first read also resolves the native
        /// map service.
        /// </summary>
        public TransportMap.Map.LayerManager LayerManager => layerManager ?? (layerManager = new TransportMap.Map.LayerManager(Mapbox));

        /// <summary>
        /// Resolved once from DependencyService and cached. Each platform must register an
        /// IMapboxMethods implementation before the map is used.
        /// </summary>
        public IMapboxMethods Mapbox => mapboxMethods ?? (mapboxMethods = DependencyService.Get<IMapboxMethods>());

        public INavigation Navigation { get; set; }

        /// <summary>
        /// Set through SetNotifier. Several terminal and route paths call it without a null check.
        /// </summary>
        public INotify NotificationManager { get; private set; }

        /// <summary>
        /// Set through SetPreferenceManager, which also restores the persisted map-download flag.
        /// </summary>
        public IPreferences PreferenceManager { get; private set; }
        #endregion

        private bool isBusy = false;

        /// <summary>
        /// Height of the display notch in dp, supplied by the platform for layout bindings.
        /// </summary>
        private int notchHeightInDp = 0;

        /// <summary>
        /// Height of the on-screen navigation bar in dp, supplied by the platform for layout
        /// bindings.
        /// </summary>
        private int softButtonsBarHeightInDp = 0;

        /// <summary>
        /// Public bounds fields. ScaleTo and SetMapBordersVisible declare locals with the same
        /// names, so those methods never write these fields.
        /// </summary>
        public double northLatitude = 0, eastLongitude = 0, southLatitude = 0, westLongitude = 0;

        /// <summary>
        /// Clamps values above 100 only; a negative value passes through to the average unchanged.
        /// </summary>
        public void SetNativeLoadingProgress(int value)
        {
            nativeInitialLoadingProgress = value;
            if (nativeInitialLoadingProgress > 100)
                nativeInitialLoadingProgress = 100;
            UpdateInitialLoadingProgress();
        }

        public void SetSharedLoadingProgress(int value)
        {
            sharedInitialLoadingProgress = value;
            if (sharedInitialLoadingProgress > 100)
                sharedInitialLoadingProgress = 100;
            UpdateInitialLoadingProgress();
        }

        /// <summary>
        /// Each source counts for half of the bar. Example: native 100 and shared 39 give 50 + 19.5
        /// = 69.5, and Math.Round's default banker's rounding turns that into 70. Because the label
        /// argument is omitted, LabelProgress is cleared as well.
        /// </summary>
        private void UpdateInitialLoadingProgress()
        {
            SetProgress((int)Math.Round((0.5 * nativeInitialLoadingProgress) + (0.5 * sharedInitialLoadingProgress)));
        }

        private static MapVM instance = null;

        /// <summary>
        /// Created on first access. The constructor also hooks connectivity events, so they stay
        /// subscribed for the life of the process.
        /// </summary>
        public static MapVM Instance => instance ?? (instance = new MapVM());

        /// <summary>
        /// Builds the TLineFeature and TPointFeature lists that are pushed into named map sources.
        /// </summary>
        public FeatureProvider FeatureProvider { get; } = new FeatureProvider();

        /// <summary>
        /// Station layers that can answer a tap, in plain and "-sel" variants. GetClickableLayers
        /// trims this list to the layers visible at the current zoom.
        /// </summary>
        private readonly List<string> clickableLayers = new List<string>
        {
            "l-station-sec","l-station-hl", "l-station-b", "l-station-funicable", "l-station-m", "l-station-m-transit", "l-station-m-transit-2", "l-station-m-last", "l-station-r", "l-station-r-last", "l-station-w", "l-label-station-m-last", "l-label-station-r-last",
            "l-station-b-sel", "l-station-funicable-sel", "l-station-m-sel", "l-station-m-transit-sel", "l-station-m-transit-2-sel", "l-station-m-last-sel", "l-station-r-sel", "l-station-r-last-sel", "l-station-w-sel", "l-label-station-r-last-sel", "l-label-station-m-last-sel"
        };

        /// <summary>
        /// Ordered journey legs. AddStation keeps the count at four or fewer, and
        /// LoadStationsAcrossAsync assigns letters to their endpoints in this order.
        /// </summary>
        public ObservableCollection<TransportWay> Ways { get; } = new ObservableCollection<TransportWay>();

        private bool isGUIVisible = true;

        /// <summary>
        /// Always replaced with a new list rather than changed in place, so a bound view sees a new
        /// reference whenever the results change.
        /// </summary>
        private List<TransportLine> lineSearchResults = new List<TransportLine>();

        private List<TransportStation> stationSearchResults = new List<TransportStation>();

        /// <summary>
        /// Starts with the localized search hint. The run= countdown overwrites it for a while and
        /// then restores it.
        /// </summary>
        private string searchPlaceholder = GetSearchBarPlaceholder();

        /// <summary>
        /// Camera target used by move_to_target. Terminal commands change it with target_duration,
        /// target_lat, target_lon and target_zoom; the duration starts at 3.
        /// </summary>
        private double targetDuration = 3, targetLat = MapProperties.MAP_START_LAT, targetLon = MapProperties.MAP_START_LON, targetZoom = MapProperties.MAP_START_ZOOM;

        /// <summary>
        /// Saved routes, newest first. LoadRoutes fills it once, and the save and remove methods
        /// keep it in step with application properties.
        /// </summary>
        public ObservableCollection<TransportRoute> RoutesList { get; } = new ObservableCollection<TransportRoute>();

        private MapVM()
        {
            // The singleton listens for connectivity changes for as long as the process runs.
            CrossConnectivity.Current.ConnectivityChanged += ConnectionChanged;
        }

        public FeedbackManager FeedbackManager { get; set; }

        /// <summary>
        /// Reports a completed user action to FeedbackManager, if one has been assigned.
        /// </summary>
        private void ActionDone()
        {
            FeedbackManager?.DoAction();
        }

        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                SetProperty(ref isBusy, value);
            }
        }

        public int NotchHeightInDp
        {
            get { return notchHeightInDp; }
            set
            {
                SetProperty(ref notchHeightInDp, value);
            }
        }

        public int SoftButtonsBarHeightInDp
        {
            get { return softButtonsBarHeightInDp; }
            set
            {
                SetProperty(ref softButtonsBarHeightInDp, value);
            }
        }

        /// <summary>
        /// Swaps in a new location provider. A null argument is accepted and turns ShowLocation,
        /// StartLocation and StopLocation into no-ops.
        /// </summary>
        public void SetLocationManager(ILocation locationManager)
        {
            if (this.locationManager != null)
            {
                this.locationManager = null;
            }
            this.locationManager = locationManager;
        }

        public void SetNotifier(INotify notificationManager)
        {
            if (NotificationManager != null)
            {
                NotificationManager = null;
            }
            NotificationManager = notificationManager;
        }

        /// <summary>
        /// Assigning IsMapDownloaded through its setter here also updates download-button
        /// visibility from the stored flag. A null manager leaves both values as they were.
        /// </summary>
        public void SetPreferenceManager(IPreferences preferenceManager)
        {
            if (PreferenceManager != null)
            {
                PreferenceManager = null;
            }
            PreferenceManager = preferenceManager;
            if (PreferenceManager != null)
            {
                IsMapDownloaded = PreferenceManager.GetBool(App.PREF_IS_MAP_DOWNLOADED, false);
            }
        }

        private void ConnectionChanged(object sender, Plugin.Connectivity.Abstractions.ConnectivityChangedEventArgs e)
        {
        }

        public List<TransportLine> LineSearchResults
        {
            get => lineSearchResults;
            set
            {
                SetProperty(ref lineSearchResults, value);
            }
        }

        public List<TransportStation> StationSearchResults
        {
            get => stationSearchResults;
            set
            {
                SetProperty(ref stationSearchResults, value);
            }
        }

        /// <summary>
        /// Filled by SelectStation with the lines through a tapped non-main station.
        /// </summary>
        private List<TransportLine> highlightedLines;

        public List<TransportLine> HighlightedLines
        {
            get => highlightedLines;
            set
            {
                SetProperty(ref highlightedLines, value);
            }
        }

        private bool isLocationEnabled;

        public bool IsLocationEnabled
        {
            get => isLocationEnabled;
            set
            {
                SetProperty(ref isLocationEnabled, value);
            }
        }

        private bool isMapDisabled = false;

        public bool IsMapDisabled
        {
            get => isMapDisabled;
            set
            {
                SetProperty(ref isMapDisabled, value);
            }
        }

        /// <summary>
        /// Remembers that a download was asked for while a purchase was still needed, so Purchase
        /// can resume AcceptDownload once buying succeeds.
        /// </summary>
        public bool IsMapDownloadRequested { get; set; } = false;

        private bool isMapInitialized = false;

        /// <summary>
        /// Acts only when the value actually changes. The first false-to-true change starts Load.
        /// Every change, including true to false, re-runs the purchase check and, when online, the
        /// database update check. SetMapUninitialized writes the field directly so that a later
        /// true triggers Load again.
        /// </summary>
        public bool IsMapInitialized
        {
            get => isMapInitialized;
            set
            {
                // Read before SetProperty changes the field, so Load runs only when leaving the
                // uninitialized state.
                bool wasInitialized = isMapInitialized;
                if (isMapInitialized != value)
                {
                    if (!wasInitialized)
                    {
                        // Load is async void. It keeps running in the background while the
                        // purchase and update checks below start.
                        Load();
                    }
                    SetProperty(ref isMapInitialized, value);
                    bool offline = !CrossConnectivity.Current.IsConnected;
                    // Android asks the billing service directly; iOS uses the purchase flag cached
                    // in application properties.
                    if (Device.RuntimePlatform == "Android")
                    {
                        CheckPurchases(offline);
                    }
                    if (Device.RuntimePlatform == "iOS")
                    {
                        NeedToPurchase = IsNeedToPurchaseLocally();
                    }
                    // The remote version query needs a connection, so offline starts skip it until
                    // the next change of IsMapInitialized.
                    if (!offline)
                    {
                        CheckForDatabaseUpdates();
                    }
                }
            }
        }

        /// <summary>
        /// Computed from Ways and raising no notification of its own, so every method that edits
        /// Ways raises "IsWaysNotEmpty" by hand.
        /// </summary>
        public bool IsWaysNotEmpty
        {
            get
            {
                return Ways.Count > 0;
            }
        }

        public bool IsGUIVisible
        {
            get => isGUIVisible;
            set
            {
                SetProperty(ref isGUIVisible, value);
            }
        }

        private string labelProgress;

        /// <summary>
        /// While the GUI is hidden, new labels are dropped rather than queued; the old value stays
        /// until the GUI is shown and a new one arrives.
        /// </summary>
        public string LabelProgress
        {
            get => labelProgress;
            set
            {
                if (IsGUIVisible)
                {
                    SetProperty(ref labelProgress, value);
                }
            }
        }

        private int loadingProgress;

        /// <summary>
        /// Also ignored while the GUI is hidden. StartLoadingTimer reads this value back, so its
        /// ticks stall at the last value that was accepted.
        /// </summary>
        public int LoadingProgress
        {
            get => loadingProgress;
            set
            {
                if (IsGUIVisible)
                {
                    SetProperty(ref loadingProgress, value);
                }
            }
        }

        public string SearchPlaceholder
        {
            get => searchPlaceholder;
            set
            {
                SetProperty(ref searchPlaceholder, value);
            }
        }

        private string searchText;

        /// <summary>
        /// Stores the text without raising a change notification, then starts the debounced search
        /// and command parsing. ParseActions may set this property to empty again, which re-enters
        /// here with empty text and only clears the results.
        /// </summary>
        public string SearchText
        {
            get => searchText;
            set
            {
                searchText = value;
                Search();
                ParseActions(searchText);
            }
        }

        private SelectedObject selected;

        /// <summary>
        /// Assignment goes through SelectObject. That method sets the backing field and raises
        /// "Selected" itself after the map sources load.
        /// </summary>
        public SelectedObject Selected
        {
            get => selected;
            set
            {
                SelectObject(value);
            }
        }

        private Point userLocation;

        public Point UserLocation
        {
            get => userLocation;
            set
            {
                SetProperty(ref userLocation, value);
            }
        }

        /// <summary>
        /// System.Timers timer, so Elapsed runs on a thread-pool thread. It animates progress
        /// during the journey line queries.
        /// </summary>
        private Timer loadingTimer;

        /// <summary>
        /// Debounce timer for Search. It is created once and restarted on every keystroke.
        /// </summary>
        private Timer searchTimer;

        /// <summary>
        /// Last zoom the native map reported; 0 until the first report. Layer visibility checks and
        /// SetCenter calls that keep the current zoom both read it.
        /// </summary>
        private double nativeZoom = 0;

        private Command currentWayChangedCommand;

        /// <summary>
        /// The command parameter is cast with "as", so anything that is not a TransportWay arrives
        /// as null and CurrentWayChanged ignores it.
        /// </summary>
        public Command CurrentWayChangedCommand => currentWayChangedCommand ?? (currentWayChangedCommand = new Command((object o) => CurrentWayChanged(o as TransportWay)));

        private Command removeWayCommand;

        /// <summary>
        /// RemoveWay casts its argument directly, so anything other than a TransportWay throws.
        /// </summary>
        public Command RemoveWayCommand => removeWayCommand ?? (removeWayCommand = new Command((object o) => RemoveWay(o)));

        /// <summary>
        /// A complete way clears any line selection and fits both ends. A way with only a start
        /// fits that single station, which gives zero-span bounds centred on it. A way with only
        /// StationB set is ignored.
        /// </summary>
        public void CurrentWayChanged(TransportWay way)
        {
            if (way != null)
            {
                if (way.StationA != null && way.StationB != null)
                {
                    if (Selected != null)
                    {
                        Selected = null;
                    }
                    ScaleTo(new List<TransportStation>
                    {
                        way.StationA,
                        way.StationB
                    });
                }
                else if (way.StationA != null)
                {
                    ScaleTo(new List<TransportStation> { way.StationA });
                }
            }
        }

        /// <summary>
        /// Returns a new list; the layer list itself is never trimmed.
        /// </summary>
        public List<string> GetClickableLayers()
        {
            return clickableLayers.FindAll((string layer) => LayerManager.IsLayerVisible(layer, nativeZoom));
        }

        public void MapClicked(List<ClickResult> features)
        {
            if (features == null || features.Count == 0)
                return;
            features.ForEach(delegate (ClickResult f)
            {
                if (f.FeatureType == "station")
                {
                    f.Priority = 3;
                }
                if (f.FeatureType == "line")
                {
                    f.Priority = 5;
                }
            });
            features.Sort((ClickResult x, ClickResult y) => x.Priority.CompareTo(y.Priority));
            if (features[0].Priority == 3 || features[0].Priority == 4)
            {
                // The returned Task is not awaited, so MapClicked returns before the journey and
                // map sources are updated.
                SelectStation(features[0].StationID);
            }
        }

        /// <summary>
        /// Caches the zoom only when it changes; nothing else is triggered here.
        /// </summary>
        public void OnNativeZoomChanged(double zoom)
        {
            if (nativeZoom == zoom)
                return;
            nativeZoom = zoom;
        }

        /// <summary>
        /// Empty text clears the results at once. It does not stop a pending timer, but that tick
        /// sees blank text and clears the results too. Non-empty text restarts a 500 ms countdown,
        /// so only the pause after the last keystroke runs a query. The handler reads searchText
        /// when it fires, so it always uses the newest text.
        /// </summary>
        public void Search()
        {
            if (string.IsNullOrEmpty(searchText))
            {
                LineSearchResults = new List<TransportLine>();
                StationSearchResults = new List<TransportStation>();
            }
            else
            {
                if (searchTimer == null)
                {
                    searchTimer = new Timer
                    {
                        Interval = 500
                    };
                    searchTimer.Elapsed += async delegate
                    {
                        // Stopping here makes the auto-resetting timer fire once per restart.
                        searchTimer?.Stop();
                        if (string.IsNullOrWhiteSpace(searchText))
                        {
                            LineSearchResults = new List<TransportLine>();
                            StationSearchResults = new List<TransportStation>();
                        }
                        else
                        {
                            List<TransportLine> lines = await App.Database.GetLinesAsync();
                            // Matches the transliterated, upper-cased query as a substring of
                            // SimplifiedName. Results sort by type order, then name length, then
                            // name, so within one type "7" comes before "17".
                            LineSearchResults = (from x in lines.FindAll((TransportLine x) => x.SimplifiedName.IndexOf(searchText.Translit().ToUpper()) >= 0)
                                                 orderby x.TypeOrder, x.Name.Length, x.Name
                                                 select x).ToList();
                            List<TransportStation> stations = await App.Database.GetMainStationsAsync();
                            // Only main stations are searched. Stations sharing a Name collapse to
                            // the first one found, and the rest sort alphabetically.
                            StationSearchResults = (from x in (from x in stations.FindAll((TransportStation x) => x.SimplifiedName.IndexOf(searchText.Translit().ToUpper()) >= 0)
                                                               select x).DistinctBy((TransportStation x) => x.Name)
                                                    orderby x.Name
                                                    select x).ToList();
                        }
                    };
                }
                else
                {
                    searchTimer?.Stop();
                }
                searchTimer?.Start();
            }
        }

        /// <summary>
        /// Acts only on input whose lower-cased form ends in "go;". Example: "zoom=14;go;" splits
        /// into "zoom=14", "go" and an empty string; only the first matches a command. Outside
        /// terminal mode, any other text ending in "go;" is just cleared. Each action is awaited in
        /// turn, so wait= really delays the actions after it.
        /// </summary>
        public async void ParseActions(string actions)
        {
            if (!string.IsNullOrEmpty(actions) && Regex.Match(actions.ToLower(), "go;$").Success)
            {
                // A pending search for the command text would be pointless, so it is cancelled
                // before the keyboard is hidden.
                searchTimer?.Stop();
                DependencyService.Get<IKeyboardHelper>().HideKeyboard();
                if (actions.ToLower().Equals("enable_terminal;go;"))
                {
                    terminalMode = true;
                    NotificationManager.Notify("Terminal enabled");
                }
                else if (actions.ToLower().Equals("disable_terminal;go;"))
                {
                    terminalMode = false;
                    NotificationManager.Notify("Terminal disabled");
                }
                else if (terminalMode)
                {
                    string[] actionList = actions.Split(';');
                    foreach (string action in actionList)
                    {
                        await ParseAction(action);
                    }
                }
                // Clearing through the setter re-enters Search and ParseActions with empty text;
                // the setter raises no notification, so it is raised here.
                SearchText = string.Empty;
                OnPropertyChanged("SearchText");
            }
        }

        /// <summary>
        /// Localized search hint, also used to restore the placeholder after the run= countdown.
        /// </summary>
        private static string GetSearchBarPlaceholder()
        {
            return VResources.Get("search_line");
        }

        /// <summary>
        /// Text starting with '#' is skipped, which lets script files hold comment actions. Every
        /// action is lower-cased and tested against the patterns in a fixed order, and the first
        /// match wins. Number patterns accept only digits and dots, so "target_lon=-3" matches
        /// nothing and is ignored. Captured text such as labels or layer names also ends up
        /// lower-cased.
        /// </summary>
        private async Task ParseAction(string action)
        {
            if (string.IsNullOrEmpty(action) || action.ToLower()[0] != '#')
            {
                if (ScriptParser.TryParse(action.ToLower(), "target_duration\\=([0-9.]+)", out double newTargetDuration))
                {
                    targetDuration = newTargetDuration;
                }
                else if (ScriptParser.TryParse(action.ToLower(), "target_lon\\=([0-9.]+)", out double newTargetLon))
                {
                    targetLon = newTargetLon;
                }
                else if (ScriptParser.TryParse(action.ToLower(), "target_lat\\=([0-9.]+)", out double newTargetLat))
                {
                    targetLat = newTargetLat;
                }
                else if (ScriptParser.TryParse(action.ToLower(), "target_zoom\\=([0-9.]+)", out double newTargetZoom))
                {
                    targetZoom = newTargetZoom;
                }
                else if (ScriptParser.TryParse(action.ToLower(), "(?:zoom\\=|z\\=)([0-9.]+)", out double zoom))
                {
                    Mapbox.SetMapViewZoom(zoom);
                }
                else if (ScriptParser.TryParse(action.ToLower(), "wait\\=([0-9.]+)", out double seconds))
                {
                    // Seconds may be fractional: "wait=1.5" delays 1500 ms before the next action.
                    await Task.Delay((int)(seconds * 1000));
                }
                else if (ScriptParser.TryParse(action.ToLower(), "progress_label\\=(.+)", out string label))
                {
                    LabelProgress = label;
                }
                else if (ScriptParser.TryParse(action.ToLower(), "progress\\=([0-9]+)", out int progress))
                {
                    // Goes through the LoadingProgress setter, so it has no effect while hide_gui
                    // is in force.
                    LoadingProgress = progress;
                }
                else if (ScriptParser.TryParse(action.ToLower(), "hide_layer\\=(.+)", out string layer))
                {
                    Mapbox.HideLayers(new string[] { layer });
                    NotificationManager.Notify(string.Format("Layer {0} has beed hidden", layer));
                }
                else if (action.ToLower() == "hide_gui")
                {
                    IsGUIVisible = false;
                }
                else if (action.ToLower() == "move_to_target")
                {
                    Mapbox.MoveTo(targetLat, targetLon, targetZoom, targetDuration);
                }
                else if (action.ToLower() == "show_gui")
                {
                    IsGUIVisible = true;
                }
                else if (ScriptParser.TryParse(action.ToLower(), "move_to_station\\=(.+)", out string moveStationName))
                {
                    // Picks the first main station whose lower-cased simplified name contains the
                    // text, and keeps the current zoom.
                    TransportStation station = (await App.Database.GetStationsAsync()).Find((TransportStation x) => x.Main == 1 && x.SimplifiedName.ToLower().Contains(moveStationName));
                    if (station != null)
                    {
                        Mapbox.SetCenter(station.Lat, station.Lon, nativeZoom);
                    }
                }
                else if (ScriptParser.TryParse(action.ToLower(), "zoom_to_station\\=(.+)", out string zoomStationName))
                {
                    // Same lookup as move_to_station, but it always centres at zoom 16.
                    TransportStation station = (await App.Database.GetStationsAsync()).Find((TransportStation x) => x.Main == 1 && x.SimplifiedName.ToLower().Contains(zoomStationName));
                    if (station != null)
                    {
                        Mapbox.SetCenter(station.Lat, station.Lon, 16.0);
                    }
                }
                else if (ScriptParser.TryParse(action.ToLower(), "select_station\\=(.+)", out string selectStationName))
                {
                    // Runs the same path as a map tap, so the station joins the journey.
                    TransportStation station = (await App.Database.GetStationsAsync()).Find((TransportStation x) => x.Main == 1 && x.SimplifiedName.ToLower().Contains(selectStationName));
                    if (station != null)
                    {
                        await SelectStation(station.StationID);
                    }
                }
                else if (action.ToLower() == "show_last_way")
                {
                    // Fits the camera only when the last way has both ends; a half-built way is
                    // ignored.
                    if (Ways.Count > 0)
                    {
                        TransportWay transportWay = Ways.Last();
                        if (transportWay.StationA != null && transportWay.StationB != null)
                        {
                            ScaleTo(new List<TransportStation>
                            {
                                transportWay.StationA,
                                transportWay.StationB
                            });
                        }
                    }
                }
                else if (ScriptParser.TryParse(action.ToLower(), "run\\=(.+)", out string scriptName))
                {
                    // Clears the command from the search bar first; the placeholder then counts
                    // down about five seconds, and the script starts roughly seven seconds after
                    // the command.
                    SearchText = string.Empty;
                    OnPropertyChanged("SearchText");
                    await Task.Delay(1000);
                    SearchPlaceholder = "Script will start in 5";
                    await Task.Delay(1000);
                    SearchPlaceholder = "Script will start in 4";
                    await Task.Delay(1000);
                    SearchPlaceholder = "Script will start in 3";
                    await Task.Delay(1000);
                    SearchPlaceholder = "Script will start in 2";
                    await Task.Delay(1000);
                    SearchPlaceholder = "Script will start in 1";
                    await Task.Delay(1000);
                    SearchPlaceholder = GetSearchBarPlaceholder();
                    await Task.Delay(1000);
                    // The lower-cased name is appended to the script namespace. Manifest resource
                    // lookup is case-sensitive, so scripts must be embedded under lower-case
                    // names.
                    string resource = "TransportMap.Assets.Scripts." + scriptName;
                    Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resource);
                    if (stream == null)
                    {
                        NotificationManager.Notify(string.Format("Script {0} not found!", scriptName), null, 6000);
                    }
                    else
                    {
                        using (StreamReader streamReader = new StreamReader(stream))
                        {
                            // Splits on ';' and trims each piece, skipping blank pieces. Each
                            // action runs through ParseAction, so a script can start another
                            // script with run=.
                            string[] actions = streamReader.ReadToEnd().Split(';');
                            foreach (string scriptAction in actions)
                            {
                                if (!string.IsNullOrWhiteSpace(scriptAction.Trim()))
                                {
                                    await ParseAction(scriptAction.Trim());
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Null clears both highlights and hides the schedule button. A line hides the station
        /// highlight and loads the line; a station hides the line highlight and loads the station.
        /// The backing field is set before the await, so code that reads Selected during loading
        /// already sees the new value. Other value types change nothing but still reset opacity and
        /// raise the notification.
        /// </summary>
        public async void SelectObject(SelectedObject selectedObject)
        {
            if (selectedObject == null || selectedObject.Value == null)
            {
                selected = null;
                LayerManager.HideSelectedLine();
                LayerManager.HideSelectedStation();
                IsScheduleButtonVisible = false;
            }
            else if (selectedObject.Value is TransportLine)
            {
                TransportLine line = selectedObject.Value as TransportLine;
                LayerManager.HideSelectedStation();
                selected = selectedObject;
                await LoadSelectedLine(line, selected.Focus);
                IsScheduleButtonVisible = true;
            }
            else if (selectedObject.Value is TransportStation)
            {
                TransportStation station = selectedObject.Value as TransportStation;
                LayerManager.HideSelectedLine();
                selected = selectedObject;
                await LoadSelectedStation(station);
                IsScheduleButtonVisible = false;
            }
            // UpdateOpacity reads Selected, so a line selection fades the rest of the network and
            // clearing it restores full opacity.
            UpdateOpacity();
            OnPropertyChanged("Selected");
            ActionDone();
        }

        /// <summary>
        /// Removing a middle way does not reconnect its neighbours. Endpoint letters are recomputed
        /// from whatever ways remain.
        /// </summary>
        public async void RemoveWay(object way)
        {
            Ways.Remove((TransportWay)way);
            // Line sources are rebuilt before opacity is reset and station markers last, the same
            // order SelectStation uses.
            await LoadLinesAcrossAsync();
            UpdateOpacity();
            await LoadStationsAcrossAsync();
            OnPropertyChanged("IsRoutesListButtonVisible");
            OnPropertyChanged("IsWaysNotEmpty");
            ActionDone();
        }

        /// <summary>
        /// Keeps the current zoom, which is still 0 when Load calls this before the map has
        /// reported one.
        /// </summary>
        public void ScaleToStart()
        {
            Mapbox.SetCenter(MapProperties.MAP_START_LAT, MapProperties.MAP_START_LON, nativeZoom);
        }

        /// <summary>
        /// Bypasses the setter, so no notification is raised and no checks run; the next true
        /// assignment counts as a change and reloads.
        /// </summary>
        public void SetMapUninitialized()
        {
            isMapInitialized = false;
        }

        /// <summary>
        /// Omitting the message clears LabelProgress, because null is written through its setter.
        /// </summary>
        public void SetProgress(int progress, string message = null)
        {
            LoadingProgress = progress;
            LabelProgress = message;
        }

        public void ShowLocation()
        {
            locationManager?.ShowLocation();
        }

        public void StartLocation()
        {
            locationManager?.StartLocation();
        }

        public void StopLocation()
        {
            locationManager?.StopLocation();
        }

        /// <summary>
        /// Fields 2 to 5 of the semicolon list are divided by 100 to get north, east, south and
        /// west in degrees; a field of "1234" would give 12.34. The first two fields are not read.
        /// </summary>
        private void SetMapBordersVisible()
        {
            string[] latlon = "10;16;5123;1680;5103;1715".Split(';');
            double northLatitude = double.Parse(latlon[2], CultureInfo.InvariantCulture) / 100.0;
            double eastLongitude = double.Parse(latlon[3], CultureInfo.InvariantCulture) / 100.0;
            double southLatitude = double.Parse(latlon[4], CultureInfo.InvariantCulture) / 100.0;
            double westLongitude = double.Parse(latlon[5], CultureInfo.InvariantCulture) / 100.0;
            // A closed rectangle of five points, the first repeated at the end. Longitudes are
            // passed before latitudes, the same order TPointFeature receives in
            // LoadSelectedStation.
            List<TLineFeature> border = new List<TLineFeature>
            {
                new TLineFeature(0, new double[]
                {
                    westLongitude,
                    westLongitude,
                    eastLongitude,
                    eastLongitude,
                    westLongitude
                }, new double[]
                {
                    northLatitude,
                    southLatitude,
                    southLatitude,
                    northLatitude,
                    northLatitude
                })
            };
            Mapbox.SetLineFeatureSource(border, "s-map-border");
        }

        /// <summary>
        /// Every listed layer starts at full opacity on each call, so removing the last way or
        /// clearing a selection restores them. With any ways, base lines and station labels fade to
        /// FADED_OPACITY, while station markers and line labels fade to FADED_OPACITY_STATIONS,
        /// leaving the "-hl" journey layers opaque. A selected line then also fades the highlighted
        /// layers. That pass runs second, so it wins for layers both passes match.
        /// </summary>
        public void UpdateOpacity()
        {
            string[] layers = new string[] { "l-line-w", "l-line-b", "l-line-b-dash", "l-line-r", "l-line-r-dash", "l-line-m", "l-line-w-hl", "l-line-b-hl", "l-line-b-dash-hl", "l-line-r-hl",
                    "l-line-r-dash-hl", "l-line-m-hl", "l-label-station-b", "l-label-station-m", "l-label-station-m-last", "l-label-station-m-transit", "l-label-station-r",
                    "l-label-station-r-last", "l-i-station-r", "l-i-station-r-sec", "l-station-b", "l-station-m", "l-station-m-last", "l-station-m-transit", "l-station-m-transit-2",
                    "l-station-r", "l-station-r-last", "l-station-w", "l-station-sec", "l-line-label","l-line-label-12","l-line-label-13",
                    "l-line-label-14","l-line-label-15","l-line-label-16", "l-line-label-hl","l-line-label-12-hl","l-line-label-13-hl",
                    "l-line-label-14-hl","l-line-label-15-hl","l-line-label-16-hl"};
            float[] defaultOpacities = new float[layers.Length];
            for (int i = 0; i < defaultOpacities.Length; i++)
            {
                defaultOpacities[i] = 1f;
            }
            for (int i = 0; i < defaultOpacities.Length; i++)
            {
                if (Ways.Count > 0)
                {
                    switch (layers[i])
                    {
                        case "l-line-w":
                        case "l-line-b":
                        case "l-line-b-dash":
                        case "l-line-r":
                        case "l-line-r-dash":
                        case "l-line-m":
                        case "l-label-station-b":
                        case "l-label-station-m":
                        case "l-label-station-m-last":
                        case "l-label-station-m-transit":
                        case "l-label-station-r":
                        case "l-label-station-r-last":
                            defaultOpacities[i] = MapConst.FADED_OPACITY;
                            break;
                        case "l-i-station-r":
                        case "l-station-b":
                        case "l-station-m":
                        case "l-station-m-last":
                        case "l-station-m-transit":
                        case "l-station-m-transit-2":
                        case "l-station-r":
                        case "l-station-r-last":
                        case "l-station-w":
                        case "l-line-label":
                        case "l-line-label-12":
                        case "l-line-label-13":
                        case "l-line-label-14":
                        case "l-line-label-15":
                        case "l-line-label-16":
                            defaultOpacities[i] = MapConst.FADED_OPACITY_STATIONS;
                            break;
                    }
                }
                if (Selected?.Value is TransportLine)
                {
                    switch (layers[i])
                    {
                        case "l-line-w":
                        case "l-line-b":
                        case "l-line-b-dash":
                        case "l-line-r":
                        case "l-line-r-dash":
                        case "l-line-m":
                        case "l-line-w-hl":
                        case "l-line-b-hl":
                        case "l-line-b-dash-hl":
                        case "l-line-r-hl":
                        case "l-line-r-dash-hl":
                        case "l-line-m-hl":
                        case "l-label-station-ab":
                        case "l-label-station-hl":
                        case "l-label-station-b":
                        case "l-label-station-m":
                        case "l-label-station-m-last":
                        case "l-label-station-m-transit":
                        case "l-label-station-r":
                        case "l-label-station-r-last":
                            defaultOpacities[i] = MapConst.FADED_OPACITY;
                            break;
                        case "l-station-hl":
                        case "l-i-station-r":
                        case "l-i-station-r-sec":
                        case "l-station-b":
                        case "l-station-m":
                        case "l-station-m-last":
                        case "l-station-m-transit":
                        case "l-station-m-transit-2":
                        case "l-station-r":
                        case "l-station-r-last":
                        case "l-station-w":
                        case "l-station-sec":
                        case "l-line-label":
                        case "l-line-label-12":
                        case "l-line-label-13":
                        case "l-line-label-14":
                        case "l-line-label-15":
                        case "l-line-label-16":
                        case "l-line-label-hl":
                        case "l-line-label-12-hl":
                        case "l-line-label-13-hl":
                        case "l-line-label-14-hl":
                        case "l-line-label-15-hl":
                        case "l-line-label-16-hl":
                            defaultOpacities[i] = MapConst.FADED_OPACITY_STATIONS;
                            break;
                    }
                }
            }
            // Layers not in this list keep whatever opacity they already have.
            Mapbox.SetOpacity(layers, defaultOpacities);
        }

        /// <summary>
        /// Fills the map in a fixed order with shared-progress milestones 1, 8, 39, 70, 89, 98 and
        /// 100. Colors must be set before layers are added, and layers must exist before their
        /// sources are filled. The awaited schedule query finishes before routes load. Reload calls
        /// this again after removing the layers.
        /// </summary>
        private async void Load()
        {
            TimeLogger log = TimeLogger.StartLog("Load");
            SetSharedLoadingProgress(1);
            ScaleToStart();
            Dictionary<int, string> colors = await App.Database.GetColorsAsync();
            Mapbox.SetColors(colors);
            log.WriteAndAdd("Colors added");
            SetSharedLoadingProgress(8);
            await LayerManager.AddLayers();
            log.WriteAndAdd("Layers added");
            SetSharedLoadingProgress(39);
            await LoadLinesAsync();
            log.WriteAndAdd("Lines loaded");
            SetSharedLoadingProgress(70);
            await LoadStationsAsync();
            log.WriteAndAdd("Stations loaded");
            SetSharedLoadingProgress(89);
            await App.Database.GetSchedulesAsync();
            log.WriteAndAdd("Schedule loaded");
            SetSharedLoadingProgress(98);
            LoadRoutes();
            log.WriteAndAdd("Routes loaded");
            UpdateOpacity();
            // Load raises the zoom to at least 11 and never lowers it.
            if (nativeZoom < 11.0)
            {
                Mapbox.SetMapViewZoom(11);
            }
            OnPropertyChanged("IsRoutesListButtonVisible");
            SetSharedLoadingProgress(100);
            log.EndLog();
        }

        /// <summary>
        /// Pushes the whole line network into "s-lines".
        /// </summary>
        private async Task LoadLinesAsync()
        {
            List<TLineFeature> features = await FeatureProvider.GetLineFeaturesAsync();
            await Mapbox.SetLineFeatureSource(features, "s-lines");
        }

        /// <summary>
        /// Animates progress while the lines shared by the journey's stations are fetched and
        /// pushed into "s-sd-lines-hl". The layers are shown only when something came back.
        /// Exceptions are logged and swallowed, so StopLoadingTimer always runs and progress ends
        /// at 100.
        /// </summary>
        private async Task LoadLinesAcrossAsync()
        {
            StartLoadingTimer();
            try
            {
                List<TLineFeature> features = await FeatureProvider.GetLineFeaturesAcrossAsync(Ways);
                await Mapbox.SetLineFeatureSource(features, "s-sd-lines-hl");
                if (features.Count > 0)
                {
                    LayerManager.ShowLinesAcross();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            StopLoadingTimer();
        }

        /// <summary>
        /// Pushes every station marker into "s-stations".
        /// </summary>
        private async Task LoadStationsAsync()
        {
            List<TPointFeature> stationFeatures = await FeatureProvider.GetStationFeaturesAsync();
            await Mapbox.SetPointFeatureSource(stationFeatures, "s-stations");
        }

        /// <summary>
        /// Labels journey stops with letters from 'A' in journey order. When a way starts where the
        /// previous one ended, the letter steps back so the shared stop keeps one label. Example:
        /// ways S1→S2 and S2→S3 give S1 'A', S2 'B' (reused) and S3 'C'. Connection and secondary
        /// markers are emptied while a purchase is still needed. An empty journey removes the
        /// journey station layers.
        /// </summary>
        private async Task LoadStationsAcrossAsync()
        {
            List<TPointFeature> stationsAcross = new List<TPointFeature>();
            List<TPointFeature> stationsConnections = new List<TPointFeature>();
            List<TPointFeature> stationsSecondary = new List<TPointFeature>();
            int letterCode = 65;
            int prevStationBID = 0;
            foreach (TransportWay w in Ways)
            {
                if (w.StationA != null)
                {
                    if (prevStationBID == w.StationA.StationID)
                    {
                        letterCode--;
                    }
                    stationsAcross.Add(await FeatureProvider.GetStationFeatureAsync(w.StationA, (char)letterCode, w.TopLineID.ToString()));
                    stationsConnections.Add(await FeatureProvider.GetStationConnectionFeaturesAsync(w.StationA));
                    stationsSecondary.AddRange(await FeatureProvider.GetStationFeaturesAsync(-1, w.StationA.StationID));
                    // The assigned letters are stored on the way, so the way list can show the
                    // same labels as the map.
                    w.LetterA = (char)letterCode;
                    letterCode++;
                }
                if (w.StationB != null)
                {
                    stationsAcross.Add(await FeatureProvider.GetStationFeatureAsync(w.StationB, (char)letterCode, w.TopLineID.ToString()));
                    stationsConnections.Add(await FeatureProvider.GetStationConnectionFeaturesAsync(w.StationB));
                    stationsSecondary.AddRange(await FeatureProvider.GetStationFeaturesAsync(-1, w.StationB.StationID));
                    w.LetterB = (char)letterCode;
                    letterCode++;
                    prevStationBID = w.StationB.StationID;
                }
            }
            if (stationsAcross.Count > 0)
            {
                await Mapbox.SetPointFeatureSource(stationsAcross, "s-sd-stations-selected", cluster: false);
                if (NeedToPurchase)
                {
                    await Mapbox.SetPointFeatureSource(new List<TPointFeature>(), "s-stations-cons", cluster: false);
                    await Mapbox.SetPointFeatureSource(new List<TPointFeature>(), "s-stations-sec", cluster: false);
                }
                else
                {
                    await Mapbox.SetPointFeatureSource(stationsConnections, "s-stations-cons", cluster: false);
                    await Mapbox.SetPointFeatureSource(stationsSecondary, "s-stations-sec", cluster: false);
                }
                LayerManager.ShowStationsAcross();
            }
            else
            {
                LayerManager.RemoveStationsAcross();
            }
        }

        /// <summary>
        /// Fetches the line's geometry and stations, plus markers on this line at every journey
        /// endpoint, and fills three selection sources. The highlight is hidden first and shown
        /// again only if geometry exists, so an unknown line ends up hidden. The map fits to the
        /// line only when focus was requested.
        /// </summary>
        private async Task LoadSelectedLine(TransportLine line, bool focus = false)
        {
            List<TLineFeature> lineFeature = await FeatureProvider.GetLineFeaturesAsync(line.ID);
            List<TPointFeature> stations = await FeatureProvider.GetStationFeaturesAsync(line.ID);
            List<TPointFeature> secondaryStations = new List<TPointFeature>();
            foreach (TransportWay w in Ways)
            {
                if (w.StationA != null)
                {
                    secondaryStations.AddRange(await FeatureProvider.GetStationFeaturesAsync(line.ID, w.StationA.StationID));
                }
                if (w.StationB != null)
                {
                    secondaryStations.AddRange(await FeatureProvider.GetStationFeaturesAsync(line.ID, w.StationB.StationID));
                }
            }
            await Mapbox.SetLineFeatureSource(lineFeature, "s-line-sel");
            await Mapbox.SetPointFeatureSource(stations, "s-line-stations-sel");
            await Mapbox.SetPointFeatureSource(secondaryStations, "s-line-stations-sec-sel");
            LayerManager.HideSelectedLine();
            if (lineFeature.Count > 0)
            {
                LayerManager.ShowSelectedLine();
                if (focus)
                {
                    ScaleTo(lineFeature);
                }
            }
        }

        /// <summary>
        /// Uses a single marker with id -1 for the selected station and always centres on it at
        /// zoom 16.
        /// </summary>
        private async Task LoadSelectedStation(TransportStation station)
        {
            TPointFeature selectedStationFeature = new TPointFeature(-1, station.Lon, station.Lat);
            await Mapbox.SetPointFeatureSource(new List<TPointFeature>
            {
                selectedStationFeature
            }, "s-station-sel");
            if (selectedStationFeature != null)
            {
                LayerManager.ShowSelectedStation();
                Mapbox.SetCenter(station.Lat, station.Lon, 16.0);
            }
        }

        /// <summary>
        /// A state machine over the last way. An empty start is filled. Tapping the start of an
        /// open way deletes that way. A station sharing a line with the start closes the way;
        /// otherwise it replaces the start. Tapping the end reopens the way. Once a way is closed,
        /// a station on a line common to that way moves its end, and one sharing a line only with
        /// the end starts a chained way from that end. Any other station starts a new way. Stations
        /// already in the journey are ignored, and new ways stop at four.
        /// </summary>
        private void AddStation(TransportStation selectedStation)
        {
            if (selectedStation != null)
            {
                if (Ways.Count == 0)
                {
                    Ways.Add(new TransportWay());
                }
                if (Ways.Last().StationA == null)
                {
                    Ways.Last().StationA = selectedStation;
                }
                else if (Ways.Last().StationB == null)
                {
                    if (Ways.Last().StationA.StationID == selectedStation.StationID)
                    {
                        // Tapping the same start station again cancels the open way entirely.
                        Ways.Remove(Ways.Last());
                    }
                    else if (TransportWay.GetLinesAcrossIDs(Ways.Last().StationA, selectedStation).Length != 0)
                    {
                        if (!IsStationSelected(selectedStation))
                        {
                            Ways.Last().StationB = selectedStation;
                        }
                    }
                    else if (!IsStationSelected(selectedStation))
                    {
                        Ways.Last().StationA = selectedStation;
                    }
                }
                else if (Ways.Last().StationB.StationID == selectedStation.StationID)
                {
                    Ways.Last().StationB = null;
                }
                else if (Ways.Last().StationA.StationID != selectedStation.StationID)
                {
                    // Tested before chaining, so a stop on a line the whole way shares moves the
                    // end of the current way instead of adding a leg.
                    if (TransportWay.GetLinesAcrossIDs(Ways.Last(), selectedStation).Length != 0)
                    {
                        if (!IsStationSelected(selectedStation))
                        {
                            Ways.Last().StationB = selectedStation;
                        }
                    }
                    else if (TransportWay.GetLinesAcrossIDs(Ways.Last().StationB, selectedStation).Length != 0)
                    {
                        if (!IsStationSelected(selectedStation))
                        {
                            if (Ways.Count >= 4)
                            {
                                // With four ways already present, the user is told and nothing is
                                // added; the -1 duration is passed to the notifier as is.
                                NotificationManager.Notify(VResources.Get("max_ways_reached"), null, -1);
                                return;
                            }
                            Ways.Add(new TransportWay
                            {
                                StationA = Ways.Last().StationB,
                                StationB = selectedStation
                            });
                        }
                    }
                    else if (!IsStationSelected(selectedStation))
                    {
                        if (Ways.Count >= 4)
                        {
                            NotificationManager.Notify(VResources.Get("max_ways_reached"), null, -1);
                            return;
                        }
                        Ways.Add(new TransportWay
                        {
                            StationA = selectedStation
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Checks both ends of every way; a station anywhere in the journey counts, not only in the
        /// last way.
        /// </summary>
        private bool IsStationSelected(TransportStation selectedStation)
        {
            bool isSelected = false;
            foreach (TransportWay w in Ways)
            {
                if ((w.StationA != null && w.StationA.StationID == selectedStation.StationID) || (w.StationB != null && w.StationB.StationID == selectedStation.StationID))
                {
                    isSelected = true;
                }
            }
            return isSelected;
        }

        /// <summary>
        /// Non-main stations only highlight their lines and leave the journey alone. For main
        /// stations, a completed last way clears any line selection so the journey highlight is not
        /// faded. The sources are then rebuilt in line, opacity, station order.
        /// </summary>
        private async Task SelectStation(int stationID)
        {
            TransportStation station = (await App.Database.GetStationsAsync()).Find((TransportStation s) => s.StationID == stationID);
            if (station != null)
            {
                if (station.Main != 1)
                {
                    HighlightedLines = await station.GetLinesAcross();
                    return;
                }
                AddStation(station);
                if (Ways.Count > 0 && Ways.Last().StationA != null && Ways.Last().StationB != null && Selected != null)
                {
                    Selected = null;
                }
                await LoadLinesAcrossAsync();
                UpdateOpacity();
                await LoadStationsAcrossAsync();
                OnPropertyChanged("IsRoutesListButtonVisible");
                OnPropertyChanged("IsWaysNotEmpty");
                ActionDone();
            }
        }

        /// <summary>
        /// Fits the stations' bounding box, padded by half its span on every side. Example:
        /// latitudes 50.0 and 50.2 with longitudes 30.0 and 30.4 give north 50.3, south 49.9, east
        /// 30.6 and west 29.8. If any extreme is exactly 0, the camera is left alone.
        /// </summary>
        private void ScaleTo(List<TransportStation> stations)
        {
            if (stations.Count != 0)
            {
                double northLatitude = 0.0;
                double eastLongitude = 0.0;
                double southLatitude = 0.0;
                double westLongitude = 0.0;
                northLatitude = stations.Max((TransportStation r) => r.Lat);
                eastLongitude = stations.Max((TransportStation r) => r.Lon);
                southLatitude = stations.Min((TransportStation r) => r.Lat);
                westLongitude = stations.Min((TransportStation r) => r.Lon);
                if (northLatitude != 0.0 && eastLongitude != 0.0 && southLatitude != 0.0 && westLongitude != 0.0)
                {
                    Mapbox.SetMapViewBounds(northLatitude + Math.Abs(northLatitude - southLatitude) / 2.0, eastLongitude + Math.Abs(eastLongitude - westLongitude) / 2.0, southLatitude - Math.Abs(northLatitude - southLatitude) / 2.0, westLongitude - Math.Abs(eastLongitude - westLongitude) / 2.0);
                }
                return;
            }
        }

        /// <summary>
        /// A value of -1 marks a bound not yet set; the first coordinate seen sets both bounds on
        /// that axis. The padding is the same as in the station overload. LoadSelectedLine calls
        /// this only when at least one feature exists.
        /// </summary>
        private void ScaleTo(List<TLineFeature> lines)
        {
            if (lines != null)
            {
                double northLatitude = -1.0;
                double eastLongitude = -1.0;
                double southLatitude = -1.0;
                double westLongitude = -1.0;
                foreach (TLineFeature t in lines)
                {
                    for (int j = 0; j < t.Lat.Length; j++)
                    {
                        if (northLatitude == -1.0)
                        {
                            northLatitude = t.Lat[j];
                            southLatitude = t.Lat[j];
                        }
                        if (t.Lat[j] >= northLatitude)
                        {
                            northLatitude = t.Lat[j];
                        }
                        if (t.Lat[j] <= southLatitude)
                        {
                            southLatitude = t.Lat[j];
                        }
                    }
                    for (int k = 0; k < t.Lon.Length; k++)
                    {
                        if (eastLongitude == -1.0)
                        {
                            eastLongitude = t.Lon[k];
                            westLongitude = t.Lon[k];
                        }
                        if (t.Lon[k] >= eastLongitude)
                        {
                            eastLongitude = t.Lon[k];
                        }
                        if (t.Lon[k] <= westLongitude)
                        {
                            westLongitude = t.Lon[k];
                        }
                    }
                }
                if (northLatitude != 0.0 && eastLongitude != 0.0 && southLatitude != 0.0 && westLongitude != 0.0)
                {
                    Mapbox.SetMapViewBounds(northLatitude + Math.Abs(northLatitude - southLatitude) / 2.0, eastLongitude + Math.Abs(eastLongitude - westLongitude) / 2.0, southLatitude - Math.Abs(northLatitude - southLatitude) / 2.0, westLongitude - Math.Abs(eastLongitude - westLongitude) / 2.0);
                }
                return;
            }
        }

        /// <summary>
        /// Re-enables the map after the given delay. The caller is not told when this happens,
        /// because the method is async void.
        /// </summary>
        private async void UnlockMapDelayed(int delayMilliseconds)
        {
            await Task.Delay(delayMilliseconds);
            IsMapDisabled = false;
        }

        /// <summary>
        /// Resets progress to 1 and starts ticking. Each tick adds one and sets the next interval
        /// to the square of the new value, so progress slows: 10 is reached after 100 ms intervals,
        /// and 50 waits 2500 ms for the next step. Ticks never set 100, so progress stops at 99
        /// until StopLoadingTimer.
        /// </summary>
        private void StartLoadingTimer()
        {
            SetProgress(1);
            if (loadingTimer == null)
            {
                loadingTimer = new Timer
                {
                    Interval = 10.0
                };
                loadingTimer.Elapsed += delegate
                {
                    int loadingProgress = LoadingProgress + 1;
                    loadingTimer.Interval = Math.Pow(loadingProgress, 2.0);
                    if (loadingProgress < 100)
                    {
                        SetProgress(loadingProgress);
                    }
                };
            }
            loadingTimer.Start();
        }

        /// <summary>
        /// Stops the ticks and jumps the bar to 100, whatever value it had reached.
        /// </summary>
        private void StopLoadingTimer()
        {
            loadingTimer?.Stop();
            SetProgress(100);
        }

        private bool isMapDownloadButtonVisible;

        public bool IsMapDownloadButtonVisible
        {
            get => isMapDownloadButtonVisible;
            set
            {
                SetProperty(ref isMapDownloadButtonVisible, value);
            }
        }

        private bool isMapDownloaded;

        /// <summary>
        /// True saves the flag through PreferenceManager and hides the download button. False only
        /// shows the button and leaves the stored flag untouched.
        /// </summary>
        public bool IsMapDownloaded
        {
            get => isMapDownloaded;
            set
            {
                SetProperty(ref isMapDownloaded, value);
                if (value)
                {
                    PreferenceManager?.SetBool(App.PREF_IS_MAP_DOWNLOADED, value);
                    IsMapDownloadButtonVisible = false;
                }
                else
                {
                    IsMapDownloadButtonVisible = true;
                }
            }
        }

        private bool isMapDownloading = false;

        /// <summary>
        /// Starting a download hides the button; finishing does not show it again.
        /// </summary>
        public bool IsMapDownloading
        {
            get => isMapDownloading;
            set
            {
                SetProperty(ref isMapDownloading, value);
                if (value)
                {
                    IsMapDownloadButtonVisible = false;
                }
            }
        }

        private bool isScheduleButtonVisible;

        public bool IsScheduleButtonVisible
        {
            get => isScheduleButtonVisible;
            set
            {
                SetProperty(ref isScheduleButtonVisible, value);
            }
        }

        /// <summary>
        /// When a purchase is still needed, the request is remembered so Purchase can call back
        /// here. Android buys directly, while other platforms show the purchase page. A download
        /// then starts only when the device is online and the map is neither downloaded nor
        /// downloading.
        /// </summary>
        public void AcceptDownload()
        {
            if (NeedToPurchase)
            {
                IsMapDownloadRequested = true;
                if (Device.RuntimePlatform == "Android")
                {
                    Purchase();
                }
                else
                {
                    OpenPurchasePage();
                }
            }
            if (CrossConnectivity.Current.IsConnected && !IsMapDownloaded && !IsMapDownloading)
            {
                DependencyService.Get<IMapDownload>().StartDownloadOfflineMap();
                IsMapDownloaded = false;
                return;
            }
        }

        /// <summary>
        /// A remoteDatabaseVersion of -1 means no newer remote version is known.
        /// </summary>
        public bool IsDbNeedsUpdating
        {
            get => remoteDatabaseVersion != -1;
        }

        private int remoteDatabaseVersion = -1;

        /// <summary>
        /// Compares the remote database version with the local one through PreferenceManager and
        /// asks the user before updating. Declining leaves the version set, so IsDbNeedsUpdating
        /// stays true.
        /// </summary>
        private async void CheckForDatabaseUpdates()
        {
            remoteDatabaseVersion = await AppItemDatabase.GetRemoteDatabaseVersionAndCheckValueWithLocal(PreferenceManager);
            if (IsDbNeedsUpdating)
            {
                if (await Application.Current.MainPage.DisplayAlert("", string.Format(VResources.Get("dialog_new_database"), "80"), "OK", VResources.Get("settings_cancel")))
                {
                    UpdateDatabase();
                }
            }
        }

        /// <summary>
        /// Runs the update on the thread pool. Success clears the pending version and reloads every
        /// map layer. On failure the user may retry, which calls this method again with the same
        /// debug flag and keeps going for as long as the user accepts.
        /// </summary>
        public async void UpdateDatabase(bool debug = false)
        {
            if (await Task.Run(() => AppItemDatabase.Instance.Update(PreferenceManager, remoteDatabaseVersion, debug)))
            {
                remoteDatabaseVersion = -1;
                Reload();
            }
            else if (await Application.Current.MainPage.DisplayAlert("", VResources.Get("dialog_new_database_tryagain"), "OK", VResources.Get("settings_cancel")))
            {
                UpdateDatabase(debug);
            }
        }

        /// <summary>
        /// Uses the field directly, which Load has already filled through LayerManager, so this is
        /// reached only after an initial Load.
        /// </summary>
        private void Reload()
        {
            layerManager.RemoveLayers();
            Load();
        }

        /// <summary>
        /// Starts as true, so purchase-gated markers stay empty until a purchase check says
        /// otherwise.
        /// </summary>
        private bool needPurchase = true;

        /// <summary>
        /// Every assignment also refreshes the purchase time passed to FeedbackManager, which may
        /// record a first purchase time.
        /// </summary>
        public bool NeedToPurchase
        {
            get => needPurchase;
            set
            {
                SetProperty(ref needPurchase, value);
                long purchaseTime = GetPurchaseTime();
                if (FeedbackManager != null)
                {
                    FeedbackManager.PurchaseTime = purchaseTime;
                }
            }
        }

        public string LabelPurchasePageTitle => VResources.Get("purchase_page_title");

        public string LabelPurchasePageHeading1 => VResources.Get("purchase_page_heading_1");

        public string LabelPurchasePageHint1 => VResources.Get("purchase_page_hint_1");

        public string LabelPurchasePageHeading2 => VResources.Get("purchase_page_heading_2");

        public string LabelPurchasePageHint2 => VResources.Get("purchase_page_hint_2");

        public string LabelPurchasePageHeading3 => VResources.Get("purchase_page_heading_3");

        public string LabelPurchasePageHint3 => VResources.Get("purchase_page_hint_3");

        public string LabelPurchasePageHeading4 => VResources.Get("purchase_page_heading_4");

        public string LabelPurchasePageOk => VResources.Get("purchase_page_ok");

        public string LabelPurchasePageCancel => VResources.Get("purchase_page_cancel");

        private string localizedPrice = "";

        public string LocalizedPrice
        {
            get => localizedPrice;
            set
            {
                SetProperty(ref localizedPrice, value);
            }
        }

        /// <summary>
        /// Asks the billing service whether the product was bought, forwarding showRes, and stores
        /// the negated answer.
        /// </summary>
        public async void CheckPurchases(bool offline, bool showRes = false)
        {
            bool purchased = await InAppBilling.WasItemPurchased("YOUR_IN_APP_PRODUCT_ID", showRes);
            NeedToPurchase = !purchased;
        }

        /// <summary>
        /// Awaiting the pop closes the modal page before billing opens.
        /// </summary>
        public async void PopPageAndPurchase()
        {
            await Navigation.PopModalAsync();
            Purchase();
        }

        /// <summary>
        /// With isPurchased the billing call is skipped and the item is treated as bought. The
        /// stored property holds NeedToPurchase, so IsNeedToPurchaseLocally can return it directly.
        /// A pending download resumes after a successful purchase. The journey stations reload, not
        /// awaited, so purchase-gated markers appear.
        /// </summary>
        public async void Purchase(bool isPurchased = false)
        {
            const string ItemSku = "YOUR_IN_APP_PRODUCT_ID";
            if (isPurchased)
            {
                NeedToPurchase = false;
            }
            else
            {
                bool purchased = await InAppBilling.PurchaseItem(ItemSku, App.APP_COLOR_PRIMARY_DARK.ToString());
                NeedToPurchase = !purchased;
            }
            Application.Current.Properties[PROP_WAS_PURCHASED] = NeedToPurchase;
            await Application.Current.SavePropertiesAsync();
            if (!NeedToPurchase && IsMapDownloadRequested)
            {
                IsMapDownloadRequested = false;
                AcceptDownload();
            }
            LoadStationsAcrossAsync();
        }

        public static readonly string PROP_WAS_PURCHASED = "was_item_purchased";

        /// <summary>
        /// Returns the cached flag. A missing key or a value that is not a bool counts as still
        /// needing the purchase.
        /// </summary>
        public bool IsNeedToPurchaseLocally()
        {
            if (Application.Current.Properties.ContainsKey(PROP_WAS_PURCHASED))
            {
                object res = Application.Current.Properties[PROP_WAS_PURCHASED];
                if (res is bool _res)
                {
                    return _res;
                }
            }
            return true;
        }

        private Command purchaseCommand;

        public Command PurchaseCommand => purchaseCommand ?? (purchaseCommand = new Command(PopPageAndPurchase));

        private Command purchaseCancelledCommand;

        /// <summary>
        /// Cancelling just closes the modal page; purchase state is unchanged.
        /// </summary>
        public Command PurchaseCancelledCommand => purchaseCancelledCommand ?? (purchaseCancelledCommand = new Command(delegate ()
        {
            Navigation.PopModalAsync();
        }));

        /// <summary>
        /// Returns the stored timestamp when there is one. Otherwise, once purchased, it saves a
        /// time and returns the current Unix seconds. Before purchase it returns -1.
        /// </summary>
        public long GetPurchaseTime()
        {
            Application.Current.Properties.TryGetValue(PREF_PURCHASE_TIME, out object res);
            if (res is long _res)
            {
                return _res;
            }
            if (!NeedToPurchase)
            {
                SavePurchaseTime();
                return DateTimeOffset.Now.ToUnixTimeSeconds();
            }
            return -1;
        }

        private const string PREF_PURCHASE_TIME = "purchase_date";

        /// <summary>
        /// Adds the timestamp only when no value is stored, then saves properties in the
        /// background.
        /// </summary>
        private async void SavePurchaseTime()
        {
            Application.Current.Properties.TryGetValue(PREF_PURCHASE_TIME, out object res);
            if (res == null)
            {
                long purchaseTime = App.TimeStamp;
                Application.Current.Properties.Add(PREF_PURCHASE_TIME, purchaseTime);
            }
            await Application.Current.SavePropertiesAsync();
        }

        public string LabelSaveCurrentRoute => VResources.Get("save_current_route");

        public string LabelStationFrom => VResources.Get("station_from");

        public string LabelStationTo => VResources.Get("station_to");

        public string LabelRoutesTitle => VResources.Get("route_page_title");

        private Command removeRouteCommand;

        public Command RemoveRouteCommand => removeRouteCommand ?? (removeRouteCommand = new Command((object o) => RemoveRoute(o)));

        private Command saveRouteCommand;

        public Command SaveRouteCommand => saveRouteCommand ?? (saveRouteCommand = new Command(SaveCurrentRoute));

        private Command showRouteCommand;

        public Command ShowRouteCommand => showRouteCommand ?? (showRouteCommand = new Command((object o) => ShowRoute(o)));

        /// <summary>
        /// Raised by hand after any change to RoutesList or Ways, since this is computed and has no
        /// setter.
        /// </summary>
        public bool IsRoutesListButtonVisible => RoutesList.Count > 0 || Ways.Count > 0;

        private TransportRoute selectedRoute;

        public TransportRoute SelectedRoute
        {
            get => selectedRoute;
            set
            {
                SetProperty(ref selectedRoute, value);
            }
        }

        /// <summary>
        /// Keeps a Reload from appending the saved routes a second time.
        /// </summary>
        private bool routesLoaded = false;

        /// <summary>
        /// Reads every application property whose key starts with "ROUTE_" as route JSON and sorts
        /// the routes newest first by Created. Routes are appended only after all of them parse. A
        /// failure adds nothing and leaves routesLoaded false, so the next call tries again.
        /// </summary>
        public void LoadRoutes()
        {
            try
            {
                if (!routesLoaded)
                {
                    List<TransportRoute> newRoutesList = new List<TransportRoute>();
                    foreach (KeyValuePair<string, object> prop in Application.Current.Properties)
                    {
                        if (prop.Key.IndexOf("ROUTE_") == 0)
                        {
                            TransportRoute route = Newtonsoft.Json.JsonConvert.DeserializeObject<TransportRoute>(prop.Value.ToString());
                            newRoutesList.Add(route);
                        }
                    }
                    newRoutesList.Sort((TransportRoute x, TransportRoute y) => y.Created.CompareTo(x.Created));
                    foreach (TransportRoute route in newRoutesList)
                    {
                        RoutesList.Add(route);
                    }
                    routesLoaded = true;
                }
                OnPropertyChanged("IsRoutesListButtonVisible");
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                NotificationManager?.Notify("Error while loading routes list");
            }
        }

        private TransportRoute removedRoute;

        /// <summary>
        /// Keeps only the last removed route for undo, deletes its property and rewrites the
        /// remaining routes. The notification offers RestoreRoute as the undo action for 6000. An
        /// argument that is not a route still triggers the save and the notification.
        /// </summary>
        public void RemoveRoute(object route)
        {
            try
            {
                if (route is TransportRoute _route)
                {
                    removedRoute = _route;
                    if (Application.Current.Properties.ContainsKey(_route.Hash))
                    {
                        Application.Current.Properties.Remove(_route.Hash);
                    }
                    RoutesList.Remove(_route);
                }
                SaveRoutes();
                NotificationManager?.Notify(VResources.Get("route_removed"), new PostAction(RestoreRoute), 6000, VResources.Get("route_removed_undo"));
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                NotificationManager?.Notify("Error while removing route");
            }
        }

        /// <summary>
        /// Re-adds the route at the end of the list rather than where it was, and rewrites its
        /// property.
        /// </summary>
        public void RestoreRoute()
        {
            if (removedRoute != null)
            {
                try
                {
                    RoutesList.Add(removedRoute);
                    SaveRoutes();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    NotificationManager?.Notify("Error while restoring route");
                }
            }
        }

        /// <summary>
        /// Builds a route from the current ways. If a saved route has the same Hash, that route is
        /// selected instead of adding a duplicate. A new route goes to the top of the list and is
        /// saved. The routes page opens in every case, even when there are no ways.
        /// </summary>
        public async void SaveCurrentRoute()
        {
            if (Ways != null && Ways.Count > 0)
            {
                try
                {
                    TransportRoute currentRoute = TransportRoute.FromWays(Ways);
                    int isNew = 1;
                    foreach (TransportRoute route in RoutesList)
                    {
                        if (route.Hash == currentRoute.Hash)
                        {
                            SelectedRoute = route;
                            isNew = 0;
                        }
                    }
                    if (isNew == 1)
                    {
                        RoutesList.Insert(0, currentRoute);
                        SelectedRoute = currentRoute;
                        SaveRoutes();
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    NotificationManager?.Notify("Error while saving route");
                }
            }
            await Navigation?.PushModalAsync(new RoutesPage());
        }

        /// <summary>
        /// Writes every route under its Hash key. SavePropertiesAsync is not awaited, so
        /// persistence finishes after this returns.
        /// </summary>
        public void SaveRoutes()
        {
            try
            {
                for (int i = 0; i < RoutesList.Count; i++)
                {
                    string routeJson = Newtonsoft.Json.JsonConvert.SerializeObject(RoutesList[i]);
                    Application.Current.Properties[RoutesList[i].Hash] = routeJson;
                }
                Application.Current.SavePropertiesAsync();
                OnPropertyChanged("IsRoutesListButtonVisible");
                OnPropertyChanged("IsWaysNotEmpty");
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                NotificationManager?.Notify("Error while saving routes list");
            }
        }

        /// <summary>
        /// Does nothing when the route already matches the current ways. Otherwise the ways are
        /// removed from the end with a 400 ms pause each, and the stops are replayed through
        /// AddStation. Consecutive repeats are skipped, so stops [S1, S2, S2, S3] add S1, S2 and
        /// S3, and chaining restores the shared stop. Finally the sources refresh and the camera
        /// fits the last way.
        /// </summary>
        public async void ShowRoute(object route)
        {
            try
            {
                if (route is TransportRoute _route)
                {
                    if (_route.Hash != TransportRoute.FromWays(Ways).Hash)
                    {
                        while (Ways.Count > 0)
                        {
                            Ways.RemoveAt(Ways.Count - 1);
                            await Task.Delay(400);
                        }
                    }
                    else
                    {
                        return;
                    }
                    if (_route.Stops != null && _route.Stops.Count > 0)
                    {
                        int prevStop = -1;
                        foreach (int stop in _route.Stops)
                        {
                            if (prevStop != stop)
                            {
                                // Looks only among main stations. An id that is not found gives
                                // null, which AddStation ignores.
                                TransportStation station = (await App.Database.GetMainStationsAsync()).Find((TransportStation s) => s.StationID == stop);
                                AddStation(station);
                                prevStop = stop;
                            }
                        }
                        await LoadLinesAcrossAsync();
                        UpdateOpacity();
                        await LoadStationsAcrossAsync();
                        CurrentWayChanged(Ways.Last());
                    }
                    OnPropertyChanged("IsRoutesListButtonVisible");
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                NotificationManager?.Notify("Error while showing route");
            }
        }

        /// <summary>
        /// The localized price is fetched before the page is pushed, so the page's binding already
        /// has it.
        /// </summary>
        public async void OpenPurchasePage()
        {
            LocalizedPrice = await InAppBilling.GetLocalizedPrice("YOUR_IN_APP_PRODUCT_ID");
            await Navigation?.PushModalAsync(new PurchasePage());
        }

        /// <summary>
        /// Opens the store page for the running platform; other platforms do nothing.
        /// </summary>
        public void Rate()
        {
            if (Device.RuntimePlatform == "iOS")
            {
                App.TryOpenUri("https://itunes.apple.com/us/app/idYOUR_APP_STORE_ID");
            }
            if (Device.RuntimePlatform == "Android")
            {
                App.TryOpenUri("https://play.google.com/store/apps/details?id=YOUR_PLAY_STORE_APP_ID");
            }
        }

        /// <summary>
        /// Opens the default mail client with a mailto link.
        /// </summary>
        public void SendFeedback()
        {
            App.TryOpenUri("mailto:feedback@transit-app.example");
        }
    }
}
