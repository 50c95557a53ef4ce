using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using Tridion.Web.UI.Core.Controls;

namespace Tridion.Web.UI.Controls
{
   /// <summary>
   ///  A Panel is a subfield placeholder at a Contextual Stack field position.
   /// </summary>
   [ControlResources("GARLETOR.Web.UI.Core.Controls.Panel")]
   [Description("Tridion CME Panel Control")]
   [ControlResourcesDependency(typeof(Stack))]
   public class Panel : TridionControl
   {
      protected override string BaseClass
      {
         get { return "panel"; }
      }
      /// <summary>
      /// Sets the text to display as the panel's label
      /// </summary>
      public string Label { get; set; }

      /// <summary>
      /// Renders the panel headers and bodies
      /// </summary>
      /// <param name="writer"></param>
      protected override void RenderChildren(HtmlTextWriter writer)
      {
         // start render
         writer.WriteBeginTag("div");
         // The head holds the title, then any subtype markup from RenderSubFields, then the icon.
         // Subclass markup therefore always sits between title and icon.
         writer.WriteAttribute("class", "head stack-elem");
         writer.Write(HtmlTextWriter.TagRightChar);
         writer.WriteLine();
         writer.Indent++;

         // title writes its start tag
         writer.WriteBeginTag("div");
         writer.WriteAttribute("class", "title");
         writer.Write(HtmlTextWriter.TagRightChar);
         // Label is written as is, without HTML encoding; a null Label writes nothing.
         writer.Write(Label);
         writer.WriteEndTag("div");
         writer.WriteLine();

         // render any other markup required by the panel subtype
         RenderSubFields(writer);

         // close markup
         writer.WriteBeginTag("div");
         writer.WriteAttribute("class", "icon");
         writer.Write(HtmlTextWriter.TagRightChar);
         writer.WriteEndTag("div");
         writer.WriteLine();

         writer.Indent--;
         writer.WriteEndTag("div");
         writer.WriteLine();

         // panel body
         writer.WriteBeginTag("div");
         writer.WriteAttribute("class", "body stack-calc");
         writer.Write(HtmlTextWriter.TagRightChar);
         writer.WriteLine();
         // Child controls render only inside the body div, after the head is closed.
         base.RenderChildren(writer);
         writer.WriteEndTag("div");
         writer.WriteLine();
      }

      /// <summary>
      /// This method provides a hook to inject additional markup between panel title and icon (used by the subclass PanelWithDescription and PanelWithDropdown)
      /// </summary>
      /// <param name="writer"></param>
      protected virtual void RenderSubFields(HtmlTextWriter writer)
      {
      }

	   /// <summary>
	   /// Any non-empty value, even "false", renders c:closed="true".
	   /// </summary>
	   public string Closed { get; set; }

	   protected override void RenderAttributes(HtmlTextWriter writer)
	   {
	      base.RenderAttributes(writer);
	      if (!string.IsNullOrEmpty(Closed))
	      {
	         writer.WriteAttribute("c:closed", "true");
	      }
	   }
	}
}
