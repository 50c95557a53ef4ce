/*
 * Renders a ribbon menu entry as an HTML option element with a value attribute, an optional
 * selected attribute and the item's label as its text.
 */
using System;
using System.Web.UI;

namespace Tridion.Web.UI.Controls
{
   public class RibbonDropdownContextMenuOption : RibbonContextMenuItem
   {
      protected override string TagName
      {
         get { return "option"; }
      }

      protected override string BaseClass
      {
         // The empty BaseClass means no base class name is added to the option.
         get { return String.Empty; }
      }

      public string Value
      {
         get;
         set;
      }

      public bool IsSelected
      {
         get;
         set;
      }

      /// <summary>
      /// Writes the whole element itself instead of calling base.Render. Only the attributes come
      /// from base.RenderAttributes.
      /// </summary>
      protected override void Render(System.Web.UI.HtmlTextWriter writer)
      {
         // start tag
         writer.WriteBeginTag(TagName);

         // render asp.net attributes
         base.RenderAttributes(writer);

         // value and selected
         writer.WriteAttribute("value", Value);
         // The selected attribute is written only when IsSelected is true.
         if (IsSelected)
            writer.WriteAttribute("selected", "selected");

         // end start tag
         writer.Write(HtmlTextWriter.TagRightChar);
		   writer.Indent++;

         // Add RibbonDropdownMenuOption data
         writer.Write(Label ?? String.Empty);

         // close tag
         writer.Indent--;
         // A null Label renders as an empty option element.
         writer.WriteEndTag(TagName);
      }
   }
}
