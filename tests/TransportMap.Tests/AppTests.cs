using System;
using System.Linq;
using Xunit;

namespace TransportMap.Tests
{
    /// <summary>The Android head started through MainActivity on the stand-ins, driven as a user would.</summary>
    public class AppTests
    {
        static void TapStations(AppRun app, params (double lat, double lon)[] stations)
        {
            foreach (var (lat, lon) in stations)
            {
                app.Send(FormattableString.Invariant($"map {lat},{lon}"));
            }
        }

        [Fact]
        public void StartLoadsTheSampleDatabaseOntoTheMap()
        {
            using var app = new AppRun();

            app.Send("layers");

            Assert.DoesNotContain(" 0 layers", app.WaitFor("style "));
            Assert.DoesNotContain(": 0 features", app.WaitFor("source s-lines:"));
            Assert.DoesNotContain(": 0 features", app.WaitFor("source s-stations:"));
        }

        [Fact]
        public void SearchShowsTheLinesWhoseNameHasTheText()
        {
            using var app = new AppRun();

            app.Send("search 1");

            string[] lines = app.WaitFor("lines: ").Substring("lines: ".Length).Split("  ");
            Assert.All(lines, l => Assert.Contains("1", l.Substring(l.IndexOf(')') + 2)));
        }

        [Fact]
        public void TappingAFoundLineSelectsItOnTheMap()
        {
            using var app = new AppRun();
            app.Send("search 1");
            string first = app.WaitFor("lines: ").Split("  ")[0];

            app.Send("tap 1");

            Assert.Contains(first.Substring(first.IndexOf(')') + 2), app.PageWith("Schedule"));
            app.Send("layers");
            Assert.DoesNotContain(": 0 features", app.WaitFor("source s-line-sel:"));
        }

        [Fact]
        public void TappingTwoStationsOnALineBuildsAWayBetweenThem()
        {
            using var app = new AppRun();

            TapStations(app, app.TwoStationsOnALine());

            var page = app.PageWith("B");
            string from = page[page.IndexOf("A") + 1], to = page[page.IndexOf("B") + 1];
            Assert.NotEqual(from, to);
            Assert.NotEqual("B", from);
        }

        [Fact]
        public void ASavedRouteIsListedAfterARestartAndShownAgain()
        {
            string saved, filesDir;
            using (var app = new AppRun())
            {
                TapStations(app, app.TwoStationsOnALine());
                app.PageWith("B");
                app.Send("fab");
                app.WaitFor("page: RoutesPage");
                saved = app.WaitFor("1) From ");
                filesDir = app.FilesDir;
            }

            using (var app = new AppRun(filesDir))
            {
                app.Send("fab");
                app.WaitFor("page: RoutesPage");
                Assert.Equal(saved, app.WaitFor("1) "));
                app.Send("tap 1");
                app.WaitFor("page: MainPage");

                var page = app.PageWith("B");
                Assert.Contains($"From {page[page.IndexOf("A") + 1]} To {page[page.IndexOf("B") + 1]}", saved);
            }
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
            Assert.Equal("1) Unlock the app", app.Next().Trim());
            app.Send("answer 1");
            app.WaitFor("page: PurchasePage");

            app.Send("tap Unlock");
            app.WaitFor("? Snackbar:");
            app.Send("menu");
            app.WaitFor("? Menu");

            Assert.Equal("1) Unlock the app", app.Next().Trim());
        }
    }
}
