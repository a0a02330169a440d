using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Servers;
using SQLite;

namespace TransportMap.Tests
{
    /// <summary>
    /// The app started as the README starts it (the AndroidHost program on the stand-ins), in a
    /// files folder of its own, with the app's servers on this machine (holding no newer
    /// database); actions go to its input, what it shows is read from its output.
    /// </summary>
    sealed class AppRun : IDisposable
    {
        readonly StubServer server;
        readonly Process process;
        readonly List<string> lines = new List<string>();
        int next;

        /// <param name="location">The device's location fix ("lat,lon"); none: location is off.</param>
        /// <param name="databases">The folder of databases the update server holds; none: an empty one.</param>
        /// <param name="purchased">The app's purchase registered in its store by StartupHook.</param>
        public AppRun(string filesDir = null, string location = null, string databases = null, bool purchased = false)
        {
            FilesDir = filesDir ?? Directory.CreateTempSubdirectory("transportmap-app-").FullName;
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "AndroidHost.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.Environment["ANDROID_FILES_DIR"] = FilesDir;
            start.Environment["ANDROID_LOCATION"] = location;
            int port = FeedbackManagerTests.FreePort();
            server = new StubServer(port, Path.Combine(FilesDir, "feedback.log"), databases ?? Directory.CreateTempSubdirectory("transportmap-db-").FullName);
            server.Start();
            start.Environment["TRANSPORTMAP_UPDATE_URL"] = $"http://127.0.0.1:{port}{StubServer.UPDATE_PATH}";
            start.Environment["TRIPHUB_URL"] = $"http://127.0.0.1:{port}{StubServer.FEEDBACK_PATH}";
            if (purchased)
            {
                start.Environment["DOTNET_STARTUP_HOOKS"] = typeof(StartupHook).Assembly.Location;
            }
            process = Process.Start(start);
            process.OutputDataReceived += (s, e) => Add(e.Data);
            process.ErrorDataReceived += (s, e) => Add(e.Data);
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            WaitFor("progress 100%");
        }

        public string FilesDir { get; }

        public void Send(string action) => process.StandardInput.WriteLine(action);

        /// <summary>The next line shown that contains the text (after the last one waited for).</summary>
        public string WaitFor(string text)
        {
            lock (lines)
            {
                DateTime end = DateTime.Now.AddSeconds(60);
                while (true)
                {
                    int found = lines.FindIndex(next, l => l.Contains(text));
                    if (found >= 0)
                    {
                        next = found + 1;
                        return lines[found];
                    }
                    if (DateTime.Now > end || !Monitor.Wait(lines, end - DateTime.Now))
                    {
                        throw new TimeoutException($"'{text}' not shown; the app showed:\n" + string.Join("\n", lines));
                    }
                }
            }
        }

        /// <summary>Waits from the first line shown again (for what may show while the app starts).</summary>
        public void Rewind()
        {
            lock (lines)
            {
                next = 0;
            }
        }

        /// <summary>The line shown after the last one waited for.</summary>
        public string Next() => WaitFor("");

        /// <summary>The open page's lines once one of them includes the text (asked again while the app works).</summary>
        public List<string> PageWith(string text)
        {
            for (int i = 0; ; i++)
            {
                Send("page");
                Send("?");
                WaitFor("page: ");
                var page = new List<string>();
                for (string line = Next(); !line.StartsWith("actions:"); line = Next())
                {
                    page.Add(line.Trim());
                }
                if (page.Any(l => l.Contains(text)) || i == 50)
                {
                    return page;
                }
                Thread.Sleep(200);
            }
        }

        /// <summary>Two main stations on a common line, from the app's own copy of the database.</summary>
        public (double lat, double lon)[] TwoStationsOnALine()
        {
            using (var db = new SQLiteConnection(Path.Combine(FilesDir, "dbsrc.sqlite"), SQLiteOpenFlags.ReadOnly))
            {
                List<Station> stations = db.Query<Station>("SELECT Lat, Lon, LinesAcrossId FROM t_station WHERE Main = ?", 1);
                return (from a in stations
                        from b in stations
                        where a != b && a.LinesAcrossId.Split(';').Intersect(b.LinesAcrossId.Split(';')).Any()
                        select new[] { (a.Lat, a.Lon), (b.Lat, b.Lon) }).First();
            }
        }

        public void Dispose()
        {
            if (!process.HasExited)
            {
                Send("quit");
                if (!process.WaitForExit(60000))
                {
                    process.Kill();
                }
            }
            server.Dispose();
        }

        void Add(string line)
        {
            if (line != null)
            {
                lock (lines)
                {
                    lines.Add(line);
                    Monitor.PulseAll(lines);
                }
            }
        }

        class Station
        {
            public double Lat { get; set; }

            public double Lon { get; set; }

            public string LinesAcrossId { get; set; }
        }
    }
}
