using System.Web;
using Tridion.Web.UI.Core.Common;

namespace Tridion.Web.UI.Core.Http
{
    /// <summary>
    /// Serves JavaScript client framework files - referenced using the type="text/tridion-framework" attribute.
    /// </summary>
    public class JsProvider : IHttpHandler
    {
        #region IHttpHandler Members
        /// <summary>
        /// When implemented by a class, enables a <see cref="T:System.Web.IHttpHandler"/> instance to be reused for other requests.
        /// </summary>
        /// <value></value>
        /// <returns>true if the <see cref="T:System.Web.IHttpHandler"/> instance is reusable; otherwise, false.</returns>
        public bool IsReusable
        {
            get { return true; }
        }

        /// <summary>
        /// Enables processing of HTTP Web requests by a custom HttpHandler that implements the <see cref="T:System.Web.IHttpHandler"/> interface.
        /// </summary>
        /// <param name="context">An <see cref="T:System.Web.HttpContext"/> object that provides references to the intrinsic server objects (for example, Request, Response, Application, and Server) used to service the HTTP request.</param>
        public void ProcessRequest(HttpContext context)
        {
            // Keyed by physical path with a "file-js::" prefix, distinct from the "file::" keys
            // used for CSS.
            string path = Utils.MapPath(context.Request.Path);
            string cachedResourceName = "file-js::" + path;

            // The factory runs only on a cache miss; later requests share the loaded file.
            ICachedResource file = CachedResourcesManager.GetResource(cachedResourceName, delegate
            {
                return new CachedJsFile(path);
            });

            HttpUtilities.OutputWithHTTPCacheHeaders(file);
        }

        #endregion
    }
}
