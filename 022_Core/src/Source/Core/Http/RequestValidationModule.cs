using System.Security.Permissions;
using System.Web;
using System.Web.Security;

namespace Tridion.Web.UI.Core.Http
{
    /// <summary>
    /// This class explicitly validates the Get and Post parameters to avoid potential XSS attacks
    /// </summary>
    public class RequestValidationModule : BaseHttpModule
    {
        /// <summary>
        /// This method is called when a new http request comes in
        /// </summary>
        /// <param name="context">The http context object</param>
        public override void OnBeginRequest(HttpContextBase context)
        {
            try
            {
                // Reading Params triggers ASP.NET request validation, which throws on suspect
                // input. The test exists only to touch the property.
                if (context.Request.Params == null)
                {
                }
            }
            catch (HttpRequestValidationException)
            {
                // The query string is URL-encoded before going into the message, so raw input is
                // not echoed.
                string queryParams = HttpUtility.UrlEncode(context.Request.QueryString.ToString());
                throw new HttpException(string.Format("Invalid query parameters \"{0}\".", queryParams));
            }
        }
    }
}
