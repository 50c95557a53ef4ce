using System;
using System.Web;
using System.Xml;
using Tridion.Web.UI.Core;

namespace Tridion.Web.UI.Client
{
	/// <summary>
	/// Custom error page that shows the last server error, unpacking the content manager XML error
	/// format when the message holds one.
	/// </summary>
	public class ErrorPage : System.Web.UI.Page
	{
		private string _email = "";

		protected string ErrorTitle = "";

		protected string Description = "";

		protected string Details = "";

		protected string ThemePath = "";

		protected string CMEVersion = "";

		protected string LabelStart = "";

		protected string LabelEnd = "";

		protected override void OnLoad(EventArgs e)
		{
			try
			{
				// Drops any output the failed request already buffered, so only this page is sent.
				HttpContext.Current.Response.Clear();

				_email = ConfigurationManager.SupportEmail;
				// Only link the support label when a support email is configured
				if (!string.IsNullOrEmpty(_email))
				{
					LabelStart = "<a href=\"mailto:" + _email + "\">";
					LabelEnd = "</a>";
				}

				// get the editor name from the request path
				string editorName = Utils.getEditorNameFromRequestPath(Request.Path);
				if (string.IsNullOrEmpty(editorName))
				{
					editorName = ConfigurationManager.DefaultEditor;
				}
				// With neither an editor in the path nor a default editor, ThemePath stays empty.
				if (!string.IsNullOrEmpty(editorName))
				{
					ThemePath = ConfigurationManager.GetEditorThemeUrl(editorName);
				}

				CMEVersion = ConfigurationManager.Version;

				// since this is a custom error page, the error message is stored
				//  this has a bunch of XML that contains the  Details of that error
				//  sadly this is a custom data structure, and therefore we have to parse it here.
				Exception lastEx = HttpContext.Current.Server.GetLastError();

				// don't keep it around longer than we have it.
				HttpContext.Current.Server.ClearError();

				// sort out the remains of this error
				if (lastEx != null)
				{
					string message = lastEx.Message;
					// Without an inner exception, the description starts out empty.
					string description = lastEx.InnerException != null ? lastEx.InnerException.Message : "";
					string details = lastEx.ToString();

					try
					{
						XmlDocument doc = new XmlDocument();
						doc.XmlResolver = null;
						// A message that is not XML throws XmlException here. The raw message,
						// inner message and ToString output are then shown unchanged.
						doc.LoadXml(message);

						var nsMgr = new XmlNamespaceManager(new NameTable());
						nsMgr.AddNamespace("tcm", "http://www.tridion.com/ContentManager/5.0");

						// Error Title
						XmlNode cause = doc.SelectSingleNode("/tcm:Error/tcm:Line[@Cause='true']", nsMgr);
						if (cause != null)
						{
							message = GetInnerNodeText(cause);
						}

						// Error Description
						XmlNodeList descriptions = doc.SelectNodes("/tcm:Error/tcm:Line[@Cause='false']", nsMgr);
						string[] lines = new string[descriptions.Count];
						for (int i = 0; i < descriptions.Count; ++i)
						{
							lines[i] = GetInnerNodeText(descriptions[i]);
						}
						// Once the message parses, the description is replaced even when no lines
						// match, which leaves it empty.
						description = String.Join("\n", lines);

						// Error Details
						XmlNodeList locations = doc.SelectNodes("/tcm:Error/tcm:Details/tcm:CallStack/tcm:Location", nsMgr);
						string[] stack = new string[locations.Count];
						for (int i = 0; i < locations.Count; ++i)
						{
							stack[i] = locations[i].InnerText;
						}
						// Title and description are separated by HTML breaks, while description
						// lines and stack lines are joined with newlines.
						details = message + "<br/>" + description + "<br/><br/>" + String.Join("\n", stack);
					}
					catch (XmlException)
					{
						// Not a valid content manager error object, do nothing
					}

					ErrorTitle = message;
					Description = description;
					Details = details;
				}
				else
				{
					ErrorTitle = "";
					Description = "";
					Details = "";
				}
			}
			catch (Exception ex)
			{
				// Any other failure while building the page shows that exception instead of the
				// original error.
				ErrorTitle = ex.Message;
				Description = ex.Message;
				Details = ex.StackTrace;
			}
		}

		/// <summary>
		/// Prefers the text of the first CDATA child. Falls back to the node's full InnerText when
		/// there is no CDATA child or its text is empty.
		/// </summary>
		private string GetInnerNodeText(XmlNode node)
		{
			string innerNodeText = null;
			if (node.HasChildNodes)
			{
				for (int i = 0; i < node.ChildNodes.Count; ++i)
				{
					if (node.ChildNodes[i].NodeType == XmlNodeType.CDATA)
					{
						innerNodeText = node.ChildNodes[i].InnerText;
						break;
					}
				}
			}
			if (string.IsNullOrEmpty(innerNodeText))
			{
				innerNodeText = node.InnerText;
			}
			return innerNodeText;
		}
	}
}
