/*
 * Serves an XML file for the current UI culture, built through the shared resource cache from the
 * mapped file and the forView and forControl parameters. The response is privately cacheable for
 * five seconds, with Last-Modified clamped to now. It keeps the language cookie named by
 * GetXmlLanguageCookieName, which FileNotChangedModule checks before answering with 304.
 */
using System;
using System.Threading;
using System.Web;
namespace Tridion.Web.UI.Core.Http
{
	public class XmlProvider : IHttpHandler
	{
		#region IIHttpHandler members

		public bool IsReusable
		{
			get
			{
				return true;
			}
		}

		public void ProcessRequest(HttpContext context)
		{
			HttpRequest request = context.Request;
			HttpResponse response = context.Response;

			var language = Thread.CurrentThread.CurrentUICulture.LCID.ToString();
			var file = Utils.MapPath(request.Path);
			var view = request.Params["forView"] ?? "";
			var control = request.Params["forControl"] ?? "";

			// cached details per requested file, type and language
			string cacheKey = CachedResourcesManager.GetXmlResourceName(request);
			// A missing forView or forControl becomes an empty string. FileNotChangedModule uses
			// the same key and arguments.
			ICachedResource resource = CachedResourcesManager.GetResource(cacheKey, () => new CachedXmlFile(file, view, control));

			// configure response cache policy and direct to file after finish
			HttpCachePolicy cache = response.Cache;
			cache.SetCacheability(HttpCacheability.Private);
			var resourceModifiedTime = resource.GetLastModifiedTime();
			cache.SetLastModified(resourceModifiedTime > DateTime.Now ? DateTime.Now : resourceModifiedTime);
			cache.SetExpires(DateTime.Now + TimeSpan.FromSeconds(5));

			// add a cookie for correct cache behaviour
			string cookieName = CachedResourcesManager.GetXmlLanguageCookieName(request);
			HttpCookie languageCookie = request.Cookies[cookieName];
			// The cookie is sent only when it is missing or holds another LCID.
			if (languageCookie == null)
			{
				languageCookie = new HttpCookie(cookieName);
				languageCookie.Value = language;
				languageCookie.HttpOnly = true;
				response.Cookies.Add(languageCookie);
			}
			else if ((languageCookie.Value) != language)
			{
				languageCookie.Value = language;
				languageCookie.HttpOnly = true;
				response.Cookies.Add(languageCookie);
			}

			// write out server to browser
			response.ContentType = resource.ContentType;
			resource.WriteContents(response);

			response.Flush();
		}
		#endregion
	}
}
