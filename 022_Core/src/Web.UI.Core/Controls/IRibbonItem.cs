namespace Tridion.Web.UI.Controls
{
	/// <summary>
	/// An item of a RibbonGroup; it also appears in the ribbon's context menu.
	/// </summary>
	public interface IRibbonItem
	{
		/// <summary>
		/// The context menu items standing for this ribbon item, or <c>null</c>.
		/// </summary>
		RibbonContextMenuItem[] GetContextMenuItems();
	}
}
