/*
 * Ribbon context menu item whose ItemClassName is set to "dropdown-contextmenuitem" when it is
 * constructed.
 */
using System.Web.UI;

namespace Tridion.Web.UI.Controls
{
   public class RibbonDropdownContextMenuItem : RibbonContextMenuItem
   {
      public RibbonDropdownContextMenuItem()
		{
			this.ItemClassName = "dropdown-contextmenuitem";
		}
   }
}
