/*
 * Converts a raw criteria value to a double when it looks numeric, to a DateTime when it matches
 * the fixed timestamp pattern, and otherwise returns the string unchanged.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Garletor.Web.Experience.Client.Utils
{
    public class DataTypeHelper
    {
        const string IntegerPattern        = @"^[\d]+$";
        const string FloatingPointPattern  = @"^[-+]?[0-9]*\.?[0-9]+([eE][-+]?[0-9]+)?$";
        const string DatePattern           = @"yyyy-MM-dd'T'HH:mm:ss.fffK";

        private DataTypeHelper()
        {
        }
        /// <summary>
        /// Integers also come back as double, for example "42" gives 42.0 and "-1.5e3" gives
        /// -1500.0, while "abc" stays a string. Parsing uses the invariant culture. A null value
        /// throws from Regex.IsMatch.
        /// </summary>
        public static object DetectAndCastType(string value)
        {
            //Integer or floating point
            if (Regex.IsMatch(value, IntegerPattern) || Regex.IsMatch(value, FloatingPointPattern))
            {
                double result;
                if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
                {
                    return result;
                }
            }
            else
            {
                // Dates are tried only for non-numeric input, and the text must include
                // milliseconds and a zone designator to match DatePattern exactly.
                if (DateTime.TryParseExact(value, DatePattern, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime result))
                {
                    return result;
                }
            }

            return value;
        }
    }
}
