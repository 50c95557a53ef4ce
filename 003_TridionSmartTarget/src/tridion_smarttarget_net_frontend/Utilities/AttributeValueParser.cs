using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Tridion.SmartTarget.Utils
{
	/// <summary>
	/// Centralized xml attribute parser 
	/// </summary>
	internal static class AttributeValueParser 
	{
		/// <summary>
		/// Iterates over given collection of attribute strings and converts values to better primitive types return them
		/// Handles dates, timestamps and values with type marker.
		/// </summary>
		/// <param name="values">String values</param>
		public static List<object> GetTypedListValues(IEnumerable<object> values)
		{
			// A null input gives an empty list, never null.
			var typedVersions = values?.Select(GetTypedValue).ToList();

			if (typedVersions == null)
			{
				typedVersions = new List<object>();
			}

			return typedVersions;
		}

		/// <summary>
		/// Parses attribute values and converts to better typed primitive types 
		/// Handles dates, timestamps and values with type marker.
		/// </summary>
		/// <param name="value">String value</param>
		public static object GetTypedValue(object value)
		{
			if (value == null)
			{
				return null;
			}

			if (value is string)
			{
				var stringValue = (string)value;

				// Numbers are tried before dates, so a bare year like "2015" becomes 2015.0, not a
				// date. NumberStyles.Any also accepts thousands separators and parentheses, e.g.
				// "(1,000)" gives -1000.0.
				if (IsNumeric(stringValue))
				{
					return double.Parse(stringValue, NumberStyles.Any, CultureInfo.InvariantCulture);
				}

				var dateTime = IsDateTime(stringValue);

				if (dateTime != null)
				{
					return dateTime;
				}

				return stringValue;
			}

			// Every boxed numeric type, decimal and long included, is normalised to double.
			if (IsNumericType(value.GetType()))
			{
				return GetDoubleFromNumericType(value);
			}

			return value;
		}

		private static double GetDoubleFromNumericType(object value)
		{
			return Convert.ToDouble(value);
		}

		private static bool IsNumeric(string value)
		{
			double temp;
			return double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out temp) && !string.IsNullOrWhiteSpace(value);
		}

	    private static readonly HashSet<Type> NumericTypes = new HashSet<Type>
        {
            typeof(int), typeof(double), typeof(decimal),
            typeof(long), typeof(short), typeof(sbyte),
            typeof(byte), typeof(ulong), typeof(ushort),
            typeof(uint), typeof(float)
        };

        private static bool IsNumericType(Type myType)
        {
            return NumericTypes.Contains(Nullable.GetUnderlyingType(myType) ?? myType);
        }

        private static readonly string[] PossibleDateFormats =
        {
            "yyyy-MM-ddTHH:mm:ss.fffzzz",
            "yyyy-MM-ddTHH:mm:sszzzz",
            "yyyy-MM-ddTHH:mm:sszzz",
            "yyyy-MM-ddTHH:mm:sszz",
            "yyyy-MM-ddTHH:mm:sszz",
            "yyyy-MM-ddTHH:mm:ss.fffzzzz",
            "yyyy-MM-ddTHH:mm:ss K",
            "yyyy-MM-ddTHH:mm:ssK",
            "yyyy-MM-ddTHH:mm:ss",
            "yyyy-MM-dd",
            "dd/MM/yyyy",
            "dd/MM/yy"
        };

	    /// <summary>
	    /// Formats that carry an offset yield a local-time DateTime, because DateTimeStyles.None
	    /// converts the parsed instant to the machine's zone.
	    /// </summary>
	    internal static DateTime? IsDateTime(string value)
        {
	        DateTime dt;
	        if (DateTime.TryParseExact(value, PossibleDateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
	        {
	            return dt;
	        }

	        return null;
        }
	}
}
