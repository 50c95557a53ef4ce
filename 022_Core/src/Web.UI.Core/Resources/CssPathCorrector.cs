/*
 * Rewrites the relative url(...) references in a style sheet's text to application-absolute paths,
 * taking the base path from the sheet's directory relative to the application base directory.
 * Sheets outside that directory come back unchanged.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace Tridion.Web.UI.Core
{
	/// <summary>
	/// Rewrites the relative url(...) references of a style sheet to application-absolute URLs, so the sheet
	/// still works when served bundled from another address.
	/// </summary>
	static class CssPathCorrector
	{
		/// <summary>
		/// The q group captures an optional quote, and \k&lt;q&gt; requires the same quote to close
		/// the reference.
		/// </summary>
		private static readonly Regex UrlReference = new Regex(@"url\(\s*(?<q>['""]?)(?<url>[^'""\)]+)\k<q>\s*\)", RegexOptions.Compiled | RegexOptions.IgnoreCase);

		internal static string Process(string contents, string path)
		{
			string appRoot = AppDomain.CurrentDomain.BaseDirectory;
			string directory = Path.GetDirectoryName(Path.GetFullPath(path));
			if (!directory.StartsWith(appRoot.TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase))
			{
				return contents;
			}
			// For example, root C:\app\, sheet C:\app\Skins\main.css and virtual path /cms give
			// /cms/Skins.
			string baseUrl = Utils.CombineUrls(System.Web.HttpRuntime.AppDomainAppVirtualPath ?? "/",
				directory.Substring(appRoot.TrimEnd(Path.DirectorySeparatorChar).Length).Replace(Path.DirectorySeparatorChar, '/'));
			return UrlReference.Replace(contents, match =>
			{
				string url = match.Groups["url"].Value.Trim();
				// Root-relative, data, fragment and scheme-qualified URLs already resolve
				// anywhere.
				if (url.StartsWith("/") || url.StartsWith("data:", StringComparison.OrdinalIgnoreCase) || url.StartsWith("#") || url.Contains("://"))
				{
					return match.Value;
				}
				// Resolving against a placeholder host with a trailing slash collapses "../", so
				// ../img/a.png under /cms/Skins/ becomes /cms/img/a.png.
				return "url(" + match.Groups["q"].Value + new Uri(new Uri("http://host" + Utils.CombineUrls(baseUrl, "/")), url).GetComponents(UriComponents.PathAndQuery | UriComponents.Fragment, UriFormat.UriEscaped) + match.Groups["q"].Value + ")";
			});
		}
	}
}
