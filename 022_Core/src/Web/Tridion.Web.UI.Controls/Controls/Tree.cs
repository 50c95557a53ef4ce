/*
 * Renders a tree container. Its CSS class gains "hideRoot" when HideRoot is set, and TreeHead and
 * TreeBody are written as c:head and c:body attributes. A value starting with "~/" is rewritten
 * against the URL of the editor that owns this control.
 */
using System;
using System.Web;
using Tridion.Web.UI.Core.Controls;
using System.Web.UI;

namespace Tridion.Web.UI.Controls
{
	[ControlResources("GARLETOR.Web.UI.Core.Controls.Tree")]
	public class Tree : TridionControl
	{
		public string TreeHead { get; set; }

		public string TreeBody { get; set; }

		public bool HideRoot { get; set; }

		protected override string BaseClass
		{
			get
			{
				return "tree" + (HideRoot ? " hideRoot" : "");
			}
		}

		protected override void RenderAttributes(HtmlTextWriter writer)
		{
			base.RenderAttributes(writer);

			// A null or empty TreeHead writes no c:head attribute at all.
			if (!string.IsNullOrEmpty(TreeHead))
			{
				string newTreeHead = "";

				if (TreeHead.StartsWith("~/"))
				{
					string editorName = Core.Utils.GetEditorNameFromControl(this);
					// Replace swaps every "~/" in the value, not only the leading one. With editor
					// URL U, "~/x" becomes "Ux".
					newTreeHead = TreeHead.Replace("~/", Core.ConfigurationManager.GetEditorUrl(editorName));
				}
				else
				{
					newTreeHead = TreeHead;
				}
				writer.WriteAttribute("c:head", newTreeHead);
			}

			if (!string.IsNullOrEmpty(TreeBody))
			{
				string newTreeBody = "";
				if (TreeBody.StartsWith("~/"))
				{
					string editorName = Core.Utils.GetEditorNameFromControl(this);
					newTreeBody = TreeBody.Replace("~/", Core.ConfigurationManager.GetEditorUrl(editorName));
				}
				else
				{
					newTreeBody = TreeBody;
				}
				// Same rewriting as for c:head. A null or empty TreeBody writes no attribute.
				writer.WriteAttribute("c:body", newTreeBody);
			}
		}
	}
}
