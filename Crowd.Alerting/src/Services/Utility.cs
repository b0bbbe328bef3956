using System;
using System.Globalization;

namespace Crowd.Alerting.Services
{
    /// <summary>
    /// Number and distance helpers for map coordinates, and texts for times.
    /// </summary>
    public static class Utility
    {
        private const double EarthRadiusKM = 6371.0;
        private const double KMPerDegreeLat = 110.574;
        private const double KMPerDegreeLonAtEquator = 111.320;

        /// <summary>
        /// Reads a coordinate written with either a dot or a comma as decimal mark; 0 when it
        /// is not a number.
        /// </summary>
        public static double ConvertStringToDouble(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return 0;

            double result;
            if (double.TryParse(value.Trim().Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out result))
                return result;

            return 0;
        }

        public static double GetDoubleFromStringPosition(string value)
        {
            return ConvertStringToDouble(value);
        }

        /// <summary>
        /// Degrees of latitude that span the given kilometres.
        /// </summary>
        public static double GetKMInLat(double km)
        {
            return km / KMPerDegreeLat;
        }

        /// <summary>
        /// Degrees of longitude that span the given kilometres at the given latitude.
        /// </summary>
        public static double GetKMInLon(double lat, double km)
        {
            return km / (KMPerDegreeLonAtEquator * Math.Cos(lat * Math.PI / 180.0));
        }

        /// <summary>
        /// Precision (geohash length) for grouping points in a region of the given radius: the
        /// wider the region, the coarser the cells.
        /// </summary>
        public static int GetPrecisionFromKM(double km)
        {
            if (km > 2500) return 1;
            if (km > 630) return 2;
            if (km > 78) return 3;
            if (km > 20) return 4;
            if (km > 2.4) return 5;
            if (km > 0.61) return 6;
            return 7;
        }

        /// <summary>
        /// Great-circle distance in kilometres (haversine).
        /// </summary>
        public static double DistanceBetweenPlacesKM(double lat1, double lon1, double lat2, double lon2)
        {
            double dLat = (lat2 - lat1) * Math.PI / 180.0;
            double dLon = (lon2 - lon1) * Math.PI / 180.0;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
                       + Math.Cos(lat1 * Math.PI / 180.0) * Math.Cos(lat2 * Math.PI / 180.0) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return EarthRadiusKM * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        /// <summary>
        /// Short text of the time an alert has been open; TimeToOpen is a time span such as
        /// "1.02:30:00" or "00:45:00". Empty when it cannot be read.
        /// </summary>
        public static string TimeToOpenTextSmall(string timeToOpen)
        {
            TimeSpan span;
            if (string.IsNullOrEmpty(timeToOpen) || !TimeSpan.TryParse(timeToOpen, CultureInfo.InvariantCulture, out span))
                return "";

            if (span.TotalDays >= 1)
                return string.Format("{0}d {1}h", (int)span.TotalDays, span.Hours);
            if (span.TotalHours >= 1)
                return string.Format("{0}h {1}m", (int)span.TotalHours, span.Minutes);
            return string.Format("{0}m", Math.Max(0, (int)span.TotalMinutes));
        }

        /// <summary>
        /// Date and time of a position, in local time; empty when unknown.
        /// </summary>
        public static string TimeToTextLong(DateTime? date)
        {
            if (!date.HasValue)
                return "";

            return date.Value.ToLocalTime().ToString("dd/MM/yyyy HH:mm");
        }
    }
}
