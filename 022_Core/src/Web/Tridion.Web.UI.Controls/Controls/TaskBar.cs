/*
 * Renders a task bar from its DeckPage children: an optional header with the active page's label,
 * each page's content, a slider handle, one switch per page, and a menu bar with one switch per
 * page. Each child is read as a DeckPage for its ID, Label, IsActive and IsHidden, and wherever a
 * label appears, an empty Label is replaced by the page ID. All page loops run in Controls order,
 * so the switches and menu entries keep the order of the pages.
 */
using System.Web.UI;
using System.ComponentModel;
using Tridion.Web.UI.Core;
using Tridion.Web.UI.Core.Controls;

namespace Tridion.Web.UI.Controls
{
    [ToolboxData("<{0}:TaskBar runat='server' ActivePage=''></{0}:TaskBar>")]
    [Description("Tridion CME TaskBar Control")]
    [ControlResources("GARLETOR.Web.UI.Core.Controls.TaskBar")]
    public class TaskBar : TabBase
    {
        /// <summary>
        /// Replaces the inherited base class with the fixed "taskbar".
        /// </summary>
        protected override string BaseClass { get { return "taskbar"; } }

        /// <summary>
        /// Represents if the taskbar header will be displayed
        /// </summary>
        public bool ShowHeader
        {
            get
            {
                return showHeader;
            }
            set
            {
                showHeader = value;
            }
        }

        /// <summary>
        /// Defaults to true, so the header is rendered unless ShowHeader is set to false.
        /// </summary>
        private bool showHeader = true;

        /// <summary>
        /// The output order is fixed: header, all page bodies, slider, all switches, then the menu
        /// bar, so every page body comes before any switch.
        /// </summary>
        protected override void RenderChildren(HtmlTextWriter writer)
        {
            if (showHeader)
            RenderHeader(writer);

            // Each child must be a TridionControl, because the foreach casts every element of
            // Controls.
            foreach (TridionControl control in Controls)
            {
                RenderPage(writer, control);
            }

            RenderSlider(writer);

            foreach (TridionControl control in Controls)
            {
                RenderSwitch(writer, control);
            }

            RenderMenuBar(writer);
        }

        /// <summary>
        /// Switch elements carry this class, plus " selected" for the active page and " hidden" for
        /// a hidden page, for example "tabswitch selected".
        /// </summary>
        internal const string ClassNameSwitch = "tabswitch";

        /// <summary>
        /// Renders the switch of a page.
        /// </summary>
        protected void RenderSwitch(HtmlTextWriter writer, TridionControl control)
        {
            // The child is expected to be a DeckPage; its ID, Label and flags are read directly.
            DeckPage page = control as DeckPage;

            writer.WriteBeginTag(TagName);
            // The switch ID is the page ID plus "_switch", so page "tasks" gets "tasks_switch".
            writer.WriteAttribute("id", page.ID + "_switch");
            writer.WriteAttribute("class", string.Format("{0}{1}{2}", ClassNameSwitch, page.IsActive ? " selected" : string.Empty, page.IsHidden ? " hidden" : string.Empty));
            // The same label-or-ID text goes into the title attribute and, below, into the text
            // div.
            writer.WriteAttribute("title", page.Label != "" ? page.Label : page.ID);
            writer.WriteLine(HtmlTextWriter.TagRightChar);
            writer.Indent++;

            //Render <div class="image"></div>
            writer.WriteBeginTag("div");
            writer.WriteAttribute("class", "image");
            writer.Write(HtmlTextWriter.TagRightChar);
            writer.WriteEndTag("div");

            //Render <div class="text">label</div>
            writer.WriteBeginTag("div");
            writer.WriteAttribute("class", "text");
            writer.Write(HtmlTextWriter.TagRightChar);
            writer.Write(page.Label != "" ? page.Label : page.ID);
            writer.WriteEndTag("div");

            writer.WriteLine();
            writer.Indent--;
            writer.WriteEndTag(TagName);
            writer.WriteLine();

        }

        /// <summary>
        /// Renders the splitter/slider.
        /// </summary>
        protected void RenderSlider(HtmlTextWriter writer)
        {
            writer.WriteBeginTag("div");
            writer.WriteAttribute("class", "slider");
            writer.Write(HtmlTextWriter.TagRightChar);
            writer.WriteLine();
            writer.Indent++;

            writer.WriteBeginTag("div");
            writer.WriteAttribute("class", "taskbarhandle");
            writer.Write(HtmlTextWriter.TagRightChar);
            writer.WriteEndTag("div");

            writer.WriteLine();
            writer.Indent--;
            writer.WriteEndTag("div");
            writer.WriteLine();
        }

        /// <summary>
        /// Renders the header.
        /// </summary>
        protected void RenderHeader(HtmlTextWriter writer)
        {
            // Stays empty when no page is active, in which case the header's text div is written
            // empty.
            string label = string.Empty;

            foreach (TridionControl control in Controls)
            {
                DeckPage page = control as DeckPage;
                // Every page is checked, so if several are active the last one in Controls order
                // supplies the label.
                if (page.IsActive)
                    label = page.Label != "" ? page.Label : page.ID;
            }

            //Render "<div class="location">"
            writer.WriteBeginTag("div");
            writer.WriteAttribute("class", "location");
            writer.Write(HtmlTextWriter.TagRightChar);

            //Render <div class="image"></div>
            writer.WriteBeginTag("div");
            writer.WriteAttribute("class", "image");
            writer.Write(HtmlTextWriter.TagRightChar);
            writer.WriteEndTag("div");

            //Render <div class="text">label</div>
            writer.WriteBeginTag("div");
            writer.WriteAttribute("class", "text");
            writer.Write(HtmlTextWriter.TagRightChar);
            writer.Write(label);
            writer.WriteEndTag("div");

            //render</div>
            writer.WriteEndTag("div");
            writer.WriteLine();
        }

        /// <summary>
        /// Writes a menubar div holding a wrapper div with one empty-span switch per page; unlike
        /// the tab switches, these never receive the " hidden" class.
        /// </summary>
        protected void RenderMenuBar(HtmlTextWriter writer)
        {
            writer.WriteBeginTag("div");
            writer.WriteAttribute("class", "menubar");
            writer.Write(HtmlTextWriter.TagRightChar);

            writer.WriteBeginTag("div");
            writer.WriteAttribute("class", "wrapper");
            writer.Write(HtmlTextWriter.TagRightChar);

            foreach (TridionControl control in Controls)
            {
                DeckPage page = control as DeckPage;
                string label = page.Label != "" ? page.Label : page.ID;
                writer.WriteBeginTag("div");
                // Uses the "_menuswitch" suffix so these IDs differ from the "_switch" IDs of the
                // tab switches.
                writer.WriteAttribute("id", page.ID + "_menuswitch");
                writer.WriteAttribute("class", string.Format("{0}{1}", "switch", page.IsActive ? " selected" : string.Empty));
                writer.WriteAttribute("title", label );
                writer.Write(HtmlTextWriter.TagRightChar);
                writer.WriteBeginTag("span");
                writer.Write(HtmlTextWriter.TagRightChar);
                writer.WriteEndTag("span");
                writer.WriteEndTag("div");
            }

            writer.WriteEndTag("div");
            writer.WriteEndTag("div");
        }
    }
}
