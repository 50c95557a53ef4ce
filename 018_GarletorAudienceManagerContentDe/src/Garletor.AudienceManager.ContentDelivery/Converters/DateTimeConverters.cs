using System;
using System.Globalization;

namespace Garletor.AudienceManager.ContentDelivery.Converters
{
    /// <summary>
    /// Format converter between date/times and ISO 8601 strings.
    /// </summary>
    internal static class DateTimeConverters
    {
        private const string Iso8601Format = "yyyy-MM-ddTHH:mm:ssK";

        /// <summary>
        /// From a date/time to an ISO 8601 string with its offset.
        /// </summary>
        public static string DateTimeToIso8601String(DateTime dateTime)
        {
            return dateTime.ToString(Iso8601Format, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// From an ISO 8601 string to a UTC date/time; a string without offset is local time unless assumeUniversal.
        /// </summary>
        public static DateTime Iso8601StringToDateTime(string iso8601, bool assumeUniversal)
        {
            var styles = DateTimeStyles.AdjustToUniversal | (assumeUniversal ? DateTimeStyles.AssumeUniversal : DateTimeStyles.AssumeLocal);
            return DateTime.Parse(iso8601, CultureInfo.InvariantCulture, styles);
        }
    }
}
