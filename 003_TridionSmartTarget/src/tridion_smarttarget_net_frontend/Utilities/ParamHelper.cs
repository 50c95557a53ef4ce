using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace Tridion.SmartTarget.Utils
{
    /// <summary>
    /// Encoding of query parameters and of the values inside an fh_location (special characters as \uXXXX).
    /// </summary>
    internal static class ParamHelper
    {
        private const string LocationSpecialCharacters = "/=<>{};,!$&\\";
        private static readonly Regex EscapedCharacter = new Regex(@"\\u([0-9a-fA-F]{4})");
        private static readonly string[] ReferrerSearchParameters = { "q", "p", "query" };

        public static string UrlEncode(string value)
        {
            return HttpUtility.UrlEncode(value);
        }

        public static string UrlDecode(string value)
        {
            return HttpUtility.UrlDecode(value);
        }

        /// <summary>
        /// Escapes the characters that delimit the parts of a location.
        /// </summary>
        public static string Escape(string value)
        {
            return EscapeWhere(value, c => LocationSpecialCharacters.IndexOf(c) >= 0 || c > 127);
        }

        /// <summary>
        /// Escapes the characters outside ASCII.
        /// </summary>
        public static string EscapeUnicode(string value)
        {
            return EscapeWhere(value, c => c > 127 || c == '\\');
        }

        public static string EscapeAttributeValue(string attributeName, string value)
        {
            // a second ID is already wrapped in braces
            return "secondid".Equals(attributeName, StringComparison.InvariantCultureIgnoreCase) ? value : Escape(value);
        }

        public static string Unescape(string value)
        {
            if (value == null)
            {
                return null;
            }
            return EscapedCharacter.Replace(value, m => ((char)int.Parse(m.Groups[1].Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture)).ToString());
        }

        /// <summary>
        /// Joins a Component and Component Template URI into one ID; escaped, the URI delimiters become underscores.
        /// </summary>
        public static string CombineUri(string componentUri, string templateUri, bool escape)
        {
            string combined = componentUri + "_" + templateUri;
            return escape ? combined.Replace(':', '_').Replace('-', '_') : combined;
        }

        /// <summary>
        /// The location of a Keyword within its Category (the Keyword's ID), or null for no Keyword.
        /// </summary>
        public static string GetLocationFromKeyword(TcmUri keyword)
        {
            if (keyword == null || keyword.ItemType != (int)ItemType.Keyword)
            {
                return null;
            }
            return keyword.ItemId.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The search terms a search engine put into the referring URL (q=, p= or query=), or null.
        /// </summary>
        public static string ParseReferrerQuery(string referrerUrl)
        {
            int start = referrerUrl?.IndexOf('?') ?? -1;
            if (start < 0)
            {
                return null;
            }
            var parameters = HttpUtility.ParseQueryString(referrerUrl.Substring(start + 1));
            foreach (string name in ReferrerSearchParameters)
            {
                if (!string.IsNullOrWhiteSpace(parameters[name]))
                {
                    return parameters[name];
                }
            }
            return null;
        }

        private static string EscapeWhere(string value, Func<char, bool> mustEscape)
        {
            if (value == null)
            {
                return null;
            }
            var result = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (mustEscape(c))
                {
                    result.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                }
                else
                {
                    result.Append(c);
                }
            }
            return result.ToString();
        }
    }
}
