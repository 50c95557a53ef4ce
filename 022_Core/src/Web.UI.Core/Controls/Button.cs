using System.Web.UI;
using Tridion.Web.UI.Core.Controls;
using Tridion.Web.UI.Core.Extensibility;
using Tridion.Web.UI.Core.Extensibility.Interfaces;

namespace Tridion.Web.UI.Controls
{
	/// <summary>
	/// A button: runs its command on the client, optionally as a toggle.
	/// </summary>
	[ControlResources("GARLETOR.Web.UI.Core.Controls.Button")]
	public class Button : TridionControl, IExtendedTridionControl
	{
		private ExtensionInfo _extensionInfo;

		protected override string BaseClass
		{
			get { return "button"; }
		}

		/// <summary>
		/// Text of the button (markup).
		/// </summary>
		public string Label { get; set; }

		/// <summary>
		/// The command the button executes.
		/// </summary>
		public string CommandName { get; set; }

		/// <summary>
		/// Whether the button stays pressed until clicked again.
		/// </summary>
		public bool IsToggle { get; set; }

		/// <summary>
		/// Whether an image element is rendered before the text.
		/// </summary>
		public bool HasImageDiv { get; set; }

		/// <summary>
		/// "disabled" renders the button disabled.
		/// </summary>
		public string Disabled { get; set; }

		/// <summary>
		/// Tooltip, used when no Title is set.
		/// </summary>
		public string Tooltip { get; set; }

		protected override void RenderAttributes(HtmlTextWriter writer)
		{
			base.RenderAttributes(writer);
			if (string.IsNullOrEmpty(Title) && !string.IsNullOrEmpty(Tooltip))
			{
				writer.WriteAttribute("title", Tooltip);
			}
			if (!string.IsNullOrEmpty(CommandName))
			{
				writer.WriteAttribute("c:command", CommandName);
			}
			if (IsToggle)
			{
				writer.WriteAttribute("c:toggle", "true");
			}
			if (!string.IsNullOrEmpty(Disabled))
			{
				writer.WriteAttribute("disabled", Disabled);
			}
		}

		protected override void RenderChildren(HtmlTextWriter writer)
		{
			if (HasImageDiv)
			{
				writer.WriteBeginTag("div");
				writer.WriteAttribute("class", "image");
				writer.Write(HtmlTextWriter.TagRightChar);
				writer.Write("&#160;");
				writer.WriteEndTag("div");
			}
			writer.WriteBeginTag("div");
			writer.WriteAttribute("class", "text");
			writer.Write(HtmlTextWriter.TagRightChar);
			writer.Write(Label ?? string.Empty);
			writer.WriteEndTag("div");
			writer.WriteLine();
			base.RenderChildren(writer);
		}

		public void SetExtensionInfo(ExtensionInfo extensionInfo)
		{
			_extensionInfo = extensionInfo;
		}

		public ExtensionInfo GetExtensionInfo()
		{
			return _extensionInfo;
		}
	}
}
