/*
 * Runs the data layer's queries against the sample database embedded in the app and checks their
 * exact results. These cover line order and colours, main and last stations, each line's ordered
 * station pairs, line paths and plate labels, schedules, the lines two stations share, and Graph's
 * shortest path. Every test reaches the database through the Db property, which SavedRouteTests
 * also uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TransportMap.Data;
using TransportMap.Model;
using Xunit;

namespace TransportMap.Tests
{
    /// <summary>The queries of AppItemDatabase and FeatureProvider on the embedded sample database.</summary>
    public class SampleDatabaseTests
    {
        /// <summary>
        /// Init runs on every read of Db from tests of different classes, which xUnit runs in
        /// parallel by default; this lock keeps two Init calls from overlapping.
        /// </summary>
        static readonly object initLock = new object();

        internal static AppItemDatabase Db
        {
            get
            {
                // Opened as the app opens it: the embedded src.sqlite is copied out on first use.
                lock (initLock) AppItemDatabase.Init(new TestPreferences(), "");
                return App.Database;
            }
        }

        /// <summary>
        /// Single throws when no main station has the name, or when more than one does.
        /// </summary>
        static async Task<TransportStation> Station(string name) => (await Db.GetMainStationsAsync()).Single(s => s.Name == name);

        [Fact]
        public async Task LinesComeInTypeOrderWithDecodedNamesAndColours()
        {
            List<TransportLine> lines = await Db.GetLinesAsync();

            Assert.Equal(new[] { "2", "8", "10", "106", "145" }, lines.Select(l => l.Name));
            // Each line's transport type must put trams 2, 8 and 10 ahead of buses 106 and 145.
            Assert.Equal(new[] { TransportType.Tram, TransportType.Tram, TransportType.Tram, TransportType.Bus, TransportType.Bus }, lines.Select(l => l.GetTransportType()));
            Assert.Equal("E53935", lines[0].Color);
            // The colour list is indexed from zero, so index 2 is its third colour.
            Assert.Equal("FDD835", (await Db.GetColorsAsync())[2]);
        }

        [Fact]
        public async Task MainStationsHaveTheirStopsAndTramTerminiAreLastStations()
        {
            List<TransportStation> main = await Db.GetMainStationsAsync();
            List<TransportStation> last = await Db.GetLastStationsAsync();

            Assert.Equal(16, main.Count);
            Assert.Contains(main, s => s.Name == "Łokietka");
            Assert.True(await Db.HasStopsAsync());
            // Biskupin ends a tram line; Sępolno ends only a bus line.
            Assert.Contains(await Station("Biskupin"), last);
            Assert.DoesNotContain(await Station("Sępolno"), last);

            // Plac Grunwaldzki has two stops of its own, each with the secondary station style
            // st-sec.
            List<TPointFeature> stops = await new FeatureProvider().GetStationFeaturesAsync(-1, (await Station("Plac Grunwaldzki")).StationID);
            Assert.Equal(2, stops.Count);
            Assert.All(stops, p => Assert.Equal("st-sec", p.Attributes["STYLE"]));

            // A main station without stops of its own is the centre of its connection circle.
            TPointFeature lone = await new FeatureProvider().GetStationConnectionFeaturesAsync(new TransportStation { StationID = 999, Main = 1, Lat = 51.1, Lon = 17.0 });
            // A station without stops gets radius "0", and its circle sits on the station's own
            // coordinates.
            Assert.Equal((51.1, 17.0, "0"), (lone.Lat, lone.Lon, lone.Attributes["STATIONRADIUS1"]));
        }

        [Fact]
        public async Task PairsFollowEachLineInRouteOrder()
        {
            List<TransportPairWithLine> pairs = await Db.GetPairsAsync();
            var tram2 = pairs.FindAll(p => p.LineID == 1);

            Assert.Equal(new[] { "Biskupin", "Ogród Zoologiczny", "Plac Grunwaldzki", "Galeria Dominikańska", "Świdnicka" }, tram2.Select(p => p.NameA));
            // The pairs chain: each pair starts where the one before ended, so the second pair
            // starts at Ogród Zoologiczny, where the first one ends.
            Assert.Equal(tram2.Skip(1).Select(p => p.StationIDA), tram2.SkipLast(1).Select(p => p.StationIDB));
            Assert.Equal("Dworzec Główny", tram2.Last().NameB);
            // Galeria Dominikańska - Plac Grunwaldzki is one pair shared by trams 2 and 10.
            Assert.Equal(new[] { 1, 3 }, pairs.FindAll(p => p.ID == tram2[2].ID).Select(p => p.LineID));
        }

        [Fact]
        public async Task EveryPathOfALineKeepsTheNameOfItsPlate()
        {
            // As PlateDrawer names the plates of tram 10's pairs.
            (await Db.GetPairsAsync()).FindAll(p => p.LineID == 3).ForEach(p => p.LabelName = "LABELID3");

            List<TLineFeature> paths = await FeatureProvider.GetLineFeaturesAsync(3);

            Assert.NotEmpty(paths);
            Assert.All(paths, f => Assert.Equal("LABELID3", f.Attributes["LABELID"]));
        }

        [Fact]
        public async Task ScheduleHoldsFullRunsWithWeekdaysFirst()
        {
            TransportLine tram10 = (await Db.GetLinesAsync()).Single(l => l.Name == "10");
            List<Schedule> schedule = await tram10.GetScheduleAsync();

            // The short run from Plac Jana Pawła II is left out.
            Assert.Equal(new[] { "1111100", "1111100", "0000011", "0000011" }, schedule.Select(s => s.Days));
            Assert.Equal("Leśnica", (await schedule[0].GetFirstStation()).Name);
            Assert.Equal(7, schedule[0].StationsCount);
            Assert.True(schedule[2].HasExceptionsBool());
            Assert.True(await Db.HasSheduleAsync());
        }

        [Fact]
        public async Task WayBetweenTwoStationsFollowsTheLineTheyShare()
        {
            var way = new TransportWay { StationA = await Station("Dworzec Główny"), StationB = await Station("Plac Grunwaldzki") };

            // Tram 2 is the only line the two stations share, and its path between them has style
            // "st-r".
            Assert.Equal(new[] { "2" }, (await Db.GetLinesAcrossAsync(way.GetLinesAcrossIDs())).Select(l => l.Name));
            TLineFeature line = Assert.Single(await new FeatureProvider().GetLineFeaturesAcrossAsync(new[] { way }));
            Assert.Equal("st-r", line.Attributes["STYLE"]);
            // Dworzec Główny, Świdnicka, Galeria Dominikańska, Plac Grunwaldzki.
            Assert.Equal(new[] { 51.0986, 51.1046, 51.1077, 51.1118 }, line.Lat);

            // Biskupin and Krzyki share no line, so no line IDs come back.
            Assert.Empty(TransportWay.GetLinesAcrossIDs(await Station("Biskupin"), await Station("Krzyki")));
        }

        [Fact]
        public void GraphFindsTheFewestEdgesAndThrowsForAnUnreachedStation()
        {
            // The edges are 1-2, 2-3, 3-4 and 1-4, and 5 has none: the path from 1 to 4 takes the
            // single edge 1-4 rather than the three-edge 1-2-3-4, and it lists both ends. Since 5
            // is never reached, looking up its path throws KeyNotFoundException.
            var graph = new Graph<int>(new[] { 1, 2, 3, 4, 5 }, new[] { Tuple.Create(1, 2), Tuple.Create(2, 3), Tuple.Create(3, 4), Tuple.Create(1, 4) });
            var path = graph.ShortestPathFunction(graph, 1);

            Assert.Equal(new[] { 1, 4 }, path(4));
            Assert.Throws<KeyNotFoundException>(() => path(5));
        }
    }
}
