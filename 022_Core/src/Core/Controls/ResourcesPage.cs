/*
 * Page base class that serves control resources for its concrete type, as DrilldownListIFrameCSS
 * and ListIFrameCSS do through their ControlResources attributes. With mode=js or mode=css it
 * fetches a cached JS or CSS bundle built from GetType() and writes it with HTTP cache headers.
 * Any other mode writes no content and only sets cache headers or a 304 status.
 */
using System;
using System.Web;
using System.Web.UI;
using Tridion.Web.UI.Core;
using Tridion.Web.UI.Core.Common;

namespace Tridion.Web.UI.Controls
{
    public class ResourcesPage : Page
	{
        protected virtual TimeSpan? GetResourcesHttpCacheDuration()
        {
            // Null passes no explicit duration to OutputWithHTTPCacheHeaders. Subclasses override
            // this to set one.
            return null;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            ICachedResource cachedResource = null;
            string resourceKey;
   
            switch (Request.QueryString["mode"])
            {
                case "js":
                    {
                        Type controlType = GetType();
                        // The key combines the derived type's full name and GUID, so each subclass
                        // and each mode gets its own cache entry.
                        resourceKey = string.Format("type-js::{0}({1})", controlType.FullName, controlType.GUID);
                        cachedResource = CachedResourcesManager.GetResource(resourceKey, () => new CachedJsControlResources(controlType));
                        HttpUtilities.OutputWithHTTPCacheHeaders(cachedResource, this.GetResourcesHttpCacheDuration());
                        return;
                    }
                case "css":
                    {
                        Type controlType = GetType();
                        resourceKey = string.Format("type-css::{0}({1})", controlType.FullName, controlType.GUID);
                        cachedResource = CachedResourcesManager.GetResource(resourceKey, () => new CachedCssControlResources(controlType));
                        HttpUtilities.OutputWithHTTPCacheHeaders(cachedResource, this.GetResourcesHttpCacheDuration());
                        return;
                    }
            }

            HttpCachePolicy cache = Response.Cache;
            // When IsModifiedSinceAvailable is false, a public response is sent that is marked
            // modified now and given the configured max-age. Otherwise a 304 is returned with no
            // body.
            if (!HttpUtilities.IsModifiedSinceAvailable)
            {
                cache.SetCacheability(HttpCacheability.Public);
                cache.SetLastModified(DateTime.Now);
                cache.SetMaxAge(ConfigurationManager.HttpCacheDuration);
            }
            else
            {
                Response.StatusCode = 304;
                Response.StatusDescription = "Not modifed";
            }
        }
    }
}
