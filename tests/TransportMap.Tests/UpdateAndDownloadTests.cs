using System;
using System.IO;
using Plugin.InAppBilling;
using TransportMap.Tests;
using Xunit;

/// <summary>
/// Run inside the app's process before its Main when a test starts it with this assembly as its
/// startup hook (AppRun's purchased): the test's own call registers the app's purchase.
/// </summary>
static class StartupHook
{
    public static void Initialize() => CrossInAppBilling.RegisterTestPurchase("YOUR_IN_APP_PRODUCT_ID", "test-purchase");
}

namespace TransportMap.Tests
{
    /// <summary>The database update from the server stand-in and the offline map download, in the running app.</summary>
    public class UpdateAndDownloadTests
    {
        [Fact]
        public void AcceptedUpdateThatFailsOnceIsTriedAgainAndShowsTheNewStation()
        {
            string databases = Directory.CreateTempSubdirectory("transportmap-db-").FullName;
            string newer = Path.Combine(databases, "29_701.sqlite");
            File.Copy(Path.Combine(AppContext.BaseDirectory, "databases", "29_701.sqlite"), newer);
            using var app = new AppRun(databases: databases);
            app.Rewind();
            app.WaitFor("? A new database");

            // The file is gone when the download asks for it.
            File.Move(newer, newer + ".away");
            app.Send("answer OK");
            app.WaitFor("? The database could not be downloaded. Try again?");
            app.Send("search Bema");
            app.WaitFor("results: none");

            File.Move(newer + ".away", newer);
            app.Send("answer OK");
            app.WaitFor("progress 100%");
            app.Send("layers");
            Assert.EndsWith(": 17 features", app.WaitFor("source s-stations:"));
            app.Send("search Plac Bema");
            Assert.Equal("stations: 1) Plac Bema", app.WaitFor("stations: "));
        }

        [Fact]
        public void WithNothingNewerNoAlertShowsAndTheLockedDownloadOpensThePurchasePage()
        {
            using var app = new AppRun();

            app.Send("fab");
            app.WaitFor("? Download the city map");
            app.Send("answer OK");
            app.WaitFor("page: PurchasePage");

            app.Send("answer OK");
            app.WaitFor("(nothing to answer)");
        }

        [Fact]
        public void PurchasedDownloadRunsToTheEndOnceThePermissionIsGiven()
        {
            using var app = new AppRun(purchased: true);
            app.Send("fab");
            app.WaitFor("? Download the city map");
            app.Send("answer OK");
            app.WaitFor("? Permission");
            app.Send("answer Deny");
            app.WaitFor("Snackbar: The offline map cannot be downloaded without the permission.");

            // Nothing is downloading, so the menu offers the download still.
            app.Send("answer OK");
            app.Send("menu");
            app.Send("answer Download offline map");
            app.WaitFor("? Download the city map");
            app.Send("answer OK");
            app.WaitFor("? Permission");
            app.Send("answer Allow");

            Assert.Matches(@"^progress ([0-9]|[1-9][0-9])% Downloading the map: \1%$", app.WaitFor("Downloading the map: "));
            app.WaitFor("Snackbar: The offline map has been downloaded.");
            Assert.Contains("<boolean name=\"IS_MAP_DOWNLOADED\" value=\"true\" />",
                File.ReadAllText(Path.Combine(app.FilesDir, "shared_prefs", "com.example.transport.wroclaw_preferences.xml")));
        }
    }
}
