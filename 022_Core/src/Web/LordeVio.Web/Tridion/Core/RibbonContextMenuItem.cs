/*
 * Context menu item whose children fill its SubMenus property and that can copy itself with
 * MemberwiseClone.
 */
using System;
using System.Web.UI;

namespace Tridion.Web.UI.Controls
{
   [ParseChildren(true, "SubMenus")]
   public class RibbonContextMenuItem : ContextMenuItem, ICloneable
   {
      #region ICloneable Members

      public object Clone()
      {
         // MemberwiseClone makes a shallow copy: fields that hold references are shared with the
         // original item.
         return MemberwiseClone();
      }
      #endregion

   }
}
