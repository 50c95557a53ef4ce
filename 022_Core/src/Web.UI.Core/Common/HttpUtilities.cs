using System;
using System.Web;
using System.IO;

namespace Tridion.Web.UI.Core.Common
{
	public static class HttpUtilities
	{
		/// <summary>
		/// True when the request has no If-Modified-Since header, or when modificationDate is later
		/// than the header date.
		/// </summary>
		public static bool IsModifiedSince(DateTime modificationDate)
		{
			bool modified = false;
			string ifModifiedSince = null;
			// Failures reading the header, for example with no current request, are swallowed and
			// treated as a missing header.
			try
			{
				ifModifiedSince = HttpContext.Current.Request.Headers["If-Modified-Since"];
			}
			catch { }
			// If If-Modified-Since isn't present, there isn't any cached item
			//  If it's present, check to make sure that the new one is newer
			//  than the cached one
			if (string.IsNullOrEmpty(ifModifiedSince))
			{
				modified = true;
			}
			else
			{
				DateTime ifModifiedSinceHttpDate;
				// An unparsable header leaves the date at DateTime.MinValue, so any later
				// modificationDate counts as modified.
				DateTime.TryParse(ifModifiedSince, out ifModifiedSinceHttpDate);
				if (modificationDate > ifModifiedSinceHttpDate)
				{
					modified = true;
				}
			}
			return modified;
		}
		
		public static bool IsModifiedSinceAvailable
		{
			get
			{
				string ifModifiedSince = null;
				try
				{
					ifModifiedSince = HttpContext.Current.Request.Headers["If-Modified-Since"];
				}
				catch { }
				return (!string.IsNullOrEmpty(ifModifiedSince));
			}
		}

		public static bool IsNoCacheRequested
		{
			get
			{
				bool result = false;
				string cacheControl = null;
				try
				{
					cacheControl = HttpContext.Current.Request.Headers["cache-control"];
				}
				catch { }
				if (cacheControl != null)
				{
					// This is a substring match, so any Cache-Control value containing "no-cache"
					// bypasses the 304 path.
					result = cacheControl.Contains("no-cache");
				}
				return result;
			}
		}

		/// <summary>
		/// Returns DateTime.MinValue when the header is missing or unparsable, so every floored
		/// file date compares as newer.
		/// </summary>
		public static DateTime IfModifedSinceRequested()
		{
			string ifModifiedSince = null;
			try
			{
				ifModifiedSince = HttpContext.Current.Request.Headers["If-Modified-Since"];
			}
			catch { }

			DateTime ifModifiedSinceHttpDate;
			if (string.IsNullOrEmpty(ifModifiedSince) || !DateTime.TryParse(ifModifiedSince,out ifModifiedSinceHttpDate))
			{
				// too old to be modified = not cached
				return (DateTime.MinValue);
			}
			else
			{
				return ifModifiedSinceHttpDate;
			}
		}

		/// <summary>
		/// Sends an ICachedResource to the response with HTTP 304 Caching method
		/// </summary>
		/// <param name="resource">File being outputted</param>
		internal static void OutputWithHTTPCacheHeaders(ICachedResource resource)
		{
			OutputWithHTTPCacheHeaders(resource, CachedResourceType.Any);
		}

		/// <summary>
		/// Sends an ICachedResource to the response with HTTP 304 Caching method
		/// </summary>
		/// <param name="resource">File being outputted</param>
		/// <param name="resourceType">Only instructions of this file type will be outputted. Any = no filtering. Not taken into account unless the file is composite.</param>
		internal static void OutputWithHTTPCacheHeaders(ICachedResource resource, CachedResourceType resourceType)
		{
			OutputWithHTTPCacheHeaders(resource, resourceType, null);
		}

		/// <summary>
		/// Sends an ICachedResource to the response with HTTP 304 Caching method
		/// </summary>
		/// <param name="resource">File being outputted</param>
		/// <param name="cacheDuration">Cache time to use instead of the server default.  A value of TimeSpan.MinValue will not cache the resource at all.</param>
		internal static void OutputWithHTTPCacheHeaders(ICachedResource resource, TimeSpan? cacheDuration)
		{
			OutputWithHTTPCacheHeaders(resource, CachedResourceType.Any, cacheDuration);
		}
		
		/// <summary>
		/// Sends an ICachedResource to the response with HTTP 304 Caching method
		/// </summary>
		/// <param name="resource">File being outputted</param>
		/// <param name="resourceType">Only instructions of this file type will be outputted. Any = no filtering. Not taken into account unless the file is composite.</param>
		/// <param name="cacheDuration">Cache time to use instead of the server default.  A value of TimeSpan.MinValue will not cache the resource at all.</param>
		internal static void OutputWithHTTPCacheHeaders(ICachedResource resource, CachedResourceType resourceType, TimeSpan? cacheDuration)
		{
			HttpResponse response = HttpContext.Current.Response;
			HttpCachePolicy cache = response.Cache;
			// A null duration takes the configured default. TimeSpan.MinValue skips the caching
			// headers, but the If-Modified-Since check still applies.
			TimeSpan cacheExpire = cacheDuration??ConfigurationManager.HttpCacheDuration;
			// We need to floor dates to the nearest second because the 
			//  If-Modified-Since date does not include time past seconds.
			DateTime fileLastModifiedDate
					= Utils.getDateTimeToSeconds(resource.GetLastModifiedTime());
			// Full content is sent when the client asks for no-cache or its date is older than the
			// file's. Otherwise a bodiless 304 is sent.
			if (IsNoCacheRequested
					|| IfModifedSinceRequested() < fileLastModifiedDate)
			{
				if (cacheExpire > TimeSpan.MinValue)
				{
					cache.SetCacheability(HttpCacheability.Public);
					cache.SetMaxAge(cacheExpire);
					cache.SetExpires(DateTime.Now.Add(cacheExpire));
				}
				// Last-Modified is clamped to now, so a file stamped in the future is never
				// advertised with a later date.
				cache.SetLastModified(fileLastModifiedDate>DateTime.Now?DateTime.Now:fileLastModifiedDate);
				response.ContentType = resource.ContentType;
				resource.WriteContents(response, resourceType);
				response.Flush();
			}
			else
			{
				// Headers and body already buffered are discarded, so the 304 carries only the
				// expiry.
				response.ClearHeaders();
				response.Clear();
				if (cacheExpire > TimeSpan.MinValue)
				{
					cache.SetExpires(DateTime.Now.Add(cacheExpire));
				}
				response.StatusCode = 304;
				response.StatusDescription = "Not modified";
				response.SuppressContent = true;
			}
		}
    }
}
