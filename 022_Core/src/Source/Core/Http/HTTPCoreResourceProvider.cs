using System.Linq;
using System.Web;
using System.Web.Hosting;
using Tridion.Web.UI.Core.Common;
using System.Web.Caching;
using Tridion.Web.UI.Core;

namespace Tridion.Web.UI.Core.Http
{
    /// <summary>
    /// Serves Tridion Client Framework core JavaScript resources.
    /// </summary>
    public class HTTPCoreResourceProvider : IHttpHandler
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
            // "cnt" selects which resource is served; "sav" switches the core to its standalone
            // group.
            string standaloneScript = context.Request.QueryString["sav"];
            string contentRequestParam = context.Request.QueryString["cnt"];

            ICachedResource result = null;

            CachedResourceType type = CachedResourceType.Any;
            // An unknown or missing "cnt" leaves result null and the response empty.
            switch (contentRequestParam)
            {
                case "core":
                     //This is to serve the main core framework
                    string groupname = "GARLETOR.Web.UI.ClientCore";
                    // Only the exact value "1" selects the standalone group. The group name is
                    // part of the cache key, so both builds are cached apart.
                    if (!string.IsNullOrEmpty(standaloneScript) && standaloneScript == "1")
                    {
                        //This is to serve the core framework with native standalone support
                        groupname = "GARLETOR.Web.UI.StandaloneCore";
                    }
                    //Either get the fully cached group from cache
                    result = CachedResourcesManager.GetResource("group-js::" + groupname, delegate
                    {
                        //Or create it and cache and return it
                        return new CachedJsGroup(groupname);
                    });
                    // The type is passed on to the cache-header output; configuration keeps
                    // CachedResourceType.Any.
                    type = CachedResourceType.Core;
                    break;
                case "models":
                     //This is to serve any models used in the data binding framework
                    result = CachedResourcesManager.GetResource("group-js::models", delegate
                    {
                        // The models resource is built from the same name it is cached under.
                        return new CachedJsModels("group-js::models");
                    });
                    type = CachedResourceType.Model;
                    break;
                case "config":

                    //This is to serve configuration JavaScript needed for async configuration loading
                    result = CachedResourcesManager.GetResource("group-js::configuration", delegate
                    {
                        return new CachedJsConfiguration();
                    });
                    break;
            }

            if (result != null)
            {
                // Nothing is written when result is null.
                HttpUtilities.OutputWithHTTPCacheHeaders(result, type);
            }
        }
        #endregion
    }
}
