/*
 * Checks the browser of each page request against the supported-browser patterns in configuration
 * and, on the first visit with an unsupported user agent, stops the request with an error page.
 * The page lists the tested browsers and offers a link to continue. A cookie keyed on the user
 * agent records that the check ran.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;
using Tridion.Web.UI.Core.Resources;

namespace Tridion.Web.UI.Core.Http
{
    /// <summary>
    /// Checks the browser
    /// </summary>
    public class BrowserCheckModule : IHttpModule
    {
        /// <summary>
        /// Init
        /// </summary>
        /// <param name="application">HttpApplication</param>
        public void Init(HttpApplication application)
        {
            // Registered for PostAuthorizeRequest, so the check runs after authorization on every
            // request.
            application.PostAuthorizeRequest += new EventHandler(CheckSupportedBrowser);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Noop
        }

        /// <summary>
        /// Check supported browser
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="args">EventArgs</param>
        private void CheckSupportedBrowser(object sender, EventArgs args)
        {
            HttpRequest request = HttpContext.Current.Request;

            // Only .aspx pages are checked, and only when no "mode" value is present; Params
            // covers query string, form, cookies and server variables.
            if (String.Compare(System.IO.Path.GetExtension(request.Path), ".aspx", true) == 0 && String.IsNullOrEmpty(request.Params["mode"]))
            {
                // A missing user agent becomes the empty string, which then matches only patterns
                // that accept empty input.
                string userAgent = request.UserAgent ?? String.Empty;

                // The key is the user agent's hash in hexadecimal, for example a hash of 0x1A2B
                // gives "B:1A2B".
                string cookieKey = ("B:" + userAgent.GetHashCode().ToString("X"));

                bool blnSupported;

                //Browser has been checked earlier, no need to recheck.
                if (request.Cookies[cookieKey] == null)
                {
                    // Only the cookie's presence matters; its value is never read.
                    blnSupported = false;
                    XmlNodeList nodeList = ConfigurationManager.GetXmlNodeList("/cfg:Configuration/cfg:servicemodel/cfg:client/cfg:supportedbrowsers/cfg:browser/@regExp");
                    foreach (XmlAttribute attribute in nodeList)
                    {
                        // Patterns are tried in configuration order, and the first match marks the
                        // browser as supported.
                        Regex regEx = new Regex(attribute.Value);
                        Match m = regEx.Match(userAgent);
                        if (m.Success)
                        {
                            blnSupported = true;
                            break;
                        }
                    }

                    //Adding a Cookie to avoid Browser Check every time.
                    HttpCookie c = new HttpCookie(cookieKey);
                    c.HttpOnly = true;
                    // The cookie is added before any error is thrown, so the next request from the
                    // same user agent skips the check; this is why the error page's link only
                    // reloads the page.
                    c.Expires = System.DateTime.Now.AddDays(6);  //Longer than the length of the login;
                    HttpContext.Current.Response.Cookies.Add(c);

                    if (!blnSupported)
                    {
                        // Lists only browsers without a notTested attribute as recommendations.
                        XmlNodeList knownBrowsers = ConfigurationManager.GetXmlNodeList("/cfg:Configuration/cfg:servicemodel/cfg:client/cfg:supportedbrowsers/cfg:browser[not(@notTested)]/@name");
                        string[] browserList = new string[knownBrowsers.Count];
                        int index = 0;
                        foreach (XmlAttribute attribute in knownBrowsers)
                        {
                            browserList[index++] = (string)attribute.Value;
                        }

                        string clientMessage = Tridion_Web_Core_Strings.NotSupportedBrowser;

                        // Doubled braces emit literal braces for the script function; the
                        // placeholders are the extended message, the recommendations text, the
                        // browser names joined with line breaks, the current path and query as the
                        // link target, and the continue text.
                        string message = String.Format(
                                @"
							<script type=""text/javascript"">
								function linkOnClick()
								{{
									location.reload();
									return false;
								}}
							</script>
							{0}<br /><br />{1}<br /><br />{2}<br /><br /><a href=""{3}"" onclick=""return linkOnClick()"">{4}</a>", Tridion_Web_Core_Strings.NotSupportedBrowserExtended, Tridion_Web_Core_Strings.BrowserRecommendations, string.Join("<br />", browserList), request.Url.PathAndQuery, Tridion_Web_Core_Strings.ContinueAnyway);

                        Exception exception = new Exception(message);

                        HttpException ex = new HttpException(clientMessage, exception);
                        // The short message becomes the HttpException text, and the HTML page is
                        // carried as the inner exception's message.
                        throw ex;
                    }
                }
            }
        }
    }
}
