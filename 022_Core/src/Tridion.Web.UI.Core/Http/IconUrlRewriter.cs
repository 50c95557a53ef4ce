using System;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;
namespace Tridion.Web.UI.Core.Http
{
	/// <summary>
	/// Maps requests like ".../icon.png?name=x&amp;size=16" onto an icon file configured in the
	/// editor XML by rewriting the path at BeginRequest.
	/// </summary>
	public class IconUrlRewriter : IHttpModule
	{
		#region IIHttpModule members

		public void Dispose()
		{
			//Nothing to do
		}

		public void Init(System.Web.HttpApplication context)
		{
			context.BeginRequest += new EventHandler(RewriteIconUrl);
		}
		#endregion

		private void RewriteIconUrl(object sender, EventArgs args)
		{
			HttpApplication app = (HttpApplication)sender;
			HttpContext context = app.Context;
			var requestPath = context.Request.Path;

			// support icon rewriting static urls like */icon.png?name=iconname&size=size
			// this will then be rewritten to a static resource file in the assembly
			if ( requestPath.EndsWith("icon.png") )
			{
				var icon = context.Request.Params["name"];
				var size = context.Request.Params["size"];
				if(!string.IsNullOrEmpty(icon) && !string.IsNullOrEmpty(size))
				{
					//rewrite the file URL of the icon
					XmlNodeList iconNodes;

					// check editor specific (extension and configuration)
					var editorName = Utils.getEditorNameFromRequestPath(requestPath);
					// Search order is the requesting editor's extensions, then its own
					// configuration, then every other editor. The first icon element whose pattern
					// fits wins.
					if(!string.IsNullOrEmpty(editorName))
					{
						// editor extensions
						iconNodes = ConfigurationManager.GetEditorExtensionsXmlNodeList(editorName, "ext:itemicons/edt:icon");
						foreach (XmlElement node in iconNodes)
						{
							if (RewriteMatchedUrl(node, context, icon, size))
							{
								return;
							}
						}

						// editor configurations
						iconNodes = ConfigurationManager.GetEditorXmlNodeList(editorName, "edt:Configuration/edt:settings/edt:itemicons/edt:icon");
						foreach (XmlElement node in iconNodes)
						{
							if (RewriteMatchedUrl(node, context, icon, size))
							{
								return;
							}
						}
						
						// other editors configurations
						iconNodes = ConfigurationManager.GetXmlNodeList(string.Format("/cfg:Configuration/cfg:editors/cfg:editor[@name!=\"{0}\"]/edt:Configuration/edt:settings/edt:itemicons/edt:icon", editorName));
						foreach (XmlElement node in iconNodes)
						{
							if (RewriteMatchedUrl(node, context, icon, size))
							{
								return;
							}
						}
					}
					else
					{
						// search all editors and configurations
						iconNodes = ConfigurationManager.GetXmlNodeList
							("/cfg:Configuration/cfg:editors/cfg:editor/edt:Configuration/edt:settings/edt:itemicons/edt:icon");
						foreach (XmlElement node in iconNodes)
						{
							if(RewriteMatchedUrl(node, context, icon, size))
							{
								return;
							}
						}
					}
				}
			}
		}

		private static bool RewriteMatchedUrl(XmlElement iconNode, HttpContext context, string icon, string size)
		{
			var matchAttr = iconNode.GetAttribute("match");

			// The match attribute is a regular expression, built on every call and matched
			// case-insensitively against the name parameter.
			var regex = new Regex(matchAttr, RegexOptions.IgnoreCase);
			var m = regex.Match(icon);
			if(m.Success)
			{
				// get relative path to use after editor URL
				var localPath = iconNode.GetAttribute("path");
				// A named group "icon" replaces the name with its capture. E.g. pattern
				// "^ext_(?<icon>.+)$" with name "ext_folder" yields "folder".
				Group namedGroup = m.Groups["icon"];
				if (namedGroup.Success)
				{
					icon = namedGroup.Value;
				}

				// find namespace specific {editor} variable
				var editorNode = (XmlAttribute)iconNode.SelectSingleNode("ancestor::cfg:editor/@name", ConfigurationManager.NamespaceManager);

				string url;
				// replace ${theme} with actual theme path
				if(localPath.Contains("${theme}"))
				{
					url = localPath.Replace("${theme}", ConfigurationManager.GetEditorThemeUrl(editorNode.Value));
				}
				else
				{
					url = Utils.CombineUrls(ConfigurationManager.GetEditorUrl(editorNode.Value), localPath);
				}

				// replace variables (escape / to %2F)
				url = url.Replace("${size}", size.Replace("/", "%2F"));
				url = url.Replace("${icon}", icon.Replace("/", "%2F"));

				try
				{
					// rewrite the url to the actual file resources.
					context.RewritePath(url);
				}
				// do not let exceptions bubble up if the path is invalid
				catch
				{
					context.Response.StatusCode = 404;
					context.Response.StatusDescription = "File not found";
					context.Response.SuppressContent = true;
				}
				// Returns true even when rewriting failed, so the search stops and the 404 stands.
				return true;
			}

			return false;
		}
	}
}
