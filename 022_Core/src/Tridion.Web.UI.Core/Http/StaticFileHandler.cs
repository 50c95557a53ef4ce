/*
 * Serves files from disk by mapped request path. It answers 404 when the file is missing, and 304
 * when the client's copy is current and no-cache was not requested. MIME types come from the
 * Windows registry and are remembered per extension.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using Microsoft.Win32;
using Tridion.Web.UI.Core.Common;
namespace Tridion.Web.UI.Core.Http
{
	public class StaticFileHandler : IHttpHandler
	{
		/// <summary>
		/// Cache from extension to MIME type. The handler is reusable across requests, so every
		/// access takes a lock on this dictionary.
		/// </summary>
		private Dictionary<string, string> knownMimetypes = new Dictionary<string, string>();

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
			string path = Utils.MapPath(context.Request.Path);
			context.Response.Clear();
			context.Response.ClearHeaders();

			if (!File.Exists(path))
			{
				context.Response.StatusCode = 404;
				context.Response.StatusDescription = "Not Found";
				return;
			}
			else
			{
				DateTime modification = File.GetLastWriteTime(path).getDateTimeToSeconds();

				// always serve requested files which do not support changed headers
				if (HttpUtilities.IsModifiedSince(modification) ||
					HttpUtilities.IsNoCacheRequested)
				{
					var fileExtension = Path.GetExtension(path);
					var mimeType = "application/unknown";

					lock (knownMimetypes)
					{
						// Keys use the extension as given, so ".PNG" and ".png" are cached
						// separately even though both read the same lower-cased registry key.
						if (knownMimetypes.ContainsKey(fileExtension))
						{
							mimeType = knownMimetypes[fileExtension];
						}
						else
						{
							// query from Windows OS Registry if fails return "application/unknown" 
							mimeType = getMimetypeFromWindowsOS(fileExtension);

							// storing the known mimetypes in a cache
							knownMimetypes.Add(fileExtension, mimeType);
						}
					}

					// configure response cache policy and direct to file after finish
					HttpCachePolicy cache = context.Response.Cache;
					var duration = ConfigurationManager.HttpCacheDuration;
					// Public caching with max-age and expiry is set only when the configured
					// duration is above TimeSpan.MinValue.
					if (duration > TimeSpan.MinValue)
					{
						cache.SetCacheability(HttpCacheability.Public);
						cache.SetMaxAge(duration);
						cache.SetExpires(DateTime.Now + duration);
					}
					cache.SetLastModified(modification > DateTime.Now ? DateTime.Now : modification);

					// write out server to browser
					context.Response.ContentType = mimeType;
					context.Response.WriteFile(path);
				}
				else
				{
					context.Response.StatusCode = 304;
					context.Response.StatusDescription = "Not modified";
				}
			}

			// Flushes only while the client is still connected.
			if (context.Response.IsClientConnected)
			{
				context.Response.Flush();
			}
		}
		#endregion

		#region private method for resolving MIME type based on query in Windows Registry
		/// <summary>
		/// Reads the "Content Type" value under HKEY_CLASSES_ROOT for the lower-cased extension; a
		/// missing key or value gives application/unknown.
		/// </summary>
		private string getMimetypeFromWindowsOS(string fileExtension)
		{
			string mimeType = "application/unknown";

			RegistryKey regKey = Registry.ClassesRoot.OpenSubKey(fileExtension.ToLower());

			if (regKey != null)
			{
				object contentType = regKey.GetValue("Content Type");

				if (contentType != null)
				{
					mimeType = contentType.ToString();
				}
			}

			return mimeType;
		}
		#endregion
	}
}
