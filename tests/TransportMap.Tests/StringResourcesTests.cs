/*
 * Checks lookup by tag in two builds of Resources.StringResources: the app's own, reached through
 * the extern alias "shipped", and one compiled into the test assembly that reads a small test
 * table. Known tags give their text, including format slots; unknown tags throw. A repeated tag
 * keeps its first row, and an empty cell in the chosen language falls back to English.
 */
extern alias shipped;

using System;
using Xunit;
using Shipped = shipped::Resources.StringResources;

namespace TransportMap.Tests
{
    public class StringResourcesTests
    {
        [Fact]
        public void KnownTagGivesItsEnglishTextFromTheShippedTable()
        {
            Assert.Equal("Saved routes", Shipped.Get("route_page_title"));
            Assert.Equal("Downloading the map: 42%", string.Format(Shipped.Get("map_downloading"), 42));
        }

        [Fact]
        public void UnknownTagThrows()
        {
            Exception e = Assert.Throws<Exception>(() => Shipped.Get("no_such_tag"));
            Assert.Contains("no_such_tag", e.Message);
        }

        [Fact]
        public void FirstRowOfARepeatedTagWins()
        {
            // The loader compiled into this assembly reads Data/RepeatedTag.csv.
            Assert.Equal("Hello", Resources.StringResources.Get("greeting"));
            Assert.Equal("Bye", Resources.StringResources.Get("farewell"));
        }

        [Fact]
        public void AnEmptyCellInTheChosenLanguageFallsBackToEnglish()
        {
            Resources.Language.Current = "pl";
            try
            {
                Assert.Equal("Cześć", Resources.StringResources.Get("greeting"));
                Assert.Equal("Bye", Resources.StringResources.Get("farewell"));
            }
            finally
            {
                // Language.Current is static and shared by all tests, so finally restores the
                // default even when an assertion fails, keeping later lookups in English.
                Resources.Language.Current = Resources.Language.DEFAULT_LANG;
            }
        }
    }
}
