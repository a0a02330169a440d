/*
 * Checks that Crypt.Encode gives lowercase hex which Decode turns back into the same Polish text,
 * and that the update seed decodes to at most ten even digits.
 */
using TransportMap.Data;
using Xunit;

namespace TransportMap.Tests
{
    public class CryptTests
    {
        [Fact]
        public void PolishNameRoundTripsAsLowercaseHex()
        {
            string encoded = Crypt.Encode("Dworzec Główny");

            // 16 UTF-8 bytes take a second, padding-only block.
            Assert.Matches("^[0-9a-f]{64}$", encoded);
            Assert.Equal("Dworzec Główny", Crypt.Decode(encoded));
        }

        [Fact]
        public void SeedHoldsUpToTenEvenDigitsOfTheClock()
        {
            Assert.Matches("^[02468]{0,10}$", Crypt.Decode(UpdateDatabase.GetSeed()));
        }
    }
}
