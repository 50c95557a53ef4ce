using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;

namespace Tridion.Web.UI.Controls
{
    /// <summary>
    /// PanelWithDescription provides subfield placeholder for a description to be used at a Contextual Stack field position.
    /// </summary>
    [Description("Tridion CME Panel with Description")]
   public class PanelWithDescription : Panel
    {
      protected override string BaseClass
      {
         // BaseClass replaces the base value instead of appending it, so "panel" is repeated here
         // to keep the panel styling.
         get { return "panel panelwithdescription"; }
      }

      /// <summary>
      /// Render markup for the description; client-side script will inject the description into this control.
      /// </summary>
      /// <param name="writer"></param>
		protected override void RenderSubFields(HtmlTextWriter writer)
      {
			// Rendered empty, inside the head between the title and the icon.
			writer.WriteBeginTag("div");
         writer.WriteAttribute("class", "description");
         writer.Write(HtmlTextWriter.TagRightChar);
         writer.WriteEndTag("div");
         writer.WriteLine();
      }
    }
}
