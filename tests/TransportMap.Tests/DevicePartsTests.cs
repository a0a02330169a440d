/*
 * Each test starts the app through AppRun, some with a fixed device location, and walks the steps
 * a user would take: the location permission, the locked schedule bar and terminal commands typed
 * into the search box. Results are read from the printed layer list or from the page each step
 * opens.
 */
using Xunit;

namespace TransportMap.Tests
{
    /// <summary>The head's device parts - location, the schedule bar's touch, the keyboard - used from the app's start.</summary>
    public class DevicePartsTests
    {
        [Fact]
        public void ShowMyLocationWithThePermissionGrantedDrawsTheUserAndOffersToMoveThere()
        {
            // West of the city: outside the map's first view.
            using var app = new AppRun(location: "51.0,16.5");
            app.Send("menu");
            app.WaitFor("? Menu");
            app.Send("answer Show my location");
            app.WaitFor("? Permission");
            app.Send("answer Allow");
            // Because the location is outside the first view, a dialog offers to move there; after
            // OK, the user source holds one feature and its layer is visible.
            app.WaitFor("? You are outside the visible area");
            app.Send("answer OK");

            app.Send("layers");
            Assert.EndsWith(": 1 features", app.WaitFor("source s-user-location:"));
            Assert.EndsWith(" visible", app.WaitFor("layer l-user-location-custom "));
        }

        [Fact]
        public void ShowMyLocationWithThePermissionRefusedLeavesLocationOff()
        {
            using var app = new AppRun(location: "51.11,17.03");
            app.Send("menu");
            app.WaitFor("? Menu");
            app.Send("answer Show my location");
            app.WaitFor("? Permission");
            // With the permission denied, the user source stays empty and the menu still offers
            // "Show my location", so the user can choose it again.
            app.Send("answer Deny");

            app.Send("layers");
            Assert.EndsWith(": 0 features", app.WaitFor("source s-user-location:"));
            app.Send("menu");
            app.WaitFor("? Menu");
            app.WaitFor(") Show my location");
        }

        [Fact]
        public void ATapOnTheLockedScheduleBarOpensThePurchasePage()
        {
            using var app = new AppRun();
            app.Send("search 10");
            app.WaitFor("lines: ");
            app.Send("tap 1");
            // The test waits for the schedule bar of the selected line before touching it; the
            // purchase page opening shows that the schedule is locked.
            app.PageWith("scheduleBar: Schedule");

            app.Send("touch schedule");

            app.WaitFor("page: PurchasePage");
        }

        [Fact]
        public void ATerminalScriptTypedInTheSearchBoxRunsAndHidesTheKeyboard()
        {
            using var app = new AppRun();
            // A script is commands ended by ";", run by "go"; the terminal is enabled first,
            // before the hide_layer script is sent.
            app.Send("search enable_terminal;go;");
            app.WaitFor("(keyboard hidden)");
            app.WaitFor("Terminal enabled");

            app.Send("search hide_layer=l-station-m;go;");

            app.WaitFor("(keyboard hidden)");
            app.WaitFor("Layer l-station-m has beed hidden");
            app.Send("layers");
            // A hidden layer is listed with visibility "none", the Mapbox value for a layer that
            // is not drawn.
            Assert.EndsWith(" none", app.WaitFor("layer l-station-m "));
        }
    }
}
