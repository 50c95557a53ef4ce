/*
 * Renders a paging bar as static markup. The bar is one div that holds the first and previous
 * buttons, a text input for the current page, an "of" label and a total-pages span, then the next
 * and last buttons. A right-aligned span follows, holding the displaying label, the item-range
 * field, a second "of" label and the total-items field. Every element id is the control's ID plus
 * a fixed suffix. The numeric fields start at "0". An optional c:listId attribute is written on
 * the outer tag.
 */
using System.ComponentModel;
using System.Web.UI;
using Tridion.Web.UI.Core.Controls;
using Tridion.Web.UI.Core.Resources;

namespace Tridion.Web.UI.Controls
{
	/// <summary>
	/// This class implements a Tridion CME Pager control.
	/// </summary>
    [ControlResourcesDependency(typeof(Button))]
    [Description("Tridion CME Pager Control")]
    [ControlResources("GARLETOR.Web.UI.Core.Controls.Pager")]
	public class Pager : TridionControl
	{
        /// <summary>
        /// Each suffix is appended to the control's ID. For example, ID "pager1" gives the button
        /// id "pager1_firstbutton".
        /// </summary>
        private const string btnFirstId = "_firstbutton";
        private const string btnPreviousId = "_previousbutton";
        private const string btnNextId = "_nextbutton";
        private const string btnLastId = "_lastbutton";

        protected override string BaseClass
        {
            // Returns a fixed "pager" rather than extending base.BaseClass.
            get { return "pager"; }
        }

        #region Public properties

        public string ListId { get; set; }

	    #endregion


        #region Overrides

        protected override void RenderAttributes(HtmlTextWriter writer)
        {
            base.RenderAttributes(writer);
            // The attribute is left out entirely when ListId is null or empty.
            if (!string.IsNullOrEmpty(ListId))
            {
                writer.WriteAttribute("c:listId", ListId);
            }
        }

        #endregion

        #region Render

        /// <summary>
        /// Writes all of the inner markup itself and never calls base.RenderChildren, so any
        /// controls in the Controls collection are not rendered.
        /// </summary>
        protected override void RenderChildren(HtmlTextWriter writer)
	    {
            writer.WriteBeginTag("div");
            writer.WriteAttribute("class", "btnwrapper");
            writer.Write(HtmlTextWriter.TagRightChar);

            writer.WriteLine();
            // This increment is balanced by the decrement before the closing div, and the nested
            // increment for the right span is balanced the same way.
            writer.Indent++;

            // first button
            Button btnFirst = new Button { ID = ID + btnFirstId, Class = "first", Title = Tridion_Web_Core_Strings.FirstPage};
            // The buttons are created for this render call only and are never added to Controls,
            // so they take no part in the page lifecycle.
            btnFirst.RenderControl(writer);
            writer.WriteLine();

            // previous button
            Button btnPrevious = new Button { ID = ID + btnPreviousId, Class = "previous", Title = Tridion_Web_Core_Strings.PreviousPage };
            btnPrevious.RenderControl(writer);
            writer.WriteLine();

            // current page field
            writer.WriteBeginTag("input");
            // The input gets an id but no value attribute, so it renders empty.
            writer.WriteAttribute("id", ID + "_currentpagefield");
            writer.WriteAttribute("type", "text");
            writer.WriteAttribute("class", "field");
            writer.Write(HtmlTextWriter.TagRightChar);
            // WriteEndTag writes an explicit closing input tag right after the start tag.
            writer.WriteEndTag("input");

            writer.WriteLine();

            // of label
            writer.WriteBeginTag("span");
            writer.WriteAttribute("class", "label");
            writer.Write(HtmlTextWriter.TagRightChar);
            writer.Write(Tridion_Web_Core_Strings.Of);
            writer.WriteEndTag("span");

            writer.WriteLine();

            // total pages field
            writer.WriteBeginTag("span");
            writer.WriteAttribute("id", ID + "_totalpagesfield");
            writer.WriteAttribute("class", "label");
            writer.Write(HtmlTextWriter.TagRightChar);
            // The total page count starts at "0" in the markup.
            writer.Write("0");
            writer.WriteEndTag("span");

            writer.WriteLine();

            // next button
            Button btnNext = new Button { ID = ID + btnNextId, Class = "next", Title = Tridion_Web_Core_Strings.NextPage };
            btnNext.RenderControl(writer);
            writer.WriteLine();

            // last button
            Button btnLast = new Button { ID = ID + btnLastId, Class = "last", Title = Tridion_Web_Core_Strings.LastPage };
            btnLast.RenderControl(writer);
            writer.WriteLine();

            // right
            writer.WriteBeginTag("span");
            writer.WriteAttribute("class", "right");
            writer.Write(HtmlTextWriter.TagRightChar);
            writer.WriteLine();
            // This indents the four elements inside the right span one level deeper than the
            // buttons.
            writer.Indent++;

            // displaying label
            writer.WriteBeginTag("span");
            writer.WriteAttribute("class", "label");
            writer.Write(HtmlTextWriter.TagRightChar);
            writer.Write(Tridion_Web_Core_Strings.Displaying);
            writer.WriteEndTag("span");

            writer.WriteLine();

            // item range field
            writer.WriteBeginTag("span");
            writer.WriteAttribute("id", ID + "_itemrangefield");
            writer.WriteAttribute("class", "label");
            writer.Write(HtmlTextWriter.TagRightChar);
            // The item range also starts at "0".
            writer.Write("0");
            writer.WriteEndTag("span");

            writer.WriteLine();

            // Of label
            writer.WriteBeginTag("span");
            writer.WriteAttribute("class", "label");
            writer.Write(HtmlTextWriter.TagRightChar);
            writer.Write(Tridion_Web_Core_Strings.Of);
            writer.WriteEndTag("span");

            writer.WriteLine();

            // total items field
            writer.WriteBeginTag("span");
            writer.WriteAttribute("id", ID + "_totalitemsfield");
            writer.WriteAttribute("class", "label");
            writer.Write(HtmlTextWriter.TagRightChar);
            writer.Write("0");
            writer.WriteEndTag("span");

            writer.WriteLine();

            writer.Indent--;
            writer.WriteEndTag("span");

            writer.Indent--;
            // Closes the btnwrapper div opened at the start, after the indent has been restored.
            writer.WriteEndTag("div");
            writer.WriteLine();
        }
        #endregion

	}
}
