using System.Collections.Generic;
using System.Web.UI;
using Tridion.Web.UI.Core.Controls;

namespace Tridion.Web.UI.Controls
{
	/// <summary>
	/// A context menu: a list of menu items, sub menus and separators.
	/// </summary>
	[ControlResources("GARLETOR.Web.UI.Core.Controls.ContextMenu")]
	[ParseChildren(true, "MenuItems")]
	public class ContextMenu : TridionControl
	{
		private readonly List<ContextMenuItem> _menuItems = new List<ContextMenuItem>();

		protected override string BaseClass
		{
			get { return "contextmenu"; }
		}

		/// <summary>
		/// The items of the menu.
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerDefaultProperty)]
		public List<ContextMenuItem> MenuItems
		{
			get { return _menuItems; }
		}

		protected override void RenderChildren(HtmlTextWriter writer)
		{
			RenderMenuItems(writer, _menuItems);
		}

		private void RenderMenuItems(HtmlTextWriter writer, List<ContextMenuItem> menuItems)
		{
			writer.WriteFullBeginTag("ul");
			writer.WriteLine();
			writer.Indent++;
			foreach (ContextMenuItem menuItem in menuItems)
			{
				RenderContextMenuItem(writer, menuItem);
			}
			writer.Indent--;
			writer.WriteEndTag("ul");
			writer.WriteLine();
		}

		/// <summary>
		/// Renders one item: a separator, or a labelled item with its sub menu.
		/// </summary>
		protected virtual void RenderContextMenuItem(HtmlTextWriter writer, ContextMenuItem menuItem)
		{
			writer.WriteBeginTag("li");
			RenderContextMenuItemAttributes(writer, menuItem);
			writer.Write(HtmlTextWriter.TagRightChar);
			if (menuItem.MenuType != ContextMenuItem.MenuItemType.Separator)
			{
				writer.WriteFullBeginTag("span");
				writer.Write(menuItem.Label);
				writer.WriteEndTag("span");
				if (menuItem.MenuType == ContextMenuItem.MenuItemType.SubMenu && menuItem.SubMenus.Count > 0)
				{
					writer.WriteLine();
					RenderMenuItems(writer, menuItem.SubMenus);
				}
			}
			writer.WriteEndTag("li");
			writer.WriteLine();
		}

		/// <summary>
		/// Writes the id, class, title and command of an item.
		/// </summary>
		protected void RenderContextMenuItemAttributes(HtmlTextWriter writer, ContextMenuItem menuItem)
		{
			if (!string.IsNullOrEmpty(menuItem.ID))
			{
				writer.WriteAttribute("id", menuItem.ID);
			}
			string className = menuItem.MenuType == ContextMenuItem.MenuItemType.Separator ? "separator"
				: (menuItem.MenuType == ContextMenuItem.MenuItemType.SubMenu ? "item submenu" : "item");
			writer.WriteAttribute("class", string.IsNullOrEmpty(menuItem.ItemClassName) ? className : className + " " + menuItem.ItemClassName);
			if (!string.IsNullOrEmpty(menuItem.Title))
			{
				writer.WriteAttribute("title", menuItem.Title);
			}
			if (!string.IsNullOrEmpty(menuItem.Command))
			{
				writer.WriteAttribute("c:command", menuItem.Command);
			}
		}
	}

	/// <summary>
	/// An item of a <see cref="ContextMenu"/>; its menu renders it.
	/// </summary>
	public class ContextMenuItem : TridionControl
	{
		/// <summary>
		/// Kinds of menu items.
		/// </summary>
		public enum MenuItemType
		{
			MenuItem,
			SubMenu,
			Separator
		}

		private readonly List<ContextMenuItem> _subMenus = new List<ContextMenuItem>();

		public string Label { get; set; }

		/// <summary>
		/// The command the item executes.
		/// </summary>
		public string Command { get; set; }

		public MenuItemType MenuType { get; set; }

		/// <summary>
		/// Extra css classes of the item.
		/// </summary>
		public string ItemClassName { get; set; }

		/// <summary>
		/// The items of a sub menu.
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerDefaultProperty)]
		public List<ContextMenuItem> SubMenus
		{
			get { return _subMenus; }
		}

		protected override void Render(HtmlTextWriter writer)
		{
			RenderChildren(writer);
		}
	}
}
