/*
 * Each test starts the app in an AppRun, types commands into it as text ("search", "tap", "map
 * lat,lon", "fab", "back", "menu", "answer ...") and then checks what it prints about pages, map
 * layers or files. WaitFor returns a printed line holding the given text, PageWith the lines of a
 * page once one of them holds it, and Next the following line. Each check therefore depends on the
 * command before it having produced that output. A second AppRun given an earlier run's files
 * directory behaves as a restart of the same install.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace TransportMap.Tests
{
    /// <summary>The Android head started through MainActivity on the stand-ins, driven as a user would.</summary>
    public class AppTests
    {
        /// <summary>
        /// Coordinates are formatted with the invariant culture so the decimal separator is always
        /// a dot: (51.1, 17.03) becomes "map 51.1,17.03", and a comma locale cannot turn it into
        /// four numbers.
        /// </summary>
        static void TapStations(AppRun app, params (double lat, double lon)[] stations)
        {
            foreach (var (lat, lon) in stations)
            {
                app.Send(FormattableString.Invariant($"map {lat},{lon}"));
            }
        }

        /// <summary>The way panel once it shows a way's two stations: "transportWayView: A", from, "B", to, then the lines.</summary>
        static string[] Way(AppRun app)
        {
            // Single throws if the page has no transportWayView line or more than one; after the
            // split, index 1 holds the first station's name and index 3 the second's.
            return app.PageWith(" | B | ").Single(l => l.StartsWith("transportWayView: ")).Split(" | ");
        }

        [Fact]
        public void StartLoadsTheSampleDatabaseOntoTheMap()
        {
            using var app = new AppRun();

            app.Send("layers");

            // A zero count on the style or on either source means the sample database never
            // reached the map.
            Assert.DoesNotContain(" 0 layers", app.WaitFor("style "));
            Assert.DoesNotContain(": 0 features", app.WaitFor("source s-lines:"));
            Assert.DoesNotContain(": 0 features", app.WaitFor("source s-stations:"));
        }

        [Fact]
        public void SearchShowsTheLinesWhoseNameHasTheText()
        {
            using var app = new AppRun();

            app.Send("search 1");

            // The result is one line of entries split by two spaces, each like "1) 10"; the check
            // looks only past ") ", so an entry's own number "1)" cannot satisfy it.
            string[] lines = app.WaitFor("lines: ").Substring("lines: ".Length).Split("  ");
            Assert.All(lines, l => Assert.Contains("1", l.Substring(l.IndexOf(')') + 2)));
        }

        [Fact]
        public void SearchWithPolishLettersFindsTheStation()
        {
            using var app = new AppRun();

            app.Send("search świdn");

            // Lowercase "świdn" finding "Świdnicka" shows the search ignores case for Polish
            // letters, and Equal demands that it is the only station found.
            Assert.Equal("stations: 1) Świdnicka", app.WaitFor("stations: "));
        }

        [Fact]
        public void TappingAFoundLineSelectsItOnTheMap()
        {
            using var app = new AppRun();
            app.Send("search 1");
            string first = app.WaitFor("lines: ").Split("  ")[0];

            app.Send("tap 1");

            // PageWith waits for the page with the schedule bar, the sign that the selection
            // finished, before its search bar line is read; the bar must start with the line's
            // name from the first entry.
            Assert.Contains($"searchBar: {first.Substring(first.IndexOf(')') + 2)} | ", app.PageWith("scheduleBar: Schedule").Single(l => l.StartsWith("searchBar: ")));
            app.Send("layers");
            Assert.DoesNotContain(": 0 features", app.WaitFor("source s-line-sel:"));
        }

        [Fact]
        public void TappingTwoStationsOnALineBuildsAWayBetweenThem()
        {
            using var app = new AppRun();

            TapStations(app, app.TwoStationsOnALine());

            string[] way = Way(app);
            string from = way[1], to = way[3];
            // The two stations must differ, and the first one's field must not read "B", the label
            // that follows it in the panel.
            Assert.NotEqual(from, to);
            Assert.NotEqual("B", from);
        }

        [Fact]
        public void ASavedRouteIsListedAfterARestartAndShownAgain()
        {
            // saved and filesDir outlive the first run, so the second AppRun opens the same files
            // directory.
            string saved, filesDir;
            using (var app = new AppRun())
            {
                TapStations(app, app.TwoStationsOnALine());
                Way(app);
                app.Send("fab");
                app.WaitFor("page: RoutesPage");
                saved = app.WaitFor("1) From ");
                filesDir = app.FilesDir;
            }

            using (var app = new AppRun(filesDir))
            {
                app.Send("fab");
                app.WaitFor("page: RoutesPage");
                // After the restart, the first entry must match the line saved before, character
                // for character.
                Assert.Equal(saved, app.WaitFor("1) "));
                app.Send("tap 1");
                app.WaitFor("page: MainPage");

                string[] way = Way(app);
                // Opening the entry rebuilds the way, and its two station names must be the ones
                // the saved entry names.
                Assert.Contains($"From {way[1]} To {way[3]}", saved);
            }
        }

        static void OpenSavedRoute(AppRun app)
        {
            TapStations(app, app.TwoStationsOnALine());
            Way(app);
            app.Send("fab");
            app.WaitFor("page: RoutesPage");
            app.WaitFor("1) From ");
        }

        [Fact]
        public void ARemovedRouteLeavesTheListAndUndoBringsItBack()
        {
            using var app = new AppRun();
            OpenSavedRoute(app);

            // The snackbar is awaited before the page is read, so the removal has already been
            // carried out when the list is checked.
            app.Send("tap 1 delete_outline");
            app.WaitFor("? Snackbar: Route removed");
            Assert.DoesNotContain(app.PageWith("pageLabel: "), l => l.StartsWith("1) "));
            app.Send("answer Undo");

            Assert.StartsWith("1) From ", app.PageWith("1) ").Single(l => l.StartsWith("1) ")));
        }

        [Fact]
        public void BackClosesTheRoutesPageThenSendsTheAppToTheBackground()
        {
            using var app = new AppRun();
            OpenSavedRoute(app);

            // The first back leaves the routes page; only the second, from the main page, sends
            // the app to the background, and "open" must bring back the main page with its search
            // bar.
            app.Send("back");
            app.WaitFor("page: MainPage");
            app.Send("back");
            app.WaitFor("(the app went to the background)");
            app.Send("open");

            Assert.Contains(app.PageWith("searchBar: "), l => l.StartsWith("searchBar: "));
        }

        [Fact]
        public void MenuChoiceIsCarriedOut()
        {
            using var app = new AppRun();

            app.Send("menu");
            app.WaitFor("? Menu");
            app.Send("answer Share the app");

            Assert.Contains("android.intent.action.SEND", app.WaitFor("startActivity"));
        }

        [Fact]
        public void PurchasePageStaysLockedWithTheUnpaidStore()
        {
            using var app = new AppRun();
            app.Send("menu");
            app.WaitFor("? Menu");
            // Next reads the line after the menu header, so unlocking must be the menu's first
            // choice.
            Assert.Equal("1) Unlock the app", app.Next().Trim());
            app.Send("answer 1");
            app.WaitFor("page: PurchasePage");

            // Tapping Unlock ends in a snackbar, and the menu must still offer unlocking first
            // afterwards.
            app.Send("tap Unlock");
            app.WaitFor("? Snackbar:");
            app.Send("menu");
            app.WaitFor("? Menu");

            Assert.Equal("1) Unlock the app", app.Next().Trim());
        }

        [Fact]
        public void FeedbackFormFilledOnItsPageReachesTheServerAndThePageCloses()
        {
            using var app = new AppRun();
            app.Send("menu");
            app.WaitFor("? Menu");
            app.Send("answer Send feedback");
            app.WaitFor("message: Do you like the app?");
            // No to the opinion question brings a second message, and Yes to that one opens the
            // feedback page.
            app.Send("tap No");
            app.WaitFor("message: ");
            app.Send("tap Yes");
            app.WaitFor("page: FeedbackPage");

            app.Send("tap The map");
            app.Send("tap Type here");
            app.Send("type night buses");
            app.Send("tap Send");

            app.WaitFor("page: MainPage");
            // The log must hold exactly one line, ending in the JSON feedback array: the topic tag
            // and "need:" followed by the typed text.
            Assert.EndsWith("\"feedback\":[\"feedback_form_nw_map\",\"need:night buses\"]}", File.ReadAllLines(Path.Combine(app.FilesDir, "feedback.log")).Single());
        }
    }
}
