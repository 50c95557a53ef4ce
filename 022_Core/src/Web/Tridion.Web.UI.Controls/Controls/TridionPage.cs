/*
 * Base page whose output depends on the "mode" query string and on a TridionManager control found
 * anywhere in its control tree. Modes "js" and "css" stream a cached page resource, keyed by the
 * execution file path, with HTTP cache headers. Any other mode renders the page normally. In that
 * case it answers 304 Not Modified when the per-path culture cookie matches the current UI
 * culture, no no-cache is requested, and the client's If-Modified-Since is not older than the
 * later of the aspx file time and the configuration time. Editor and ThemePath are computed on
 * first use and kept for the page instance.
 */
using System;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.UI;
using Tridion.Web.UI.Core;
using Tridion.Web.UI.Core.Common;
using Tridion.Web.UI.Core.Controls;


namespace Tridion.Web.UI.Controls
{
	public class TridionPage : Page
	{
		private string _themePath;
		private string _editorName;


		public string Name
		{
			get
			{
				return this.GetType().Name;
			}
		}

		public string Editor
		{
			get
			{
				// A null or empty result is not remembered, so the lookup runs again on the next
				// access. Without a manager, the editor name is taken from the execution file
				// path.
				if (String.IsNullOrEmpty(_editorName))
				{
					TridionManager manager = findTridionManager(this);
					if (manager != null)
					{
						_editorName = manager.Editor;
					}
					else
					{
						_editorName = Utils.getEditorNameFromRequestPath(Request.CurrentExecutionFilePath);
					}
				}
				return _editorName;
			}
		}

		protected string ThemePath
		{
			get
			{
				if (string.IsNullOrEmpty(_themePath))
				{
					_themePath = ConfigurationManager.GetEditorThemeUrl(Editor);
				}
				return _themePath;
			}
		}

		/// <summary>
		/// Not cached: each access walks the control tree again.
		/// </summary>
		public TridionManager TridionManager
		{
			get { return findTridionManager(this); }
		}

		/// <summary>
		/// Derived pages can override this to supply the HTTP cache duration for js and css output.
		/// The base returns null.
		/// </summary>
		protected virtual TimeSpan? GetResourcesHttpCacheDuration()
		{
			return null;
		}

		protected override void Render(HtmlTextWriter writer)
		{
			string mode = Request.QueryString["mode"];
			TridionManager manager = findTridionManager(this);

			switch (mode)
			{
				case "js":
					if(manager == null)
					{
						writer.Write("/* TridionPage: TridionManager control cannot be found */");
						return;
					}

					// The key depends only on the execution file path, so all requests for the
					// same page share one cached resource. The lambda hands building it from this
					// page to the cache manager.
					string pageJsResourceKey = "page-js::" + Request.CurrentExecutionFilePath;

					var pageJsResource = CachedResourcesManager.GetResource(pageJsResourceKey, () => new CachedJsPageResources(this));

					HttpUtilities.OutputWithHTTPCacheHeaders(pageJsResource, CachedResourceType.Editor, GetResourcesHttpCacheDuration());
					return;

				case "css":
					if (manager == null)
					{
						writer.Write("/* TridionPage: TridionManager control cannot be found */");
						return;
					}

					string pageCssResourceKey = "page-css::" + Request.CurrentExecutionFilePath;

					var pageCssResource = CachedResourcesManager.GetResource(pageCssResourceKey, () => new CachedCssPageResources(this));

					// CSS output uses CachedResourceType.Any, whereas JS output above uses
					// CachedResourceType.Editor.
					HttpUtilities.OutputWithHTTPCacheHeaders(pageCssResource, CachedResourceType.Any, GetResourcesHttpCacheDuration());
					return;
				default:
					if (mode == "debug")
					{
						bool debug = ConfigurationManager.ServerDebug;
					}

					HttpCachePolicy cache = Response.Cache;
					var currentCulture = Thread.CurrentThread.CurrentUICulture.LCID;
					var cultureKey = String.Format("{0}", currentCulture);
					// The cookie name is "L:" plus the hex of the path's hash code, URL-escaped,
					// which gives each path its own culture cookie. Its value is the UI culture
					// LCID; for example, 1033 is stored as "1033".
					var cultureKeyName = Uri.EscapeDataString(String.Format("L:{0}", Request.Path.GetHashCode().ToString("X")));
					bool changedCulture = false;

					var cultureCookie = Request.Cookies[cultureKeyName];
					// A missing cookie, or one holding another culture, forces a full render.
					if (cultureCookie == null || cultureCookie.Value != cultureKey)
					{
						changedCulture = true;
					}

					// Check when the aspx page has last been changed.
					var aspxPath = Utils.MapPath(Request.Url.LocalPath);
					var aspxFile = CachedResourcesManager.GetResource("file::" + aspxPath, () => new CachedFile(aspxPath));

					// Use the latest of the page file and configuration change times
					DateTime configLastModified = aspxFile.GetLastModifiedTime();
					DateTime lastModified = ConfigurationManager.LastModifiedTime;
	
					// This keeps the later of the aspx file time and the configuration time.
					if (configLastModified.CompareTo(lastModified) > 0)
					{
						lastModified = configLastModified;
					}

					// If-Modified-Since carries whole seconds. Without truncation, a time of
					// 12:00:00.5 would always look newer than a header of 12:00:00.
					lastModified = Utils.getDateTimeToSeconds(lastModified); //removing precision which browsers don't support in the http protocol

					// A full render also happens when the client sends no-cache, or when its
					// If-Modified-Since is earlier than lastModified.
					changedCulture |= HttpUtilities.IsNoCacheRequested || (HttpUtilities.IfModifedSinceRequested() < lastModified);

					if (changedCulture)
					{
						// update the cookie only when it has changed
						if (cultureCookie == null)
						{
							cultureCookie = new HttpCookie(cultureKeyName);
						}

						cultureCookie.Value = cultureKey;
						cultureCookie.HttpOnly = true;
						Response.Cookies.Add(cultureCookie);

						// The response is marked private and stamped as modified and expiring now.
						// The client therefore revalidates each time and the 304 path can apply.
						cache.SetCacheability(HttpCacheability.Private);
						cache.SetLastModified(DateTime.Now);
						cache.SetExpires(DateTime.Now); //force content expiration to force browser to always request an update
						
						HtmlTextWriter w = new HtmlTextWriter(writer);
						// The page markup is rendered through a wrapping writer that starts at
						// indent level 3.
						w.Indent = 3;
						base.Render(w);
					}
					else
					{
						// No body is rendered on this path; base.Render is skipped.
						Response.StatusCode = 304; //Not Modified
						Response.StatusDescription = "Not modifed";
					}
					break;
			}
		}

		/// <summary>
		/// Searches depth first. The first control whose type's full name starts with
		/// TridionManager's full name ends the search at that level. Otherwise the search recurses
		/// into any control that has children, and it returns null when nothing matches.
		/// </summary>
		private TridionManager findTridionManager(Control owner)
		{
			TridionManager manager = null;
			foreach (Control control in owner.Controls)
			{
				if (control.GetType().FullName.StartsWith(typeof(TridionManager).FullName))
				{
					manager = control as TridionManager;
					break;
				}
				else if (control.HasControls())
				{
					manager = findTridionManager(control);
					if (manager != null)
					{
						break;
					}
				}
			}
			return manager;
		}
	}
}
