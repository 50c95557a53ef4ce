using System;
using System.Text.RegularExpressions;
using System.Web;
namespace Tridion.Web.UI.Core.Http
{
	public class VersionUrlRewriter : IHttpModule
	{
		/// <summary>
		/// Matches version markers such as "_v1.2.3_": "/js/app_v1.2.3_.js" is rewritten to
		/// "/js/app.js".
		/// </summary>
		private static Regex versionedPathRegex = new Regex("_v[\\d\\.]+_", RegexOptions.IgnoreCase | RegexOptions.Compiled);

		#region IIHttpModule members

		public void Dispose()
		{
			//Nothing to do
		}

		public void Init(System.Web.HttpApplication context)
		{
			context.BeginRequest += new EventHandler(RewriteUrl);
		}
		#endregion

		private void RewriteUrl(object sender, EventArgs args)
		{
			HttpApplication app = (HttpApplication)sender;
			HttpContext context = app.Context;
			var requestPath = context.Request.Path; 

			// remove version ID from requests
			if (versionedPathRegex.IsMatch(requestPath))
			{
				context.RewritePath(versionedPathRegex.Replace(requestPath, ""));
				// A rewritten request is not checked for the default document.
				return;
			}

			// check if the editor page is requested without filename/directory
			if (requestPath.EndsWith("/"))
			{
				RedirectToDefaultAspxWorkaround(requestPath);
			}
		}

		// Workaround to make the IIS default document handling work.
		private void RedirectToDefaultAspxWorkaround(string requestPath)
		{
			string rootPath = ConfigurationManager.RootPath;
			// Only the exact root path, compared case-insensitively, is sent to default.aspx.
			// Other folders ending in "/" are left alone.
			if (string.Compare(rootPath, requestPath, true) == 0)
			{
				HttpContext.Current.RewritePath(Utils.CombineUrls(rootPath, "default.aspx"));
			}
		}
	}
}
