/*
 * Maps between request or response cookies named with the st_experiment_ prefix and
 * ExperimentCookies keyed by Experiment ID. Reading takes the ID from the cookie name after the
 * prefix and the chosen variant from the cookie value. Writing reverses this: the variant is
 * written as an invariant integer, with path / so that every page of the site receives the cookie.
 */
using System.Globalization;
using System.Web;
using System.Web.UI;
using Tridion.SmartTarget.Query;

namespace Tridion.SmartTarget.Utils
{
    /// <summary>
    /// Reads and writes the cookies that keep a visitor's chosen variant of each Experiment.
    /// </summary>
    internal static class CookieProcessor
    {
        private const string CookiePrefix = "st_experiment_";

        public static ExperimentCookies GetExperimentCookies(HttpRequest request)
        {
            var experimentCookies = new ExperimentCookies();
            foreach (string name in request.Cookies.AllKeys)
            {
                int chosenVariant;
                // Skips null names, names without the prefix, values that are not integers, and
                // repeated IDs, keeping the first one. For example, st_experiment_42=1 gives ID 42
                // with variant 1. ExpirationDate is not read back and keeps its default value.
                if (name != null && name.StartsWith(CookiePrefix) && !experimentCookies.ContainsKey(name.Substring(CookiePrefix.Length))
                    && int.TryParse(request.Cookies[name].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out chosenVariant))
                {
                    string experimentId = name.Substring(CookiePrefix.Length);
                    experimentCookies.Add(experimentId, new ExperimentCookie { ExperimentId = experimentId, ChosenVariant = chosenVariant });
                }
            }
            return experimentCookies;
        }

        /// <summary>
        /// Sets the cookies on the response; once the headers have gone out, writes a script that sets them instead.
        /// </summary>
        public static void SaveExperimentCookies(HttpResponse response, HtmlTextWriter writer, ExperimentCookies experimentCookies)
        {
            foreach (ExperimentCookie experimentCookie in experimentCookies.Values)
            {
                string name = CookiePrefix + experimentCookie.ExperimentId;
                string value = experimentCookie.ChosenVariant.ToString(CultureInfo.InvariantCulture);
                try
                {
                    // An HttpException from this call switches this cookie to the script written
                    // into the page below.
                    response.Cookies.Add(new HttpCookie(name, value) { Expires = experimentCookie.ExpirationDate, Path = "/" });
                }
                catch (HttpException)
                {
                    // The name is encoded for use inside the JavaScript string, the value is a
                    // plain integer, and the expiry date is converted to cookie date text.
                    writer.Write("<script>document.cookie='{0}={1}; expires={2}; path=/';</script>",
                        HttpUtility.JavaScriptStringEncode(name), value, DateTimeConverters.ToCookieExpiration(experimentCookie.ExpirationDate));
                }
            }
        }
    }
}
