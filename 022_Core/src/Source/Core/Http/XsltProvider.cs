using System;
using System.Web;
using System.Threading;
using System.Web.Caching;
using Tridion.Web.UI.Core.Resources;

namespace Tridion.Web.UI.Core.Http
{
    /// <summary>
    /// Serves XSLT files - handles XSLT transformations - currently used for the documents views.
    /// Handles localisation and comverts XSLT to JavaScript where possible.
    /// </summary>
    public class XsltProvider : IHttpHandler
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
            HttpRequest request = context.Request;
            HttpResponse response = context.Response;
            // The current UI culture's LCID. It is stored in the cookie below when it differs.
            string cachedForLanguage = Thread.CurrentThread.CurrentUICulture.LCID.ToString();

            string file = Utils.MapPath(request.Path);
            
            #region Client Language Bug Fix
            //When you force a document to open into your preffered langauge setting, the session override IIS setting is not picked up.
            //Reason being that the ClientState Class uses the value thats in Cache rather than the current setting,
            //The uThread Clilture used for the transforms is rightly updated to the correct client stat value, but
            //the Client State Class (where we need the office prefferences, do not get the correct value).

            //Fix: The HttpRequest and HttpResponse is available within the Transforms from where the ClientState
            //can get called so it should pick up the value correctly. (This is used only for TransformBuddy Helper Methods)
            //Note Session variable is not available, unless the web.config is updated to have session awareness,
            //But the config is updated on installation, so the first few excited people who load the explorer, will break.
            //Hence we need to get it back from the cookie (if it exists.)
            //We now want to store the Value in a cookie and retrieve it, for later use, the Value remains session awareness
            //on a single browser instance as the cookie is between server and web client, 
            //so a different client will not be affected and get the WRONG value.
            //Into cookie here
            #endregion
            string view = request.Params["forView"] ?? "";
            // A missing forView or forControl becomes an empty string before it is passed to
            // CachedXsltFile.
            string control = request.Params["forControl"] ?? "";

            // The cache key comes from GetXsltResourceName(request). The file is transformed only
            // on a miss.
            ICachedResource xslFile = CachedResourcesManager.GetResource(CachedResourcesManager.GetXsltResourceName(request), delegate
                                                                                                                              {
                                                                                                                                  return new CachedXsltFile(file, view, control);
                                                                                                                              });

            HttpCachePolicy policy = response.Cache;
            // Private: browsers may cache the response, shared proxies may not.
            policy.SetCacheability(HttpCacheability.Private);
            DateTime fileModifiedTime = xslFile.GetLastModifiedTime();
            // A modification time in the future is clamped to now, so Last-Modified never lies
            // ahead of the server clock.
            policy.SetLastModified(((fileModifiedTime > DateTime.Now) ? DateTime.Now : fileModifiedTime));
            // Expires after five seconds, so changes show up quickly while bursts of requests are
            // served from the browser cache.
            policy.SetExpires(DateTime.Now.Add(TimeSpan.FromSeconds(5)));

            string langueCookieName = CachedResourcesManager.GetXsltLanguageCookieName(request);
            HttpCookie langCookie = request.Cookies[langueCookieName];
            // The cookie is written only when it is missing or holds a different LCID, so
            // unchanged requests add no Set-Cookie header.
            if (langCookie == null)
            {
                //Create a Cookie as this is the first time, and so far so good!
                langCookie = new HttpCookie(langueCookieName);
                langCookie.Value = cachedForLanguage;
                langCookie.HttpOnly = true;  //Not accessible fro the client, but used for Value Passing.
                response.Cookies.Add(langCookie);
            }
            else if (langCookie.Value != cachedForLanguage)
            {
                //Update existing cookie
                langCookie.Value = cachedForLanguage;
                langCookie.HttpOnly = true;  //Not accessible fro the client, but used for Value Passing.
                response.Cookies.Add(langCookie);
            }
            //Cookied it!

            response.ContentType = xslFile.ContentType;
            xslFile.WriteContents(response);
            // Flush sends the response immediately.
            response.Flush();
        }

        #endregion
    }
}
