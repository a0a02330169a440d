/*
 * Owns the app's single read-only SQLite connection and caches of lines, stations, pairs,
 * schedules, colors and types read from it. Init creates the one instance. Its constructor copies
 * the database embedded in the assembly to the documents folder when the file is missing or its
 * recorded version is older, then opens it. Getters run queries on the thread pool and keep their
 * results until forceUpdate is passed or Update swaps in a downloaded file. Update closes the
 * connection, copies the temporary file over the local one, clears every cache and reopens the
 * connection.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using TransportMap.Data;
using TransportMap.Logger;
using TransportMap.Model;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TransportMap
{
    public class AppItemDatabase
    {
        #region private variable
        private static readonly string SRC_DB_NAME = "src.sqlite";
        private static readonly string LOCAL_DB_NAME = "dbsrc.sqlite";
        private static readonly string LOCAL_DB_NAME_TMP = "dbsrctmp.sqlite";
        /// <summary>
        /// Preference key holding the version of the local database file. It is written after a
        /// copy from assets and after a successful non-debug Update.
        /// </summary>
        private static readonly string LOCAL_DB_VERSION = "main_db_version";

        private static readonly string TABLE_TRANSPORT_STATION = "t_station";
        private static readonly string TABLE_TRANSPORT_ROUTE = "t_route";
        private static readonly string TABLE_TRANSPORT_LINE = "t_line";
        private static readonly string TABLE_TRANSPORT_PAIR = "t_pair";
        /// <summary>
        /// Static connection shared by every query and also used as their lock object. Update
        /// replaces it each time it runs.
        /// </summary>
        private static SQLiteConnection main;
        private static AppItemDatabase instance;

        /// <summary>
        /// Callers fail fast with an exception when Init was skipped.
        /// </summary>
        public static AppItemDatabase Instance => instance ?? throw new Exception("DB isn't initialized by Init()");

        public static void Init(IPreferences pref,string databasePath)
        {
            // Later calls keep the first instance and ignore their arguments.
            if (instance == null)
            {
                instance = new AppItemDatabase (pref, databasePath);
            }
        }

        /// <summary>
        /// Row shape for single-value query results; queries alias their columns as IntVal, LongVal
        /// or StrVal so the ORM can fill this type.
        /// </summary>
        public class Value
        {
            private string strVal;
            public int IntVal { get; set; }
            public long LongVal { get; set; }
            public string StrVal
            {
                // Stored text is run through Crypt.Decode on every read, so the column is expected
                // to hold hex-encoded ciphertext. Null stays null. GetColorsAsync reads line
                // colors through this property.
                get { return Crypt.Decode(strVal); }
                set { strVal = value; }
            }
        }

        public class Pair
        {
            public string Tag { get; set; }
            public string Value { get; set; }
        }

        #endregion

        #region Public init methods
        AppItemDatabase(IPreferences pref, string databasePath)
        {
            string dstPath = GetDestinationFile();
            // Copies when the file is missing or its recorded version is lower than the bundled
            // one, e.g. stored 650 against 700. The new version is recorded only after the copy
            // succeeds.
            if (!File.Exists(dstPath) || pref.GetInt(LOCAL_DB_VERSION) < App.LOCAL_SRC_DB_VERSION)
            {
                CopyDatabaseFromAssets(SRC_DB_NAME, dstPath);
                pref.SetInt(LOCAL_DB_VERSION, App.LOCAL_SRC_DB_VERSION);
            }

            // Opened read-only, with DateTime columns read as ticks.
            main = new SQLiteConnection(
                GetDestinationFile(),
                SQLiteOpenFlags.ReadOnly,
                storeDateTimeAsTicks: true);
        }

        async void SetVersion(string @dbKey, int @version)
        {
            await SaveApplicationProperty(dbKey, version);
        }
        /// <summary>
        /// Writes to Xamarin.Forms Application.Properties and persists them. This store is separate
        /// from the IPreferences used for the database version.
        /// </summary>
        async Task SaveApplicationProperty<T>(string key, T value)
        {
            Application.Current.Properties[key] = value;
            await Application.Current.SavePropertiesAsync();
        }
        #endregion

        #region Debug
        public async void Result(string m, SQLiteAsyncConnection db, int i)
        {
            // Debug helper that inserts into a "setting" table through the connection it is given.
            // The key joins the message, the timestamp and the iteration; the value is i + 10000,
            // so i = 3 stores 10003.
            int rowsAffected = await db.ExecuteAsync("INSERT INTO setting VALUES (null, ?, ?)", m + App.TimeStamp.ToString() + i.ToString(), (i + 10000));
            Console.WriteLine(m + " iteration " + i.ToString() + " result " + rowsAffected.ToString());
        }
        #endregion

        #region Helpful methods
        private static void CopyDatabaseFromAssets(string srcFileName, string dstFilePath)
        {
            // let's copy database
            string fromDBpath = "TransportMap.Assets."+srcFileName;
            // Manifest resource names are the default namespace plus the folder path joined by
            // dots, so Assets/src.sqlite is read as "TransportMap.Assets.src.sqlite".
            var assembly = Assembly.GetExecutingAssembly();
            using Stream stream = assembly.GetManifestResourceStream(fromDBpath);
            using FileStream destinationStream = File.Create(dstFilePath);
            // File.Create truncates an existing destination, so an older local copy is fully
            // replaced.
            stream.CopyTo(destinationStream);
        }
        private static async Task UpdateDatabaseFileFromTmp(string dstFilePath)
        {
            await Task.Run(async () =>
            {
                // The temporary file lives next to the main file; Update downloads to this same
                // path.
                string srcPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), LOCAL_DB_NAME_TMP);
                using (Stream source = File.Open(srcPath, FileMode.Open))
                using (FileStream destination = File.Create(dstFilePath))
                    await source.CopyToAsync(destination);
                // The temporary file is deleted only after the copy finishes. If the copy throws,
                // the file stays and the exception reaches Update.
                File.Delete(srcPath);
            });
        }
        private static string GetDestinationFile()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), LOCAL_DB_NAME);
        }

        /// <summary>
        /// Returns the remote version when it is newer than the stored local version, otherwise -1.
        /// For example, remote 710 with local 700 gives 710, and remote 700 gives -1. The caller
        /// passes this value to Update as remoteVersion.
        /// </summary>
        public static async Task<int> GetRemoteDatabaseVersionAndCheckValueWithLocal(IPreferences pref)
        {
            var remote = await UpdateDatabase.GetRemoteDatabaseVersion(MapProperties.APP_ID);
            if(remote > pref.GetInt(LOCAL_DB_VERSION)) return remote;
            else return -1;
        }

        public async Task<bool> Update(IPreferences pref, int remoteVersion, bool debug = false)
        {
            string dest = GetDestinationFile();
            // Downloads into the temporary file. If the download reports false, the connection and
            // caches are left untouched and the method returns false.
            if (await UpdateDatabase.DownloadNewDatabaseFileAsync(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), LOCAL_DB_NAME_TMP), MapProperties.APP_ID, debug))
            {
                // The connection must be closed before the file it holds open is overwritten.
                main.Close();
                try
                {
                    await UpdateDatabaseFileFromTmp(dest);
                }
                catch (Exception e)
                {
                    // The copy failed: the connection is opened again and the update fails.
                    Console.WriteLine(e.Message);
                    // Reopens the existing file so later queries still have a working connection.
                    main = new SQLiteConnection(dest, SQLiteOpenFlags.ReadOnly, storeDateTimeAsTicks: true);
                    return false;
                }
                // Debug downloads do not record the version, so the next version check still
                // offers the update.
                if (!debug) pref.SetInt(LOCAL_DB_VERSION, remoteVersion);

                // Every cache holds rows from the old file; setting them to null makes the next
                // getter query the new one.
                colors = null;
                schedules = null;
                lines = null;
                pairs = null;
                stations = null;
                lastStations = null;
                types = null;

                main = new SQLiteConnection(
                    dest,
                    SQLiteOpenFlags.ReadOnly,
                    storeDateTimeAsTicks: true);
                return true;
            }

            return false;
        } 
        #endregion

        #region DB async methods
        private readonly object colorsLock = new object();
        Dictionary<int, string> colors = null;
        /// <summary>
        /// Unlike the other getters, the cached field is assigned after the task finishes, outside
        /// the lock.
        /// </summary>
        public async Task<Dictionary<int, string>> GetColorsAsync(bool forceUpdate = false)
        {
            Dictionary<int, string> colors = await Task.Run(() =>
            {
                lock (colorsLock)
                {
                    // Returns the cached dictionary unless forceUpdate is set.
                    if (this.colors != null && !forceUpdate) return this.colors;

                    List<Value> data = MainQuery<Value>("SELECT DISTINCT ID IntVal, Color StrVal FROM t_line");
                    Dictionary<int, string> colors = new Dictionary<int, string>();
                    // Dictionary.Add throws on a repeated key, so each line ID must have a single
                    // color in t_line.
                    foreach (var row in data) colors.Add(row.IntVal, row.StrVal);

                    return colors;
                }
            });

            // The result becomes the cache for later calls.
            return this.colors = colors;
        }

        List<TransportLine> lines = null;
        private readonly object linesLock = new object();
        public async Task<List<TransportLine>> GetLinesAsync(bool forceUpdate = false)
        {
            return await Task.Run(() =>
            {
                lock (linesLock)
                {
                    if (this.lines != null && !forceUpdate) return this.lines;
                    // Sorted by type order, then name length, then ID, so within one type line "2"
                    // comes before line "10".
                    return lines = MainQuery<TransportLine>(
                        "SELECT DISTINCT tl.ID, tl.Name NameC, tl.Color ColorC, tl.TypeID TypeID, tt.SO TypeOrder " +
                        "FROM t_line tl " +
                        "INNER JOIN t_type tt ON tt.ID = tl.TypeID " +
                        $"ORDER BY tt.SO ASC, LENGTH(tl.Name), tl.ID");
                }
            });
        }

        /// <summary>
        /// Each string is parsed as an ID; non-numeric or unknown IDs are skipped and the output
        /// follows the input order. An empty array gives an empty list.
        /// </summary>
        public async Task<List<TransportLine>> GetLinesAcrossAsync(string[] linesAcrossIDs)
        {
            TimeLogger log = TimeLogger.StartLog("GetLinesAcrossAsync");

            List<TransportLine> result = new List<TransportLine>();
            List<TransportLine> lines = await GetLinesAsync();

            log.Add("Got lines");
            
            foreach (var l in linesAcrossIDs)
            {
                if(int.TryParse(l, out int lineID))
                {
                    TransportLine line = lines.Find(x => x.ID == lineID);
                    if(line != null) result.Add(line);
                }
            }
            log.Add("Got across");
            log.EndLog();

            return result;
        }

        List<TransportPairWithLine> pairs = null;
        private readonly object pairsLock = new object();
        public async Task<List<TransportPairWithLine>> GetPairsAsync(bool forceUpdate = false)
        {
            TimeLogger log = TimeLogger.StartLog("GetPairsAsync");

            // The log starts before the task runs; "Before DB request" is logged only when the
            // cache is missed.
            return await Task.Run(() =>
            {
                lock (pairsLock)
                {
                    if (this.pairs != null && !forceUpdate) return this.pairs;
                    log.Add("Before DB request");
                    // One row per route entry: the station pair A→B with the line it belongs to
                    // and both stations' cross-line data. Rows are ordered by type, line and route
                    // position, so each line's segments come out in sequence.
                    return pairs = MainQuery<TransportPairWithLine>(
                        "SELECT tp.ID ID, ts1.ID StationIDA, ts1.Lat LatA, ts1.Lon LonA, ts1.Name NameAC, " +
                        "  ts2.ID StationIDB, ts2.Lat LatB, ts2.Lon LonB, ts2.Name NameBC, " +
                        "  tr.SO SO, tl.ID LineID, tl.TypeID LineTypeID, " +
                        "  tl.Color LineColorC, tl.Name LineNameC, " +
                        "  ts1.LinesAcrossId LinesAcrossA, ts2.LinesAcrossId LinesAcrossB, " +
                        "  ts1.PairsStat PairsStatA, ts2.PairsStat PairsStatB " +
                        "FROM " + TABLE_TRANSPORT_PAIR + " tp " +
                        "INNER JOIN " + TABLE_TRANSPORT_STATION + " ts1 ON ts1.ID = tp.A " +
                        "INNER JOIN " + TABLE_TRANSPORT_STATION + " ts2 ON ts2.ID = tp.B " +
                        "INNER JOIN " + TABLE_TRANSPORT_ROUTE + " tr ON tr.PairID = tp.ID " +
                        "INNER JOIN " + TABLE_TRANSPORT_LINE + " tl ON tl.ID = tr.LineID " +
                        "INNER JOIN t_type tt ON tt.ID = tl.TypeID " +
                        "ORDER BY tt.SO, tl.ID, tr.SO");
                }
            });
        }

        List<Schedule> schedules = null;
        private readonly object scheduleLock = new object();
        public async Task<List<Schedule>> GetSchedulesAsync(bool forceUpdate = false)
        {
            return await Task.Run(() =>
            {
                lock (scheduleLock)
                {
                    if (this.schedules != null && !forceUpdate) return this.schedules;
                    // Keeps only first-to-last services with more than one journey. Rows are
                    // sorted by calendar schedule, then station count, then journey count, all
                    // descending.
                    return schedules = MainQuery<Schedule>(@"
                        SELECT
                            ss.line_id LineID,
                            c.schedule Days,
                            c.has_exceptions HasExceptions,
                            c.is_served_only_on_particular_dates ParticularDates,
                            ss.first_station_id FirstStationID,
                            ss.last_station_id LastStationID,
                            ss.stations_count StationsCount,
                            ss.journey_count JourneyCount,
                            ss.first_departure_time_min FirstStationTimeMin,
                            ss.first_departure_time_max FirstStationTimeMax,
                            ss.last_arrival_time_min LastStationTimeMin,
                            ss.last_arrival_time_max LastStationTimeMax,
                            ss.is_from_first_to_last FromFirstToLast,
                            ss.journey_time JourneyTime,
                            ss.frequency_most FrequencyMost,
                            ss.frequency_max FrequencyMax
                        FROM
                            t_services_stat ss
                        INNER JOIN
                            t_calendar c ON ss.calendar_id = c.id
                        LEFT JOIN
                            t_station s1 ON ss.first_station_id = s1.id
                        LEFT JOIN
                            t_station s2 ON ss.last_station_id = s2.id
                        WHERE
                            ss.is_from_first_to_last = 1 AND ss.journey_count > 1
                        ORDER BY
                            c.schedule DESC, ss.stations_count DESC, ss.journey_count DESC");
                }
            });
        }

        List<TransportStation> stations = null;
        private readonly object stationsLock = new object();
        public async Task<List<TransportStation>> GetStationsAsync(bool forceUpdate = false)
        {
            return await Task.Run(() =>
            {
                lock (stationsLock)
                {
                    if (this.stations != null && !forceUpdate) return this.stations;
                    // All stations ordered by ID. The Main column separates main stations (1) from
                    // stops (0) for GetMainStationsAsync and HasStopsAsync.
                    return stations = MainQuery<TransportStation>(
                        "SELECT DISTINCT ts.ID StationID, ts.Lat Lat, ts.Lon Lon, ts.Name NameC, " +
                        "ts.LinesAcrossId, ts.TypeID, ts.LinesStarts, ts.NameShiftAngle, ts.Main, ts.ParentID " +
                        $"FROM t_station ts ORDER BY ts.ID");
                }
            });
        }

        public async Task<List<TransportStation>> GetMainStationsAsync()
        {
            List<TransportStation> stations = await GetStationsAsync();

            return stations.FindAll(x => x.Main == 1);
        }

        List<TransportStation> lastStations = null;
        /// <summary>
        /// No lock and no forceUpdate here; the result stays cached until Update clears it.
        /// </summary>
        public async Task<List<TransportStation>> GetLastStationsAsync()
        {
            if (lastStations != null) return lastStations;
            var result = new List<TransportStation>();
            
            List<TransportLine> lines = await GetLinesAsync();

            foreach (TransportStation station in await GetMainStationsAsync())
            {
                var starts = station.LinesStarts?.Split(',') ?? new string[0];
                foreach (var start in starts)
                {
                    if (int.TryParse(start, out int lineID))
                    {
                        // The line must match both the ID and the station's TypeID.
                        var line = lines.Find(x => x.ID == lineID && station.TypeID == x.TypeID);
                        if (line != null && (line.GetTransportType() == TransportType.Metro || line.GetTransportType() == TransportType.Tram))
                        {
                            result.Add(station);
                            // Stops at the first matching metro or tram line, so each station is
                            // added at most once.
                            break;
                        }
                    }
                }
            }

            return lastStations = result;
        }

        List<int> types = null;
        /// <summary>
        /// Type IDs in their sort order, cached without a lock.
        /// </summary>
        public async Task<List<int>> GetTypesAsync()
        {
            if (types != null) return types;
            var values = await MainQueryAsync<Value>("SELECT DISTINCT tt.ID IntVal FROM t_type tt ORDER BY tt.SO ASC");
            List<int> result = new List<int>();
            foreach (Value v in values) result.Add(v.IntVal);

            return types = result;
        }

        public async Task<bool> HasSheduleAsync()
        {
            var result = await MainQueryAsync<Value>(@"
                SELECT
	                COUNT(ss.line_id) IntVal
                FROM
	                t_services_stat ss
                INNER JOIN
	                t_calendar c ON ss.calendar_id = c.id");

            // COUNT returns a single row, so this is true when any service row joins a calendar.
            return result.Count > 0 && result[0].IntVal > 0;
        }

        public async Task<bool> HasStopsAsync()
        {
            List<TransportStation> stations = await GetStationsAsync();

            // Stops are stations with Main == 0.
            return stations.FindAll(x => x.Main == 0).Count > 0;
        }
        #endregion

        #region Main Methods
        /// <summary>
        /// Запрос query к базе данных с параметрами args
        /// </summary>
        /// <typeparam name="T">Класс возвращаемого объекта</typeparam>
        /// <param name="query">SQL запрос</param>
        /// <param name="args">параметры для SQL запроса</param>
        /// <returns>Список объектов</returns>
        private List<T> MainQuery<T>(string query, params object[] args) where T : new()
        {
            // Serialises use of the shared connection among thread-pool callers.
            lock (main)
            {
                return main.Query<T>(query, args);
            }
        }

        /// <summary>
        /// Запрос query к базе данных с параметрами args
        /// </summary>
        /// <typeparam name="T">Класс возвращаемого объекта</typeparam>
        /// <param name="query">SQL запрос</param>
        /// <param name="args">параметры для SQL запроса</param>
        /// <returns>Список объектов</returns>
        private async Task<List<T>> MainQueryAsync<T>(string query, params object[] args) where T : new()
        {
            return await Task.Run(() => {
                lock (main)
                {
                    return main.Query<T>(query, args);
                }
            });
        }

        /// <summary>
        /// Выполнить SQL запрос с параметрами
        /// Использовать когда не требуется получение данных из базы
        /// </summary>
        /// <param name="query">SQL запрос</param>
        /// <param name="args">параметры для SQL запроса</param>
        /// <returns>Успешность выполнения</returns>
        private async Task<bool> MainExec(string query, params object[] args)
        {
            // Errors are printed and returned as false rather than thrown.
            return await Task.Run(() => {
                bool result = false;
                try
                {
                    lock (main)
                    {
                        main.Execute(query, args);
                    }
                    result = true;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    result = false;
                }
                return result;
            });
        }

        #endregion

        #region Helpful Queries
        /// <summary>
        /// Builds WHERE text step by step. An empty start takes the condition as it is; otherwise
        /// it is joined with AND or OR. For example, "" then "a=1" gives "a=1", and adding "b=2"
        /// with and gives "a=1 AND b=2".
        /// </summary>
        private static string AddWhere(string @where, string condition, bool @and)
        {
            if (@where.Length == 0) @where = condition;
            else
            {
                @where += @and ? " AND " + condition : " OR " + condition;
            }
            return @where;
        }

        /// <summary>
        /// Converts degrees to radians, e.g. 180 becomes π.
        /// </summary>
        private static double DegToRad(double deg) => (deg * Math.PI / 180.0);
        #endregion
    }
}
