using System;
using System.Web.UI;
using Tridion.Web.UI.Core;
using Tridion.Web.UI.Core.Controls;

namespace Tridion.Web.UI.Controls
{
   [ControlResources("GARLETOR.Web.UI.Core.Controls.DashboardRibbonPage")]
   public class DashboardRibbonPage : RibbonPage
   {
      public DashboardRibbonPage()
      {
         // RibbonPage.RenderPageAttributes writes this value as c:pageType.
         PageType = "DashboardRibbonPage";
      }

      protected override string BaseClass
      {
         get { return base.BaseClass + " dashboardpage"; }
      }
      /// <summary>
      /// The URL for this page (used for History) - can be actual path or relative path.
      /// </summary>
      public string PageUrl { get; set; }

      /// <summary>
      /// Renders custom attributes on this control.
      /// </summary>
      /// <param name="writer">Object to write HTML content.</param>
      public override void RenderPageAttributes(HtmlTextWriter writer)
      {
         // Base writes c:pageType first, so c:pageUrl always follows it.
         base.RenderPageAttributes(writer);

         // With no PageUrl, the c:pageUrl attribute is omitted entirely.
         if (!string.IsNullOrEmpty(PageUrl))
         {
            string url = PageUrl;

            // If it is a system page transform URL on the fly
            if (url.StartsWith("~/"))
            {
               string editorName = ExternalUserControlProcessor.getEditornameFromContainer(this);
               // Builds RootPath + "/Editors" + the editor's cfg:vdir value.
               string editorPath = Tridion.Web.UI.Core.Utils.CombineUrls(ConfigurationManager.RootPath, "/Editors");
               editorPath = Tridion.Web.UI.Core.Utils.CombineUrls(editorPath, ConfigurationManager.GetEditorTextValue(editorName, "cfg:vdir"));
               // For example, "~/Views/x.aspx" becomes that editor path followed by
               // "/Views/x.aspx".
               url = url.Replace("~", editorPath);
            }
            writer.WriteAttribute("c:pageUrl", url);
         }
      }
      
   }
}
