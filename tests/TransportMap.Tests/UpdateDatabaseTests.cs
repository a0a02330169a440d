using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Servers;
using Xunit;

namespace TransportMap.Tests
{
    /// <summary>An update replaces the database file the other database tests read, so these run alone.</summary>
    [CollectionDefinition(nameof(UpdateDatabaseTests), DisableParallelization = true)]
    public class UpdateDatabaseCollection { }

    /// <summary>The database update from the update API of the server stand-in.</summary>
    [Collection(nameof(UpdateDatabaseTests))]
    public class UpdateDatabaseTests
    {
        static StubServer Serve(string databases)
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            var server = new StubServer(port, null, databases);
            server.Start();
            Environment.SetEnvironmentVariable("TRANSPORTMAP_UPDATE_URL", $"http://127.0.0.1:{port}{StubServer.UPDATE_PATH}");
            return server;
        }

        static TestPreferences Installed(int version)
        {
            var pref = new TestPreferences();
            pref.SetInt("main_db_version", version);
            return pref;
        }

        [Fact]
        public async Task NewerDatabaseOnTheServerReplacesTheInstalledOne()
        {
            string databases = Directory.CreateTempSubdirectory("transportmap-databases-").FullName;
            File.Copy(Path.Combine(AppContext.BaseDirectory, "databases", "29_701.sqlite"), Path.Combine(databases, "29_701.sqlite"));
            using var server = Serve(databases);
            AppItemDatabase db = SampleDatabaseTests.Db;
            var pref = Installed(App.LOCAL_SRC_DB_VERSION);
            Assert.DoesNotContain(await db.GetMainStationsAsync(), s => s.Name == "Plac Bema");

            int remote = await AppItemDatabase.GetRemoteDatabaseVersionAndCheckValueWithLocal(pref);
            Assert.Equal(701, remote);
            Assert.True(await db.Update(pref, remote));

            Assert.Equal(701, pref.GetInt("main_db_version"));
            Assert.Contains(await db.GetMainStationsAsync(), s => s.Name == "Plac Bema");

            // The sample database back, as a newer one, for the tests that read it.
            using (Stream sample = typeof(App).Assembly.GetManifestResourceStream("TransportMap.Assets.src.sqlite"))
            using (FileStream file = File.Create(Path.Combine(databases, "29_702.sqlite")))
                sample.CopyTo(file);
            Assert.True(await db.Update(pref, 702));
            Assert.DoesNotContain(await db.GetMainStationsAsync(), s => s.Name == "Plac Bema");
            Directory.Delete(databases, true);
        }

        [Fact]
        public async Task ServerWithNothingNewerOffersNoUpdate()
        {
            using var server = Serve(Path.Combine(AppContext.BaseDirectory, "databases"));

            Assert.Equal(-1, await AppItemDatabase.GetRemoteDatabaseVersionAndCheckValueWithLocal(Installed(701)));
        }

        [Fact]
        public async Task FailedDownloadLeavesTheInstalledDatabase()
        {
            string empty = Directory.CreateTempSubdirectory("transportmap-databases-").FullName;
            using var server = Serve(empty);
            var pref = Installed(App.LOCAL_SRC_DB_VERSION);

            Assert.False(await SampleDatabaseTests.Db.Update(pref, 701));

            Assert.Equal(App.LOCAL_SRC_DB_VERSION, pref.GetInt("main_db_version"));
            Assert.Equal(16, (await SampleDatabaseTests.Db.GetStationsAsync(true)).Count(s => s.Main == 1));
            Directory.Delete(empty);
        }
    }
}
