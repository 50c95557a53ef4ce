using System;
using System.Web.UI;
using Tridion.Web.UI.Core;

using System.IO;
using System.Xml;
using System.Web;

namespace Tridion.Web.UI.Controls
{
	public class DefaultPage : Page
	{
		/// <summary>
		/// The editor is chosen in this order: the editor named in the request path, then the
		/// configured default editor, then the first editor that has a default page. If none is
		/// found, this throws.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			XmlNode pageNode;
          
			// check if the page is from an editor
			string editorName = Utils.getEditorNameFromRequestPath(this.Request.Path);
			if(string.IsNullOrEmpty(editorName))
			{
				// maybe there is default editor
				editorName = ConfigurationManager.DefaultEditor;
				if(string.IsNullOrEmpty(editorName))
				{
					// there is no default editor -> check for editor with a page
					pageNode = ConfigurationManager.GetXmlNode("/cfg:Configuration/cfg:editors/cfg:editor[@name]/edt:Configuration/edt:settings/edt:defaultpage");
					if(pageNode != null)
					{
						// From defaultpage, three steps up pass settings and Configuration and
						// reach the editor element that holds the name.
						editorName = pageNode.SelectSingleNode("../../../@name").Value;
					}
					else
					{
						// there is no editor with a default page configured
						throw new Exception("There is no editor with a default page configured.");
					}
				}
				else
				{
					pageNode = ConfigurationManager.GetEditorXmlNode(editorName, "edt:Configuration/edt:settings/edt:defaultpage");

					if(pageNode == null)
					{
						// there is no default page configured for the default editor
						throw new Exception("Default editor has no default page configured.");
					}
				}
			}
			else
			{
				pageNode = ConfigurationManager.GetEditorXmlNode(editorName, "edt:Configuration/edt:settings/edt:defaultpage");

				if(pageNode == null)
				{
					throw new Exception(string.Format("\"{0}\" editor has no default page configured.", editorName));
				}
			}

			// The request ends in a permanent redirect to the editor's default page, and the
			// original query string is carried over.
			Response.StatusCode = 301;
			string queryString = Request.QueryString.ToString();
			if (!string.IsNullOrEmpty(queryString))
			{
				queryString = "?" + queryString;
			}
			Response.AddHeader("Location", Utils.CombineUrls(ConfigurationManager.GetEditorUrl(editorName), pageNode.InnerText.Trim()) + queryString);
			Response.End();
		}
	}
}
