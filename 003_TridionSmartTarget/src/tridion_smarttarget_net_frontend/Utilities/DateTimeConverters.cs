using System;
using System.Globalization;

namespace Tridion.SmartTarget.Utils
{
	/// <summary>
	/// Format converter between XD defined date/times and formatted strings.
	/// </summary>
	internal class DateTimeConverters
	{
		private const string Iso8601Format = "yyyy-MM-ddTHH:mm:ss";
		private const string Iso8601ExtendedFormat = "yyyy-MM-ddTHH:mm:sszzz";
		private const string CookieExpirationFormat = "ddd, dd-MMM-yyyy HH:mm:ss zzz";

		/// <summary>
		/// When set, this overrides TimeZoneOffset.GetInstance() in AddTimeZone.
		/// </summary>
		internal static TimeZoneOffset TimezoneOffsetUnittest;
		/// <summary>
		/// Adds the timezone to the given date.
		/// </summary>
		/// <param name="date">The date.</param>
		/// <returns>A new date with the timezone applied to the input date.</returns>
		public static DateTime AddTimeZone(DateTime date)
		{
			// Negative flips both parts, so Hours 5, Minutes 30, Negative shifts the date by -5h
			// -30m. A zero offset or no instance returns the date unchanged.
			var timeZone = TimezoneOffsetUnittest ?? TimeZoneOffset.GetInstance();
			if (timeZone == null)
                return date;

            if (timeZone.Hours == 0 && timeZone.Minutes == 0)
                return date;

            var hours = timeZone.Negative ? -timeZone.Hours : timeZone.Hours;
            var minutes = timeZone.Negative ? -timeZone.Minutes : timeZone.Minutes;

            date = date.AddHours(hours);
            date = date.AddMinutes(minutes);

            return date;
        }

		/// <summary>
		/// From a Date to iso 8601 formatted string.
		/// </summary>
		/// <param name="dateTime">The date time.</param>
		/// <returns></returns>
		public static string DateToIso8601(DateTime dateTime)
		{
			// No offset is written; the wall-clock value is formatted as it stands.
			return dateTime.ToString(Iso8601Format, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Converts a DateTime to an ISO-8601 extended string with a custom 'zzz' marker instead of just 'z'
		/// </summary>
		public static string DateToExtendedIso8601(DateTimeOffset dateTime)
		{
			// "zzz" writes the offset as hours and minutes with a colon, e.g. "+01:00".
			return dateTime.ToString(Iso8601ExtendedFormat, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// From a iso 8601 formatted string to a Date
		/// </summary>
		/// <param name="iso8601">The iso8601.</param>
		/// <returns></returns>
		public static DateTime Iso8601ToDate(string iso8601)
		{
			// Throws FormatException unless the text matches exactly, so a trailing offset or
			// fraction is rejected.
			return DateTime.ParseExact(iso8601, Iso8601Format, CultureInfo.InvariantCulture, DateTimeStyles.None);
		}

        /// <summary>
        /// Parse an ISO-8601 extended date (with a custom offset format that uses 'zzz' instead of just 'z')
        /// </summary>
        public static DateTimeOffset ExtendedIso8601ToDate(string iso8601)
        {
            return DateTimeOffset.ParseExact(iso8601, Iso8601ExtendedFormat, CultureInfo.InvariantCulture, DateTimeStyles.None);
        }

        public static string ToCookieExpiration(DateTime dateTime)
        {
            // Converted to UTC first. The invariant culture keeps day and month abbreviations in
            // English whatever the server culture is.
            return dateTime.ToUniversalTime().ToString(CookieExpirationFormat, CultureInfo.InvariantCulture);
        }
	}
}
