/*
 * Renders a horizontal stack: a head row and a body whose only content is a non-breaking space.
 * The head holds a Back button, an AddressBar, and optionally view-mode buttons, a refresh button
 * and a text label. The Button and AddressBar objects are created fresh during rendering and
 * written straight to the output, never added to Controls. The MultiSelect and TextLookup
 * properties reach the output only as c: attributes on the outer element.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using Tridion.Web.UI.Core;
using Tridion.Web.UI.Controls;

namespace Tridion.Web.UI.Controls
{
    /// <summary>
    /// DrilldownList Control
    /// </summary>
    [Tridion.Web.UI.Core.Controls.ControlResources("GARLETOR.Web.UI.Core.Controls.DrilldownList")]
    [Tridion.Web.UI.Core.Controls.ControlResourcesDependency(typeof(Stack), typeof(AddressBar), typeof(Button))]
    public class DrilldownList : TridionControl
	{
		/// <summary>
		/// Defaults to true, which is the state signalled by leaving the c:multiSelect attribute
		/// out.
		/// </summary>
		private bool _multiSelect = true;
		private bool _showViewModeButtons = true;
		private bool _showRefreshButton = true;
		private bool _showLabelForButtons;
  		/// <summary>
  		/// Defaults to true and is always emitted as c:textLookup.
  		/// </summary>
  		private bool _textLookup = true;
        public bool MultiSelect
		{
			get { return _multiSelect; }
			set { _multiSelect = value; }
		}

		public bool ShowViewModeButtons
		{
			get { return _showViewModeButtons; }
			set { _showViewModeButtons = value; }
		}

		public bool ShowRefreshButton
		{
			get { return _showRefreshButton; }
			set { _showRefreshButton = value; }
		}

		public bool ShowLabelForButtons
		{
			get { return _showLabelForButtons; }
			set { _showLabelForButtons = value; }
		}

		public string ButtonsLabel { get; set; }

		public bool TextLookup
		{
			get { return _textLookup; }
			set { _textLookup = value; }
		}

		protected override string BaseClass
		{
			// The "stack horizontal" classes sit on the outer element, while the head and body
			// carry "stack-elem" and "stack-calc".
			get { return "drilldownlist stack horizontal"; }
		}

		protected override void RenderAttributes(HtmlTextWriter writer)
		{
			base.RenderAttributes(writer);
			// The attribute appears only for false, so its absence means multi-select.
			if (!this.MultiSelect)
			{
				writer.WriteAttribute("c:multiSelect", "false");
			}

			// bool.ToString gives "True" or "False", which is lowered to "true" or "false".
			writer.WriteAttribute("c:textLookup", this.TextLookup.ToString().ToLower());
		}

		protected override void RenderChildren(HtmlTextWriter writer)
		{
			RenderHead(writer);
			RenderBody(writer);
        }

        protected void RenderBody(HtmlTextWriter writer)
		{
			writer.WriteBeginTag("div");
			writer.WriteAttribute("class", "body stack-calc");
			writer.Write(HtmlTextWriter.TagRightChar);
			writer.Write("&nbsp;");
			writer.WriteEndTag("div");
			writer.WriteLine();
		}

		protected void RenderHead(HtmlTextWriter writer)
		{
			writer.WriteBeginTag("div");
			writer.WriteAttribute("class", "head stack-elem");
			writer.Write(HtmlTextWriter.TagRightChar);

			// The Back string is used as both label and title. The button is not a toggle and is
			// rendered with an image div.
			RenderButton(writer, Tridion.Web.UI.Core.Resources.Tridion_Web_Core_Strings.Back , Tridion.Web.UI.Core.Resources.Tridion_Web_Core_Strings.Back, "button2013 gray imageButton autoWidth backbutton", false, true);
			writer.WriteBeginTag("div");
			writer.WriteAttribute("class", "barwrapper");
			writer.Write(HtmlTextWriter.TagRightChar);

			// A new AddressBar is created for each render and written inline inside "barwrapper".
			AddressBar barControl = new AddressBar();
			barControl.RenderControl(writer);
			
			writer.WriteEndTag("div");


			// The label span lives inside this wrapper. With both button flags false, no label is
			// written even when ShowLabelForButtons is true.
			if (ShowViewModeButtons || ShowRefreshButton)
			{
				writer.WriteBeginTag("div");
				writer.WriteAttribute("class", "buttonswrapper");
				writer.Write(HtmlTextWriter.TagRightChar);

                if (ShowViewModeButtons)
                {
                    // View-mode buttons are toggles with a "&nbsp;" label and no image div,
                    // through the shorter overload.
                    RenderButton("&nbsp;", Tridion.Web.UI.Core.Resources.Tridion_Web_Core_Strings.ThumbnailsView, "gridview", true, writer);
                    RenderButton("&nbsp;", Tridion.Web.UI.Core.Resources.Tridion_Web_Core_Strings.ListView, "listview", true, writer);
                }
				
                if(ShowRefreshButton)
                {
                    RenderButton(writer, "", Tridion.Web.UI.Core.Resources.Tridion_Web_Core_Strings.Refresh, "button2013 gray imageButton noTextButton refresh", false, true);
                }

				if(ShowLabelForButtons)
				{
					writer.WriteBeginTag("span");
					writer.WriteAttribute("class", "btnslabel");
					writer.Write(HtmlTextWriter.TagRightChar);
					// A null ButtonsLabel falls back to the localized View string, but an empty
					// string is written as it is.
					writer.Write(ButtonsLabel ?? Tridion.Web.UI.Core.Resources.Tridion_Web_Core_Strings.View);
					writer.WriteEndTag("span");
				}
				
				writer.WriteEndTag("div");
			}
			
			writer.WriteEndTag("div");
			writer.WriteLine();
		}

		/// <summary>
		/// Same as the full overload with hasImageDiv fixed at false, but with the writer last.
		/// </summary>
		protected void RenderButton(string label, string title, string className, bool toggle, HtmlTextWriter writer)
		{
			RenderButton(writer, label, title, className, toggle, false);
		}

		protected void RenderButton(HtmlTextWriter writer, string label, string title, string className, bool toggle, bool hasImageDiv)
		{
			// A throwaway Button is configured and rendered immediately on each call.
			Button b = new Button();
			b.Class = className;
			b.Label = label;
			b.Title = title;
			b.IsToggle = toggle;
			b.HasImageDiv = hasImageDiv;
			b.RenderControl(writer);
		}
	}
}
