using System.Web.UI;
using Tridion.Web.UI.Core.Controls;

namespace Tridion.Web.UI.Controls
{
	/// <summary>
	/// Extended ContextMenu that allows for RibbonDropdownContextMenuItem.
	/// </summary>
	[ControlResources("GARLETOR.Web.UI.Core.Controls.RibbonContextMenu")]
	public class RibbonContextMenu : ContextMenu
	{
		#region Overridden methods

		/// <summary>
		/// Render a ContextMenuItem with support for RibbonDropdownContextMenuItems.
		/// </summary>
		/// <param name="writer">Output writer</param>
		/// <param name="menuItem">Menu item</param>
		protected override void RenderContextMenuItem(HtmlTextWriter writer, ContextMenuItem menuItem)
		{
			// Dropdown items render as an li holding a label span and a select of options. All
			// other items use the base rendering.
			if (menuItem is RibbonDropdownContextMenuItem)
			{
				writer.WriteBeginTag("li");
				RenderContextMenuItemAttributes(writer, menuItem);
				writer.Write(HtmlTextWriter.TagRightChar);
				writer.WriteLine();
				writer.Indent++;

				// Write label
				writer.WriteFullBeginTag("span");
				writer.Write(menuItem.Label);
				writer.WriteEndTag("span");
				writer.WriteLine();

				// Write markup for contents
				writer.WriteBeginTag("select");
				writer.Write(HtmlTextWriter.TagRightChar);
				// Every SubMenus entry is cast to RibbonDropdownContextMenuOption, so any other
				// entry type throws InvalidCastException here.
				foreach (RibbonDropdownContextMenuOption subMenu in menuItem.SubMenus)
				{
					subMenu.RenderControl(writer);
				}
				writer.WriteEndTag("select");
				// The item itself is rendered after the select, still inside the li.
				menuItem.RenderControl(writer);

				writer.Indent--;
				writer.WriteEndTag("li");
				writer.WriteLine();
			}
			else
			{
				base.RenderContextMenuItem(writer, menuItem);
			}
		}

		#endregion
	}
}
