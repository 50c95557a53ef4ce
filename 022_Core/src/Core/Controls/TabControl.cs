using System;
using System.Collections.Generic;
using System.ComponentModel;
using Tridion.Web.UI.Core;
using Tridion.Web.UI.Core.Controls;
using Tridion.Web.UI.Core.Extensibility;
using System.Web.UI;

namespace Tridion.Web.UI.Controls
{
    /// <summary>
    /// Base class for the Tabs in the ContentManager.
    /// </summary>
    [ControlResources("GARLETOR.Web.UI.Core.Controls.TabBase")]
    public abstract class TabBase : Deck
    {    }

	/// <summary>
	/// Tridion TabControl.
	/// Renders extensions.
	/// Renders Switches.
	/// </summary>
	[ControlResources("GARLETOR.Web.UI.Core.Controls.TabControl")]
	[ToolboxData("<{0}:TabControl runat='server' ActivePage=''></{0}:TabControl>")]
	[Description("Tridion CME TabControl")]
	public class TabControl : TabBase
	{
		#region Public fields

		/// <summary>
		/// This is the class every switch element starts with, before the selected, hidden or
		/// page-specific classes.
		/// </summary>
		internal const string ClassNameSwitch = "tabswitch";

		#endregion Public fields

		#region Private fields

		/// <summary>
		/// Defaults to true, so extensions apply unless IsExtendable is set to false.
		/// </summary>
		private bool _extendable = true;

		#endregion Private fields

		#region Public properties

		/// <summary>
		/// Indicates if new pages (tabs) based on the current tabcontrol can be handled via extensions.
		/// </summary>
		public bool IsExtendable
		{
			get { return _extendable; }
			set { _extendable = value; }
		}

        /// <summary>
        /// Base css class for TabControl elements.
        /// </summary>
        protected override String BaseClass
        {
            get { return "tabcontrol"; }
        }
		#endregion Public properties

		#region Overriden methods

		/// <summary>
		/// If tab supports extensions, allow this tab to extend in JS layer.
		/// </summary>
		protected override void ApplyExtensions()
		{
			// When false, the base extension handling is skipped entirely.
			if (IsExtendable)
			{
				base.ApplyExtensions();
			}
		}

		/// <summary>
		/// Retrieves the extensions that apply to this Tab files.
		/// </summary>
		/// <param name="context">Extension location</param>
		/// <returns>Extension information about the location.</returns>
		protected override ExtensionInfo GetExtensionInfo(ExtensionContext context)
		{
			return ExtensionManager.GetTabExtensions(context);
		}

		protected override void RenderChildren(HtmlTextWriter writer)
		{
			// Switches are rendered before pages, so the head element precedes all page content.
			RenderSwitches(writer);
            RenderPages(writer);
		}

		#endregion Overriden methods

		#region Protected methods

		/// <summary>
		/// Renders switches for the tabcontrol.
		/// </summary>
		/// <param name="writer">Output writer</param>
		protected virtual void RenderSwitches(HtmlTextWriter writer)
		{
			writer.WriteBeginTag(TagName);
			writer.WriteAttribute("id", ID + "_switches");
			// This is a substring match, so any ClassName containing "stack" adds stack-elem.
			writer.WriteAttribute("class", "head" + (ClassName.Contains("stack") ? " stack-elem" : string.Empty));
			writer.Write(HtmlTextWriter.TagRightChar);
			writer.WriteLine();
			writer.Indent++;

			RenderSwitchesCollection(writer);

			writer.WriteEndTag(TagName);
			writer.WriteLine();
			writer.Indent--;
		}

		/// <summary>
		/// Recursively go through child controls in order to render switches.
		/// </summary>
		/// <param name="writer">Output writer.</param>
		protected virtual void RenderSwitchesCollection(HtmlTextWriter writer)
		{
			// Children that are not DeckPage produce no switch.
			foreach (Control control in Controls)
			{
				RenderSwitch(control, writer);
			}
		}

		/// <summary>
		/// Render a single switch.
		/// </summary>
		/// <param name="control">Child control</param>
		/// <param name="writer">Output writer</param>
		protected virtual void RenderSwitch(Control control, HtmlTextWriter writer)
		{
			if (control is DeckPage)
			{
				DeckPage page = (DeckPage) control;
				writer.WriteBeginTag(TagName);
				writer.WriteAttribute("id", page.ID + "_switch");

				// Add default tabswitch class 
				string styles = string.Format("{0}{1}{2}", ClassNameSwitch, page.IsActive ? " selected" : string.Empty, page.IsHidden ? " hidden" : string.Empty);

				// Add custom page class, as there could be specific markup for tab switches
				if(page is TabPage)
				{
					// Every "page" is removed from the TabPage's ClassName. For example,
					// "generalpage" becomes "general", giving "tabswitch general" for an inactive,
					// visible tab.
					styles = string.Format("{0} {1}", styles, page.ClassName.Replace("page",""));
				}

				writer.WriteAttribute("class", styles);
				writer.Write(HtmlTextWriter.TagRightChar);

				// Check if TabPage has any custom markup for rendering labels
				string labelContent = page.Label;
				if(page is TabPage)
				{
					TabPage tab = (TabPage) page;
					// TabSwitchMarkup is used as a format string with the label as {0}, so literal
					// braces in it must be doubled. A null label formats as empty.
					labelContent = string.Format(tab.TabSwitchMarkup, labelContent);
				}

				// string.Format never returns null, so the page.ID fallback only takes effect for
				// pages that are not a TabPage.
				writer.Write(labelContent ?? page.ID);

				writer.WriteEndTag(TagName);
				writer.WriteLine();
			}
		}

		#endregion Protected methods
		#region Public methods

		/// <summary>
		/// Adds any js resources this control requires.
		/// </summary>
		/// <param name="editor">The editor that this control is currently being rendered for.</param>
		/// <param name="view">The view that this control is currently being rendered for.</param>
		/// <param name="resources">A list of resources currently in use.</param>
		public override void AddJsResources(string editor, string view, Dictionary<string, ICachedResource> resources)
		{
			// Resources are registered under this control's ID with the "tabpages" key, matching
			// the css registration below.
			ExtensibilityUtils.AddJsResources(editor, view, ID, "tabpages", resources);
		}

		/// <summary>
		/// Adds any css resources this control requires.
		/// </summary>
		/// <param name="editor">The editor that this control is currently being rendered for.</param>
		/// <param name="view">The view that this control is currently being rendered for.</param>
		/// <param name="resources">A list of resources currently in use.</param>
		public override void AddCssResources(string editor, string view, Dictionary<string, ICachedResource> resources)
		{
			ExtensibilityUtils.AddCssResources(editor, view, ID, "tabpages", resources);
		}

		#endregion Public methods
	}
}
