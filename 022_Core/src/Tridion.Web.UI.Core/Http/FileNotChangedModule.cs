/*
 * Answers conditional requests for images, HTML, XML, XSL(T) and the localized strings script with
 * an empty 304 before any handler runs, when the client's copy is still current. It hooks
 * ResolveRequestCache and acts only when If-Modified-Since parses as a date. For the strings
 * script and for XML and XSL(T) files, the matching language cookie must hold the current UI
 * culture's LCID, and then the cached resource's last-modified time is compared with that date.
 * Other files compare the file's write time on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Web;
using System.Web.Caching;
namespace Tridion.Web.UI.Core.Http
{
	public class FileNotChangedModule : IHttpModule
	{
		#region IIHttpModule members
		public void Dispose()
		{
			//Nothing to do
		}

		public void Init(HttpApplication context)
		{
			context.ResolveRequestCache += new EventHandler(CheckNotChanged);
		}
		#endregion

		/// <summary>
		/// Extensions are compared after lower-casing, so ".PNG" also matches; scripts other than
		/// stringresources.js are not handled here.
		/// </summary>
		private static List<string> activeOnExtension = new List<string> { ".gif", ".jpg", ".png", ".bmp", ".html", ".xml", ".xslt", ".xsl" };
		private static string activeOnFileName = "stringresources.js";

		private void CheckNotChanged(object sender, EventArgs args)
		{
			HttpApplication app = (HttpApplication)sender;
			HttpContext context = app.Context;
			HttpRequest request = context.Request;
			var path = request.Path;

			var fileExtension = System.IO.Path.GetExtension(path).ToLower();

			bool isStringsFile = path.EndsWith("/" + activeOnFileName, StringComparison.InvariantCultureIgnoreCase);

			if (isStringsFile || activeOnExtension.Contains(fileExtension))
			{
				DateTime cacheTime;
				// Without a parseable If-Modified-Since date, the module does nothing and the
				// request proceeds normally.
				if (DateTime.TryParse(request.Headers["If-Modified-Since"], out cacheTime))
				{
					bool modifiedSinceDate = false;
					// Defaults for the strings, XML and XSL(T) cases, giving 15 seconds of private
					// caching on the 304; the default branch replaces both values.
					TimeSpan duration = TimeSpan.FromSeconds(15); 
					// Changing location to Public is compliant with SSGHTM, 
					// and solves issues with Shared SSL in Chrome
					HttpCacheability location = HttpCacheability.Private;

					CachedResourcesManager.ResourceConstructor constructor = null;
					CachedResourcesManager.ResourceConstructor xsltConstructor = null;

					string file = Utils.MapPath(path);

					// different handling of strings JS file, XML files and JS/XSL files and everything else
					if (isStringsFile)
					{
						// compare with current language
						HttpCookie xmlLanguageCookie = request.Cookies[CachedResourcesManager.JsStringsLanguageCookieName];
						// A missing cookie or another language counts as modified, so the client
						// refetches in the new language. For example, cookie "1033" against a
						// current LCID of 1043 counts as modified.
						if (xmlLanguageCookie == null || (xmlLanguageCookie.Value) != Thread.CurrentThread.CurrentUICulture.LCID.ToString())
						{
							modifiedSinceDate = true;
						}
						else
						{
							// Uses the same cache key and factory as LocalizationStringsProvider,
							// so this check sees the resource that handler serves.
							ICachedResource resource =
								CachedResourcesManager.GetResource(
									CachedResourcesManager.JsStringsResourceName,
									() => new CachedJsLocalizationResources(Thread.CurrentThread.CurrentUICulture.LCID));

							modifiedSinceDate = resource.GetLastModifiedTime().getDateTimeToSeconds() > cacheTime;
						}
					}
					else
					{
						switch (fileExtension)
						{
							case ".xml":
								// check service type and language cookies
								HttpCookie xmlLanguageCookie = request.Cookies[CachedResourcesManager.GetXmlLanguageCookieName(request)];
								if (xmlLanguageCookie == null || (xmlLanguageCookie.Value) != Thread.CurrentThread.CurrentUICulture.LCID.ToString())
								{
									modifiedSinceDate = true;
								}
								else
								{
									string cacheKey = CachedResourcesManager.GetXmlResourceName(request);

									if (constructor == null)
									{
										constructor = () =>
											{
												var view = request.Params["forView"] ?? "";
												var control = request.Params["forControl"] ?? "";
												return new CachedXmlFile(file, view, control);
											};
									}

									// Uses the same cache key and CachedXmlFile arguments as
									// XmlProvider, so this check sees the resource that
									// XmlProvider serves.
									ICachedResource resource = CachedResourcesManager.GetResource(cacheKey, constructor);

									modifiedSinceDate = resource.GetLastModifiedTime().getDateTimeToSeconds() > cacheTime;
								}

								break;
							case ".xslt":
							case ".xsl":
								// check service type and language cookies
								HttpCookie xsltLanguageCookie = request.Cookies[CachedResourcesManager.GetXsltLanguageCookieName(request)];
								if (xsltLanguageCookie == null || (xsltLanguageCookie.Value) != Thread.CurrentThread.CurrentUICulture.LCID.ToString())
								{
									modifiedSinceDate = true;
								}
								else
								{
									string cacheKey = CachedResourcesManager.GetXsltResourceName(request);

									if (xsltConstructor == null)
									{
										xsltConstructor = () =>
											{
												var view = request.Params["forView"] ?? "";
												var control = request.Params["forControl"] ?? "";
												return new CachedXsltFile(file, view, control);
											};
									}

									ICachedResource resource = CachedResourcesManager.GetResource(cacheKey, xsltConstructor);

									modifiedSinceDate = resource.GetLastModifiedTime().getDateTimeToSeconds() > cacheTime;
								}

								break;
							default:
								duration = ConfigurationManager.HttpCacheDuration;
								location = HttpCacheability.Public;
								// Plain files use their write time on disk and may be cached
								// publicly for the configured HttpCacheDuration.
								modifiedSinceDate = File.GetLastWriteTime(file).getDateTimeToSeconds() > cacheTime;
								break;
						}
					}

					if (!modifiedSinceDate)
					{
						//Clear the response header and Write status code 304 
						context.Response.ClearHeaders();
						context.Response.Clear();

						// A zero or negative duration leaves the cache policy untouched.
						if (duration.TotalMilliseconds > 0)
						{
							HttpCachePolicy policy = context.Response.Cache;
							policy.SetCacheability(location);
							policy.SetExpires(DateTime.Now + duration);
						}

						// see http://support.microsoft.com/kb/936030
						context.Response.StatusCode = 304;
						
						// CompleteRequest ends the pipeline early, so no handler writes a body
						// after the 304.
						HttpContext.Current.ApplicationInstance.CompleteRequest();
					}
				}
			}
		}
	}
}
