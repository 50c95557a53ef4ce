using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using Tridion.Web.UI.Core.Controls;

namespace Tridion.Web.UI.Controls
{
	/// <summary>
	/// Control class for <see cref="RibbonItemsGroup"/>.
	/// </summary>
	[ControlResources("GARLETOR.Web.UI.Core.Controls.RibbonItemsGroup")]
	public class RibbonItemsGroup : TridionControl, IRibbonItem
	{
		#region Public properties

		/// <summary>
		/// Base css class for the RibbonItemsGroup, and IRibbonItem so extra "ribbonitem" class name is added.
		/// </summary>
		protected override string BaseClass
		{
			get { return "itemsgroup ribbonitem"; }
		}

		/// <summary>
		/// The name of the control type (controller instantiated) for this control.
		/// </summary>
		public string JSControlType
		{
			get { return "Tridion.Controls.RibbonItemsGroup"; }
		}

		#endregion Public properties

		#region Overridden methods

		/// <summary>
		/// Overridden to add custom attributes, including c:actionType and c:action.
		/// </summary>
		/// <param name="writer">HtmlTextWriter</param>
		protected override void RenderAttributes(HtmlTextWriter writer)
		{
			base.RenderAttributes(writer);
			writer.WriteAttribute("c:controlType", JSControlType);
		}

		protected override void AddParsedSubObject(Object obj)
		{
			if (obj is IRibbonItem)
			{
				// Only IRibbonItem children are added. Literal text is ignored, and any other type
				// throws.
				Controls.Add((Control) obj);
			}
			else if (!(obj is LiteralControl))
			{
				throw new HttpException(string.Format("Unexpected child element '{0}', 'IRibbonItem' expected", obj.GetType().Name));
			}
		}

		#endregion Overridden methods

		#region Public methods

		/// <summary>
		/// Generates context menus for the current ribbon element.
		/// </summary>
		/// <returns>Array of <see cref="RibbonContextMenuItem"/>s or <c>null</c>.</returns>
		public RibbonContextMenuItem[] GetContextMenuItems()
		{
			ArrayList menuItems = new ArrayList();
			foreach (Control childControl in Controls)
			{
				// The cast assumes every child implements IRibbonItem. A child returning null
				// contributes nothing.
				RibbonContextMenuItem[] childMenuItems = ((IRibbonItem)childControl).GetContextMenuItems();

				if (childMenuItems != null)
				{
					foreach (RibbonContextMenuItem childMenuItem in childMenuItems)
					{
						menuItems.Add(childMenuItem);
					}

				}
			}

			// Children's items are flattened in child order. With no children, this returns an
			// empty array, not null.
			return menuItems.ToArray(typeof(RibbonContextMenuItem)) as RibbonContextMenuItem[];
		}

		#endregion Public methods
	}
}
