using System;
using System.ComponentModel;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Tridion.Web.UI.Core;
using Tridion.Web.UI.Core.Controls;
using Tridion.Web.UI.Core.Extensibility;
using Tridion.Web.UI.Core.Extensibility.Interfaces;

namespace Tridion.Web.UI.Controls
{
   /// <summary>
   /// A single widget.  Widgets are collected into a WidgetsView where the defining parameters 
   /// are set.
   /// </summary>
   [ControlResources("GARLETOR.Web.UI.Core.Controls.Widget")]
   [Description("Tridion CME Widget Control")]
   public class Widget : ExternalUserControl, IExtendedTridionControl
   {
      ExtensionInfo _extensionInfo;

      public Widget()
      {
         // Default size. An empty Size drops the size class, so BaseClass becomes just "widget"
         // instead of "widget box".
         Size = "box";
      }

      protected override string BaseClass
      {
         get { return "widget" + (string.IsNullOrEmpty(Size) ? string.Empty : " " + Size); }
      }

      /// <summary>
      /// Gets or sets the name of the widget.
      /// </summary>
      public string Name
      {
         get;
         set;
      }

      /// <summary>
      /// Gets or sets the name of the JavaScript implementation class.  This class must have a constructor with the signature
      /// MyClassName(element)
      /// 
      /// Where element is the DOM element is the rendered widget.
      /// 
      /// It is recommended that this class inherit from Tridion.Controls.Widget.
      /// </summary>
      public string Implementation
      {
         get;
         set;
      }
      /// <summary>
      /// Gets or sets the widget size.  Valid sizes are 'hidden', 'folded', 'condensed', 'flat', or 'box' (default).  These sizes correspond directly
      /// with their CSS classes.
      /// </summary>
      public string Size
      {
         get;
         set;
      }

      public override string ClientID
      {
         // Returns the raw ID without any naming-container prefix, so the rendered id equals ID
         // and must be unique on the page.
         get { return ID; }
      }

      protected override string TagName
      {
         get { return "div"; }
      }

      protected override void Render(HtmlTextWriter writer)
      {
         // end div parent widgetsview
         writer.WriteLine();
         // The two decrements here are undone by the two increments at the end. Keep them paired
         // so the writer's indent is unchanged after rendering.
         writer.Indent--;

         // widget div open (self)
         writer.WriteBeginTag(TagName);
         writer.WriteAttribute("class", ClassName);
			// tabindex -1 lets script focus the widget while keeping it out of the keyboard tab
			// order.
			writer.WriteAttribute("tabindex", "-1");
         writer.WriteAttribute("id", ClientID);
         writer.WriteAttribute("c:implementation", Implementation);
         writer.Write(HtmlTextWriter.TagRightChar);
         writer.WriteLine();
         writer.Indent--;

         // inside of widget div
         writer.WriteBeginTag(TagName);
         writer.WriteAttribute("class", "widgetbody");
         writer.Write(HtmlTextWriter.TagRightChar);

         // Ensures child controls, including an external control, exist before they are rendered.
         EnsureChildControls();
         RenderChildren(writer);

         writer.Indent++;
         writer.WriteEndTag(TagName);
         writer.WriteLine();

          // end widget div
         writer.Indent++;
         writer.WriteEndTag(TagName);
         writer.WriteLine();
      }

      protected override void OnPreRender(EventArgs e)
      {
         base.OnPreRender(e);
         // The first child must be a TridionUserControl when ExternalControl is set. Its class is
         // space-joined onto Class.
         if (!string.IsNullOrEmpty(ExternalControl) && Controls.Count > 0)
         {
            string className = ((TridionUserControl)Controls[0]).Class;
            if (!string.IsNullOrEmpty(className))
            {
               Class = string.IsNullOrEmpty(Class) ? className : string.Join(" ", Class, className);
            }
         }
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
