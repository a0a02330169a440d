/*
 * Builds a route from two ways that meet at station b, round-trips it through Json.NET, and checks
 * that its hash, stops, end names, colours and creation time come back unchanged.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TransportMap.Model;
using Xunit;

namespace TransportMap.Tests
{
    public class SavedRouteTests
    {
        [Fact]
        public async Task SavedRouteReadsBackWithItsStopsAndHash()
        {
            var main = await SampleDatabaseTests.Db.GetMainStationsAsync();
            TransportStation a = main.Single(s => s.Name == "Dworzec Główny"), b = main.Single(s => s.Name == "Plac Grunwaldzki"), c = main.Single(s => s.Name == "Biskupin");
            // As MapVM adds a station: the next way starts where the last one ended.
            var ways = new ObservableCollection<TransportWay> { new TransportWay { StationA = a, StationB = b }, new TransportWay { StationA = b, StationB = c } };

            TransportRoute route = TransportRoute.FromWays(ways);
            // Saved and loaded as MapVM.SaveRoutes and LoadRoutes do.
            TransportRoute loaded = JsonConvert.DeserializeObject<TransportRoute>(JsonConvert.SerializeObject(route));

            // Hash and Stops list each way's A and then its B, so b appears twice, as in a_b_b_c,
            // with an underscore after every ID, the last included.
            Assert.Equal($"ROUTE_{a.StationID}_{b.StationID}_{b.StationID}_{c.StationID}_", loaded.Hash);
            Assert.Equal(new[] { a.StationID, b.StationID, b.StationID, c.StationID }, loaded.Stops);
            // StationFrom comes from the first way's A and StationTo from the last way's B.
            Assert.Equal(("Dworzec Główny", "Biskupin", route.ColorValueFrom, route.ColorValueTo, route.Created),
                (loaded.StationFrom, loaded.StationTo, loaded.ColorValueFrom, loaded.ColorValueTo, loaded.Created));
        }
    }
}
