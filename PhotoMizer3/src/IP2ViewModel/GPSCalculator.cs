using System;
using System.Globalization;

namespace IP2ViewModel
{
    /// <summary>
    /// Writes a GPS position in degrees, minutes and seconds with its hemisphere, for example
    /// 48° 8' 14.40" N.
    /// </summary>
    class GPSCalculator
    {
        private readonly double latitude;

        private readonly double longitude;

        /// <param name="latitude">Degrees, north positive.</param>
        /// <param name="longitude">Degrees, east positive.</param>
        public GPSCalculator(double latitude, double longitude)
        {
            this.latitude = latitude;
            this.longitude = longitude;
        }

        public string sGPSLatitudeString()
        {
            return Format(latitude, "N", "S");
        }

        public string sGPSLongitudeString()
        {
            return Format(longitude, "E", "W");
        }

        /// <summary>
        /// The seconds are rounded to hundredths first, so 59.999 seconds carry over into the next
        /// minute.
        /// </summary>
        private static string Format(double degrees, string positive, string negative)
        {
            double seconds = Math.Round(Math.Abs(degrees) * 3600, 2);
            return string.Format(CultureInfo.InvariantCulture, "{0}° {1}' {2:0.00}\" {3}",
                (int)(seconds / 3600), (int)(seconds % 3600 / 60), seconds % 60, degrees < 0 ? negative : positive);
        }
    }
}
