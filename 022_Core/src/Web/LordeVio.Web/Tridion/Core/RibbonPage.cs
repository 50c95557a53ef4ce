using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using Tridion.Web.UI.Core.Controls;

namespace Tridion.Web.UI.Controls
{
   /// <summary>
   /// A view within a Ribbon interface.  Ribbon pages can be hidden
   /// or selectively rendered on a page by CME configuration.
   ///
   /// Within the RibbonPage, controls are grouped into RibbonGroups
   /// which are logically related controls which are grouped together.
   /// </summary>
   [ParseChildren(typeof(RibbonGroup))]
   [ControlResources("GARLETOR.Web.UI.Core.Controls.RibbonPage")]
   public class RibbonPage : DeckPage
   {
      protected override string BaseClass
      {
         get { return base.BaseClass + " ribbonpage"; }
      }

      /// <summary>
      /// Indicates if this page is active.
      /// </summary>
      public bool IsActive
      {
         get
         {
            RibbonToolbar ribbonToolbar = null;
            // The toolbar is either the direct parent or the grandparent. A page with no Parent
            // throws in the else branch.
            if (Parent is RibbonToolbar)
            {
               ribbonToolbar = Parent as RibbonToolbar;
            }
            else
            {
               ribbonToolbar = Parent.Parent as RibbonToolbar;
            }

            // Active only when the toolbar's ActivePage is non-empty and exactly matches this
            // page's ID.
            if (ribbonToolbar != null &&
                !String.IsNullOrEmpty(ribbonToolbar.ActivePage) &&
                ribbonToolbar.ActivePage.CompareTo(ID) == 0)
            {
               return true;
            }

            return false;
         }
      }


      protected override void OnPreRender(EventArgs e)
      {
         base.OnPreRender(e);
         if (!String.IsNullOrEmpty(ExternalControl) && Controls.Count > 0)
         {
            // When ExternalControl is set, the first child must be a TridionUserControl or this
            // cast throws. Classes are joined with a space: Class "a" and "b" give "a b".
            string className = ((TridionUserControl)Controls[0]).Class;
            if (!String.IsNullOrEmpty(className))
            {
               Class = String.IsNullOrEmpty(Class) ? className : String.Join(" ", Class, className);
            }
         }
      }

      /// <summary>
      /// Renders custom attributes on this control.
      /// </summary>
      /// <param name="writer">Object to write HTML content.</param>
      public virtual void RenderPageAttributes(HtmlTextWriter writer)
      {
         // c:pageType is written only when PageType is set.
         if (!String.IsNullOrEmpty(this.PageType))
         {
            writer.WriteAttribute("c:pageType", this.PageType);
         }
      }

      /// <summary>
      /// Render all child controls.
      /// </summary>
      /// <param name="writer">Object to write HTML content.</param>
      protected override void RenderChildren(HtmlTextWriter writer)
      {
         RenderGroups(writer);
      }

      /// <summary>
      /// Render all the child controls
      /// </summary>
      /// <param name="writer">Object to write HTML content.</param>
      protected virtual void RenderGroups(HtmlTextWriter writer)
      {
         // Use index for determining which groups to add separators between
         int index = 0;

         // Use GetControlCollection rather than Controls, as Controls will
         // make sure CreateChildControls has been called, which triggers
         // the ControlParsed event and we'll end up duplicating the controls.
         ControlCollection groups = GetControlCollection();
         // A separator goes only between groups: 3 groups give 2 separators and none at either
         // end. Every child must be a RibbonGroup; AddParsedSubObject and
         // CreateExternalChildControls keep it that way.
         foreach (var child in groups)
         {
            if (index > 0)
            {
               RenderSeparator(writer);
            }
            // Render control
            ((RibbonGroup)child).RenderControl(writer);

            index++;
         }
      }

      protected virtual void RenderSeparator(HtmlTextWriter writer)
      {
         writer.WriteBeginTag("div");
         writer.WriteAttribute("class", "separator");
         writer.Write(HtmlTextWriter.TagRightChar);
         writer.WriteEndTag("div");
      }

      /// <summary>
      /// Implement the IParserAccessor method to add parsed child objects
      /// to the Controls collection.
      /// </summary>
      /// <param name="obj">The object to add as control.</param>
      protected override void AddParsedSubObject(object obj)
      {
         // RibbonGroups are kept, literals are silently dropped, and any other child throws
         // HttpException.
         if (obj is RibbonGroup)
            Controls.Add((RibbonGroup)obj);
         // It is OK to add a Literal - newlines are parsed as LiteralControls.
         else if (!(obj is LiteralControl))
            throw new HttpException(string.Format("Unexpected child element '{0}', 'RibbonGroup' expected", obj.GetType().Name));
      }

      public override void CreateExternalChildControls()
      {
         // Base runs first so the external control is loaded before non-group controls are
         // stripped.
         base.CreateExternalChildControls();
         // After the external control is loaded, if we have the 'old' style markup, we have to remove the controls.
         // Remove the internal (markup defined) controls, if the external control also is in the collection. The external control actually set's the collection.
         ControlCollection cols = this.GetControlCollection();
         for (int i = 0; i < cols.Count; i++)
         {
            if (!(cols[i] is RibbonGroup))
            {
               cols.Remove(cols[i]);
               // Steps back so the control that shifted into slot i is checked. Without this, a
               // non-group right after another would be skipped.
               i--;
            }
         }
      }
   }
}
