using TransportMap.Model;
using Xunit;

namespace TransportMap.Tests
{
    public class SearchNameTests
    {
        [Fact]
        public void PolishNameIsFoundByItsAsciiSpelling()
        {
            var station = new TransportStation { Name = "Zażółć Gęślą Jaźń, ŁÓDŹ" };

            // The search compares SimplifiedName with the typed text, transliterated, in upper case.
            Assert.Equal("ZAZOLC GESLA JAZN, LODZ", station.SimplifiedName);
        }
    }
}
