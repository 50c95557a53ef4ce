using System.IO;
using System.Web;

namespace Tridion.Web.UI.Core.Http
{
    /// <summary>
    /// This class checks the CSRF token. This is the BASIC version that doesn't take expirey on the token or cookie into account.
    /// Recommended is the full version, which is AntiCsrfModule.
    /// </summary>
    public class AntiCsrfBasicModule : IHttpModule
    {
        #region IHttpModule Members

        public void Init(HttpApplication context)
        {
            // Runs after authentication, before any handler executes.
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
        /// It checks if the CSRF token header is there.
        /// </summary>
        /// <param name="sender">The caller.</param>
        /// <param name="e"></param>
        private static void context_ProcessRequest(object sender, System.EventArgs e)
        {
            HttpApplication app = (HttpApplication)sender;
            HttpContext context = app.Context;
            HttpRequest request = context.Request;

            // Only .svc requests are checked, case-insensitively. Other paths pass untouched.
            if (string.Compare(Path.GetExtension(request.FilePath), ".svc", true) == 0)
            {
                string csrfHeader = request.Headers[ConfigurationManager.CsrfTokenHeaderName];
                // Only the presence of the header is checked, not its value.
                if (string.IsNullOrEmpty(csrfHeader))
                {
                    //Not there. For AJAX/WCF calls the CSRF token is always added.
                    HttpResponse response = context.Response;
                    // 409 Conflict, then End stops the request so the service is never invoked.
                    response.StatusCode = 409;
                    response.End();
                }
            }
        }
    }
}
