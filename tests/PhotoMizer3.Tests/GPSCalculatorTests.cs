/*
 * Tests the degrees, minutes and seconds text of GPSCalculator coordinates, with the hemisphere
 * taken from the sign.
 */
using IP2ViewModel;
using Xunit;

namespace PhotoMizer3.Tests
{
    public class GPSCalculatorTests
    {
        [Fact]
        public void Position_IsWrittenInDegreesMinutesAndSecondsWithItsHemisphere()
        {
            var position = new GPSCalculator(48.137333, -11.5753);

            Assert.Equal("48° 8' 14.40\" N", position.sGPSLatitudeString());
            Assert.Equal("11° 34' 31.08\" W", position.sGPSLongitudeString());
        }

        [Fact]
        public void Seconds_CarryOverIntoTheNextMinute()
        {
            // 0.0166666 degrees is 0.999996 minutes, so 0 minutes and 59.99976 seconds, which
            // rounds to 60.00 and must carry into 1' 0.00".
            Assert.Equal("10° 1' 0.00\" S", new GPSCalculator(-10.0166666, 0).sGPSLatitudeString());
        }
    }
}
