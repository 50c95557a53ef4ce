using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using Tridion.Web.UI.Core.Controls;

namespace Tridion.Web.UI.Controls
{
	/// <summary>
	/// Control class for Tridion <see cref="RibbonSplitButton"/>.
	/// </summary>
	[ControlResources("GARLETOR.Web.UI.Core.Controls.RibbonSplitButton")]
	[ControlResourcesDependency(typeof(Button))]
	public class RibbonSplitButton : TridionControl, IRibbonItem
	{
		#region Public properties

		/// <summary>
		/// The command executed by both buttons
		/// </summary>
		public String CommandName { get; set; }

		/// <summary>
		/// Label of the button.
		/// </summary>
		public String Label { get; set; }

		/// <summary>
		/// Base css class the Button uses.
		/// </summary>
		protected override string BaseClass
		{
			get { return "ribbonitem splitbutton"; }
		}

		/// <summary>
		/// The name of the control type (controller instantiated) for this control.
		/// </summary>
		public string JSControlType
		{
			get { return "Tridion.Controls.RibbonSplitButton"; }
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

		/// <summary>
		/// Overridden to render a Split Button
		/// </summary>
		/// <param name="writer"></param>
		protected override void RenderChildren(HtmlTextWriter writer)
		{
			// Both buttons are created at render time and never added to Controls. Controls holds
			// only the parsed menu items. The upper button has no label.
			Button upperButton = new Button
			{
				CommandName = CommandName,
				HasImageDiv = true,
				Class = "upperbutton"
			};
			upperButton.RenderControl(writer);

			string labelContent = String.Empty;
			if (!String.IsNullOrEmpty(Label))
			{
				labelContent = "<span class=\"innertext\">" + Label + "</span>";
			}
			// The triangle span is always appended, so with an empty Label the lower button shows
			// only the triangle.
			labelContent += "<span class=\"triangle timage\">&#160;</span>";

			// Both buttons share CommandName. Only the lower one toggles, and its Label is the
			// markup built above.
			Button lowerButton = new Button
			{
				IsToggle = true,
				HasImageDiv = true,
				CommandName = CommandName,
				Label = labelContent,
				Class = "bottombutton"
			};
			lowerButton.RenderControl(writer);
		}

		protected override void AddParsedSubObject(Object obj)
		{
			// Unlike RibbonButton, children are kept here without depending on any flag.
			if (obj is RibbonContextMenuItem)
			{
				Controls.Add((RibbonContextMenuItem)obj);
			}
			else if (!(obj is LiteralControl))
			{
				throw new HttpException(string.Format("Unexpected child element '{0}', 'RibbonContextMenuItem' expected", obj.GetType().Name));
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

			RibbonContextMenuItem contextMenuItem = new RibbonContextMenuItem();
			contextMenuItem.MenuType = ContextMenuItem.MenuItemType.SubMenu;
			contextMenuItem.Title = Title;
			contextMenuItem.Label = Label;
			contextMenuItem.ID = ID + "_CMI";

			menuItems.Add(contextMenuItem);

			foreach (Control childControl in Controls)
			{
				RibbonContextMenuItem subMenuItem = childControl as RibbonContextMenuItem;
				if (subMenuItem != null)
				{
					// The original goes into SubMenus, and a clone goes into the flat list.
					contextMenuItem.SubMenus.Add(subMenuItem);
					RibbonContextMenuItem cMenuItem = subMenuItem.Clone() as RibbonContextMenuItem;
					// The clone ID is built from the child's own ID. For example, child "Open"
					// gives "SUB_Open". These IDs are distinct only when the child IDs are.
					cMenuItem.ID = "SUB_" + subMenuItem.ID;
					menuItems.Add(cMenuItem);
				}
			}

			return menuItems.ToArray(typeof(RibbonContextMenuItem)) as RibbonContextMenuItem[];
		}

		#endregion Public methods
	}
}
