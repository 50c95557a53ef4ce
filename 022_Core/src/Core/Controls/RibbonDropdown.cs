using System;
using System.Web;
using System.Web.UI;
using Tridion.Web.UI.Core.Controls;

namespace Tridion.Web.UI.Controls
{
	/// <summary>
	/// An Option in a RibbonDropdown control.
	/// </summary>
	public class RibbonDropdownOption : TridionControl
	{
		#region Public properties

		/// <summary>
		/// Tag name to render is "option".
		/// </summary>
		protected override string TagName
		{
			get { return "option"; }
		}

		/// <summary>
		/// No base css class. Class is determined in the control.
		/// </summary>
		protected override String BaseClass
		{
			get { return String.Empty; }
		}

		/// <summary>
		/// Value of the option. This need to be unique.
		/// </summary>
		public String Value { get; set; }

		/// <summary>
		/// Label that will be displayed as contents of the Option.
		/// </summary>
		public String Label { get; set; }

		/// <summary>
		/// Indicates if this is the currently Selected option.
		/// </summary>
		public Boolean IsSelected { get; set; }
	
		#endregion Public properties

		#region Overriden methods

		/// <summary>
		/// Render attributes for the Option. Value and IsSelected are mendatory.
		/// </summary>
		/// <param name="writer">Output writer</param>
		protected override void RenderAttributes(HtmlTextWriter writer)
		{
			base.RenderAttributes(writer);
			// Value and IsSelected are not optional
			writer.WriteAttribute("value", Value);
			if (IsSelected)
			{
				// The selected attribute appears only when IsSelected is true. Uniqueness of Value
				// is not checked here.
				writer.WriteAttribute("selected", "selected");
			}
		}

		/// <summary>
		/// Render contents of the control. Only a Label is rendered.
		/// </summary>
		/// <param name="writer">Output writer</param>
		protected override void RenderChildren(HtmlTextWriter writer)
		{
			// The Label is the only content of the option. A null Label renders an empty option.
			writer.Write(Label ?? string.Empty);
		}

		#endregion Overriden methods
	}

	/// <summary>
	/// Control class for <see cref="RibbonDropdown"/>.
	/// </summary>
	[ControlResources("GARLETOR.Web.UI.Core.Controls.RibbonDropdown")]
	[ParseChildren(typeof(RibbonDropdownOption))]
	public class RibbonDropdown : TridionControl, IRibbonItem
	{
		#region Public properties

		/// <summary>
		/// Base css class for the RibbonDropdown, and IRibbonItem so extra "ribbonitem" class name is added.
		/// </summary>
		protected override string BaseClass
		{
			get { return "ribbondropdown ribbonitem"; }
		}

		/// <summary>
		/// The name of the control type (controller instantiated) for this control.
		/// </summary>
		public string JSControlType
		{
			get { return "Tridion.Controls.RibbonDropdown"; }
		}

		/// <summary>
		/// Optional label, displayed as a title to the dropdown list, rendered inside span with class "label".
		/// </summary>
		public string Label { get; set; }

		/// <summary>
		/// Optional CommandName for the control. This command is executed when an item in the dropdown list is selected.
		/// </summary>
		public string CommandName { get; set; }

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
			// c:command is written only for a non-empty CommandName, so the attribute is absent
			// rather than blank.
			if (!string.IsNullOrEmpty(CommandName))
				writer.WriteAttribute("c:command", CommandName);
		}

		/// <summary>
		/// Overridden to render a title before the dropdown contents.
		/// </summary>
		/// <param name="writer">HtmlTextWriter</param>
		protected override void RenderChildren(HtmlTextWriter writer)
		{
			// Render optional label element
			if (!string.IsNullOrEmpty(Label))
			{
				writer.WriteBeginTag("span");
				writer.WriteAttribute("class", "label");
				// WriteLine after '>' places a line break inside the span, before the label text.
				writer.WriteLine(HtmlTextWriter.TagRightChar);
				writer.Write(Label);
				writer.WriteEndTag("span");
			}

			// Render a dropdown
			writer.WriteFullBeginTag("select");
			// The base call renders the RibbonDropdownOption children, which become option
			// elements inside this select.
			base.RenderChildren(writer);
			writer.WriteEndTag("select");
		}

		protected override void AddParsedSubObject(Object obj)
		{
			// Only options are kept. Literal text between tags is dropped, and any other child
			// type throws.
			if (obj is RibbonDropdownOption)
			{
				Controls.Add((RibbonDropdownOption) obj);
			}
			else if (!(obj is LiteralControl))
			{
				throw new HttpException(string.Format("Unexpected child element '{0}', 'RibbonDropdownOption' expected", obj.GetType().Name));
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
			// The runtime array type is RibbonDropdownContextMenuItem[], so storing a plain
			// RibbonContextMenuItem in it would throw ArrayTypeMismatchException. The result
			// always has exactly one element.
			RibbonContextMenuItem[] menuItems = new RibbonDropdownContextMenuItem[1];
			RibbonDropdownContextMenuItem container = new RibbonDropdownContextMenuItem();
			container.MenuType = ContextMenuItem.MenuItemType.MenuItem;
			container.Label = Label;
			container.Title = Title;
			container.Command = CommandName;
			container.ID = ID + "_CMI";

			RibbonDropdownContextMenuOption menuItem;
			// The foreach casts every child, so a control that is not a RibbonDropdownOption would
			// throw InvalidCastException. With no options, the container has an empty SubMenus.
			foreach (RibbonDropdownOption control in Controls)
			{
				menuItem = new RibbonDropdownContextMenuOption();
				menuItem.MenuType = ContextMenuItem.MenuItemType.MenuItem;
				menuItem.Label = control.Label;
				menuItem.Value = control.Value;
				menuItem.IsSelected = control.IsSelected;
				container.SubMenus.Add(menuItem);
			}
			// Equivalent to menuItems[0] = container.
			menuItems.SetValue(container, 0);
			return menuItems;
		}

		#endregion Public methods
	}
}
