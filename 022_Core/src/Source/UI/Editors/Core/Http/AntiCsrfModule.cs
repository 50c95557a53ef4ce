using System;
using System.Globalization;
using System.IO;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Web;
using System.Web.Configuration;

namespace Tridion.Web.UI.Core.Http
{
    /// <summary>
    /// This class checks the CSRF token. This is the FULL version, that takes expirey dates on the cookie/token into account.
    /// This version is recommended over the AntiCsrfBasicModule.
    /// </summary>
    public class AntiCsrfModule : IHttpModule
    {
        #region IHttpModule Members

        /// <summary>
        /// Inits the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        public void Init(HttpApplication context)
        {
            context.PostAuthenticateRequest += new System.EventHandler(context_ProcessRequest);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
        }

        #endregion

        /// <summary>
        /// This is the main method of the module. It is invoked on a WCF request only.
        /// It checks if the CSRF token cookie is present and not expired, and if the CSRF token header matches it.
        /// </summary>
        /// <param name="sender">The caller.</param>
        /// <param name="e"></param>
        private static void context_ProcessRequest(object sender, System.EventArgs e)
        {
            // tokenmaxage is an xsd:duration, e.g. "PT2H" for two hours. When it is absent the
            // maximum age is one hour.
            string maxAgeValue = ConfigurationManager.GetTextValue("/cfg:Configuration/cfg:servicemodel/cfg:client/cfg:csrf/@tokenmaxage");
            TimeSpan timeout = string.IsNullOrEmpty(maxAgeValue) ? new TimeSpan(1, 0, 0) : SoapDuration.Parse(maxAgeValue);

            HttpApplication app = (HttpApplication)sender;
            HttpContext context = app.Context;
            HttpRequest request = context.Request;

            // Only .svc requests are checked, case-insensitively.
            if (string.Compare(Path.GetExtension(request.FilePath), ".svc", true) == 0)
            {
                HttpCookie csrfTokenCookie = request.Cookies[ConfigurationManager.CsrfTokenCookieName];
                string csrftokencookievalue = null;

                //If the csrftoken cookie isn't there, or has expired it is not considered valid.
                bool csrftokencookieIsValid = false;
                if (csrfTokenCookie != null)
                {
                    csrftokencookievalue = csrfTokenCookie.Value;
                }
                if (!string.IsNullOrEmpty(csrftokencookievalue))
                {
                    //The cookie value has the form: token + '-' + hexadecimal ticks of the creation date.

                    //Check if it has expired.
                    var split = csrftokencookievalue.Substring(csrftokencookievalue.LastIndexOf("-") + 1);
                    // The GUID part contains hyphens, so only the segment after the last '-' is
                    // parsed. With no '-' at all, LastIndexOf gives -1 and the whole value is
                    // parsed.
                    if (!string.IsNullOrEmpty(split))
                    {
                        long value;
                        // A suffix that is not valid hex leaves the cookie invalid.
                        if (long.TryParse(split, NumberStyles.HexNumber, null, out value))
                        {
                            //The creation date is stored shifted back by 2000 years.
                            DateTime cookieValueDate = new DateTime(value);
                            // Only dates stored shifted back fall below year 1000; anything else
                            // is rejected.
                            if (cookieValueDate.Year < 1000)
                            {
                                //Correct it to the right date.
                                cookieValueDate = cookieValueDate.AddYears(2000);
                                //Check if the cookie is within the configured maximum age.
                                if (cookieValueDate < DateTime.Now)
                                {
                                    // Valid only if created in the past and within the timeout.
                                    // With the default hour, a cookie made 30 minutes ago passes
                                    // and one made 90 minutes ago fails.
                                    if (cookieValueDate > DateTime.Now.Add(-timeout))
                                    {
                                        csrftokencookieIsValid = true;
                                    }
                                }
                            }
                        }
                    }
                }

                //Check for the expiration of cookie/token.
                if (!csrftokencookieIsValid)
                {
                    //Not found/expired.
                    HttpResponse response = context.Response;
                    // The 409 carries a fresh cookie, so the client can retry with the new token
                    // in its header.
                    response.StatusCode = 409;

                    //Recreate the csrf token
                    csrfTokenCookie = new HttpCookie(ConfigurationManager.CsrfTokenCookieName, string.Format("{0}-{1}", Guid.NewGuid().ToString(), DateTime.Now.AddYears(-2000).Ticks.ToString("X").ToLower()));
                    //Must be JavaScript-readable.
                    csrfTokenCookie.HttpOnly = false;
                    //Cookie expires after the configured maximum age.
                    csrfTokenCookie.Expires = DateTime.Now.Add(timeout);
                    // The value is a new GUID, a hyphen, and the creation ticks shifted back 2000
                    // years in lowercase hex, matching what the check above parses.
                    response.SetCookie(csrfTokenCookie);

                    response.End();
                    // Keeps the header comparison from running against the rejected cookie.
                    return;
                }


                //Check if the service call has the CSRF token.
                string csrfHeader = request.Headers[ConfigurationManager.CsrfTokenHeaderName];

                // The header must equal the whole cookie value, date suffix included. A missing
                // header also fails.
                if (csrfHeader != csrftokencookievalue)
                {
                    //Not there or wrong.
                    HttpResponse response = context.Response;
                    response.StatusCode = 409;
                    response.End();
                }
            }
        }
    }
}
