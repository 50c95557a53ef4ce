/*
 * Serves the localized JavaScript strings for the current UI culture from the shared resource
 * cache. The response is privately cacheable for five seconds, with a Last-Modified time never
 * later than now. It also keeps a language cookie holding the LCID, which FileNotChangedModule
 * checks before answering with 304.
 */
using System;
using System.Threading;
using System.Web;
namespace Tridion.Web.UI.Core.Http
{
	public class LocalizationStringsProvider : IHttpHandler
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
			int lcid = Thread.CurrentThread.CurrentUICulture.LCID;
			ICachedResource resource = CachedResourcesManager.GetResource(CachedResourcesManager.JsStringsResourceName, () => new CachedJsLocalizationResources(lcid));

			HttpResponse response = context.Response;

			HttpCachePolicy cache = response.Cache;
			cache.SetCacheability(HttpCacheability.Private);
			DateTime resourceModifiedTime = resource.GetLastModifiedTime();
			cache.SetLastModified(resourceModifiedTime > DateTime.Now ? DateTime.Now : resourceModifiedTime);
			cache.SetExpires(DateTime.Now + TimeSpan.FromSeconds(5));

			// add a cookie for JS string language to allow correct cache behaviour
			HttpCookie languageCookie = context.Request.Cookies[CachedResourcesManager.JsStringsLanguageCookieName];
			// The cookie is sent only when it is missing or holds another LCID, so unchanged
			// clients get no Set-Cookie.
			if (languageCookie == null)
			{
				languageCookie = new HttpCookie(CachedResourcesManager.JsStringsLanguageCookieName);
				languageCookie.Value = lcid.ToString();
				languageCookie.HttpOnly = true;
				response.Cookies.Add(languageCookie);
			}
			else if ((languageCookie.Value) != lcid.ToString())
			{
				languageCookie.Value = lcid.ToString();
				languageCookie.HttpOnly = true;
				response.Cookies.Add(languageCookie);
			}

			response.ContentType = resource.ContentType;
			resource.WriteContents(response);
			response.Flush();
		}
		#endregion
	}
}
