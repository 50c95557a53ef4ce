using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;

namespace Tridion.Web.UI.Controls
{
   /// <summary>
   /// PanelWithDropdown provides a panel placeholder with a dropdown control to be used at a Contextual Stack field position.
   /// </summary>
   [Description("Tridion CME Panel with Dropdown Control")]
   public class PanelWithDropdown : Panel
   {
      /// <summary>
      /// Appended to the panel ID. For example, panel "p1" gives dropdown ID "p1_dropdown".
      /// </summary>
      private const string dropdownId = "_dropdown";

      protected override string BaseClass
      {
         // Repeats "panel" because the base class is replaced, not extended.
         get { return "panel panelwithdropdown"; }
      }

      /// <summary>
      /// Render the dropdown.
      /// </summary>
      /// <param name="writer"></param>
      protected override void RenderSubFields(System.Web.UI.HtmlTextWriter writer)
      {
         writer.WriteBeginTag("div");
         writer.WriteAttribute("class", "dropdownwrapper");
         writer.Write(HtmlTextWriter.TagRightChar);

         // The dropdown is created per render and never added to Controls. It exists only as
         // rendered markup.
         Dropdown dd = new Dropdown
         {
            ID = ID + dropdownId,
            Class = "dropdown",
            Nullable = false
         };

         dd.RenderControl(writer);

         writer.WriteEndTag("div");
         writer.WriteLine();
      }
   }
}
