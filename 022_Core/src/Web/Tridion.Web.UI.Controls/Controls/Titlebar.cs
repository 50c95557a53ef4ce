/*
 * Renders a title bar for the page. RenderChildren first chooses between two pathway sections: one
 * holding any AddressBar child controls, or a default one with an item-type icon and the Text
 * value. It then always adds an extensions section with an optional environment name and an
 * optional server-time block. The environment name comes from editor configuration, looked up by
 * an editor name derived from the request path. Each nested block raises the writer's Indent and
 * then restores it, so every Render method leaves the indentation as it found it.
 */
namespace Tridion.Web.UI.Controls
{
	using System;
	using System.Web;
	using System.Web.UI;
	using Tridion.Web.UI.Core;
	using Tridion.Web.UI.Core.Controls;
	using Tridion.Web.UI.Core.Resources;
	using Strings = Tridion.Web.UI.Core.Resources.Tridion_Web_Core_Strings;

	[ControlResources("GARLETOR.Web.UI.Core.Controls.Titlebar")]
	public class Titlebar : TridionControl
	{
		private const string baseClass = "titlebar";
		private TempItemType _itemType;
		private bool _showTime;

		protected override string BaseClass
		{
			get { return baseClass; }
		}

		public TempItemType ItemType
		{
			get { return _itemType; }
			set { _itemType = value; }
		}

		public bool ShowTime
		{
			get { return _showTime; }
			set { _showTime = value; }
		}

		public string Text { get; set; }

		protected override void RenderChildren(HtmlTextWriter writer)
		{
			writer.Indent++;

			bool foundAddressBar = false;

			// The loop only records whether at least one child is an AddressBar. If one is, only
			// AddressBar children are rendered. Other child controls are not rendered by either
			// branch.
			for (int i = 0; i < Controls.Count; i++)
			{
				if (Controls[i] is AddressBar)
				{
					foundAddressBar = true;
				}
			}

			if (foundAddressBar)
			{
				RenderAddressBar(writer);
			}
			else
			{
				RenderPathway(writer);
			}

			RenderExtensions(writer);

			writer.Indent--;
		}

		private void RenderAddressBar(HtmlTextWriter writer)
		{
			writer.WriteBeginTag("div");
			// Both pathway variants share the "pathway" class, so the surrounding layout does not
			// depend on which branch ran.
			writer.WriteAttribute("class", "pathway");
			writer.WriteLine(HtmlTextWriter.TagRightChar);

			foreach (Control control in Controls)
			{
				if (control is AddressBar)
				{
					control.RenderControl(writer);
				}
			}

			writer.WriteEndTag("div");
			writer.WriteLine();
		}

		private void RenderPathway(HtmlTextWriter writer)
		{
			writer.WriteBeginTag("div");
			writer.WriteAttribute("class", "pathway");
			writer.WriteLine(HtmlTextWriter.TagRightChar);
			writer.Indent += 1;

			writer.WriteBeginTag("div");
			writer.WriteAttribute("class", "icons");
			writer.WriteLine(HtmlTextWriter.TagRightChar);
			writer.Indent++;

			writer.WriteBeginTag("a");
			writer.WriteAttribute("href", "javascript:;");
			// The icon class carries the numeric value of ItemType. For example, an ItemType whose
			// underlying value is 16 yields class="type T16".
			writer.WriteAttribute("class", "type T" + (int)ItemType);
			writer.Write(HtmlTextWriter.TagRightChar);
			writer.WriteEndTag("a");
			writer.WriteLine();

			writer.Indent--;
			writer.WriteEndTag("div");
			writer.WriteLine();

			writer.WriteBeginTag("div");
			writer.WriteAttribute("class", "text");
			writer.Write(HtmlTextWriter.TagRightChar);
			// When Text is null, a non-breaking space entity is written so the text div still has
			// content. Non-null Text is written as given, without encoding.
			writer.Write(Text ?? "&#160;");
			writer.WriteEndTag("div");
			writer.WriteLine();

			writer.Indent--;
			writer.WriteEndTag("div");
			writer.WriteLine();
		}

		private void RenderExtensions(HtmlTextWriter writer)
		{
			writer.WriteBeginTag("div");
			writer.WriteAttribute("class", "extensions");
			writer.WriteLine(HtmlTextWriter.TagRightChar);
			writer.Indent++;

			// When no editor name can be derived from the path, or the editor has no configured
			// environment name, the environment span is left out entirely.
			string editorName = Utils.getEditorNameFromRequestPath(Context.Request.Path);

			if (!string.IsNullOrEmpty(editorName))
			{
				string environmentName = ConfigurationManager.GetEditorTextValue(editorName, "edt:Configuration/edt:settings/edt:environment/edt:name");
				if (!string.IsNullOrEmpty(environmentName))
				{
					writer.WriteBeginTag("span");
					writer.WriteAttribute("class", "environment-name");
					// The environment name is HTML-encoded both in the title attribute and in the
					// label text.
					writer.WriteAttribute("title", Strings.Environment + ": " + HttpUtility.HtmlEncode(environmentName));
					writer.WriteLine(HtmlTextWriter.TagRightChar);

					writer.Indent++;

					writer.WriteFullBeginTag("label");
					writer.Write(Strings.Environment + ": " + HttpUtility.HtmlEncode(environmentName));
					writer.WriteEndTag("label");
					writer.WriteLine();

					writer.Indent--;
					writer.WriteEndTag("span");
					writer.WriteLine();
				}
			}

			// Only the label and an empty "value" span are emitted here. This control writes no
			// time value itself.
			if (ShowTime)
			{
				writer.WriteBeginTag("span");
				writer.WriteAttribute("class", "time");
				writer.WriteLine(HtmlTextWriter.TagRightChar);
				writer.Indent++;

				writer.WriteFullBeginTag("label");
				writer.Write(Strings.ServerTime + ":");
				writer.WriteEndTag("label");
				writer.WriteLine();

				writer.WriteBeginTag("span");
				writer.WriteAttribute("class", "value");
				writer.Write(HtmlTextWriter.TagRightChar);
				writer.WriteEndTag("span");
				writer.WriteLine();

				writer.Indent--;
				writer.WriteEndTag("span");
				writer.WriteLine();
			}

			writer.Indent--;
			writer.WriteEndTag("div");
			writer.WriteLine();
		}
	}
}
