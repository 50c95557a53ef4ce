using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using Tridion.Web.UI.Core.Controls;

namespace Tridion.Web.UI.Controls
{
	/// <summary>
	/// Control class for Tridion <see cref="RibbonButton"/>.
	/// </summary>
	[ControlResources("GARLETOR.Web.UI.Core.Controls.RibbonButton")]
	public class RibbonButton : Button, IRibbonItem
	{
		#region Private properties

		private Boolean _isSmallButton;
		private Boolean _isDropdownButton;

		#endregion Private properties

		#region Public properties

		/// <summary>
		/// Is this a large or small version of the Ribbon Button.
		/// </summary>
		public Boolean IsSmallButton
		{
			get { return _isSmallButton; }
			set { _isSmallButton = value; }
		}

		/// <summary>
		/// Is this a regular Ribbon Button or a Ribbon Dropdown Button.
		/// </summary>
		public Boolean IsDropdownButton
		{
			get { return _isDropdownButton; }
			set { _isDropdownButton = value; }
		}

		/// <summary>
		/// Base css class the Button uses.
		/// </summary>
		protected override string BaseClass
		{
			get
			{
				// Each modifier carries its own leading space. For example, a small dropdown
				// button with no label gets base + " ribbonitem smallbutton dropdownbutton
				// nolabel".
				return base.BaseClass
					   + " ribbonitem"
					   + (IsSmallButton ? " smallbutton" : String.Empty)
					   + (IsDropdownButton ? " dropdownbutton" : String.Empty)
					   + (String.IsNullOrEmpty(Label) ? " nolabel" : String.Empty);
			}
		}

		/// <summary>
		/// The name of the control type (controller instantiated) for this control.
		/// </summary>
		public virtual string JSControlType
		{
			get { return "Tridion.Controls.RibbonButton"; }
		}

		#endregion Public properties

		#region Overridden methods

		/// <summary>
		/// Render some compulsory attributes for the dropdown option (value and selected).
		/// </summary>
		/// <param name="e">Event arguments</param>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			// A dropdown button always renders as a toggle, whatever IsToggle was set to. This is
			// set after the base pre-render step has run.
			if(IsDropdownButton)
			{
				IsToggle = true;
			}
		}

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
		/// Overridden to render a Dropdown Button.
		/// </summary>
		/// <param name="writer"></param>
		protected override void RenderChildren(HtmlTextWriter writer)
		{
			// Render image element
			writer.WriteBeginTag("div");
			writer.WriteAttribute("class", "image");
			writer.Write(HtmlTextWriter.TagRightChar);
			// The non-breaking space entity keeps the image div from ever being empty.
			writer.Write("&#160;");
			writer.WriteEndTag("div");

			// Render text element
			writer.WriteBeginTag("div");
			writer.WriteAttribute("class", "text");
			writer.Write(HtmlTextWriter.TagRightChar);
			if (IsDropdownButton)
			{
				// The innertext span is written only for a non-empty Label, but the triangle span
				// below is written in every case.
				if (!String.IsNullOrEmpty(Label))
				{
					writer.WriteBeginTag("span");
					writer.WriteAttribute("class", "innertext");
					writer.Write(HtmlTextWriter.TagRightChar);
					writer.Write(Label ?? String.Empty);
					writer.WriteEndTag("span");
				}

				writer.WriteBeginTag("span");
				writer.WriteAttribute("class", "triangle timage");
				writer.Write(HtmlTextWriter.TagRightChar);
				writer.Write("&#160;");
				writer.WriteEndTag("span");
			}
			else
			{
				writer.Write(Label ?? String.Empty);
			}
        
			writer.WriteEndTag("div");
			writer.WriteLine();
        }

		protected override void AddParsedSubObject(Object obj)
		{
			// Parsed children are kept only when IsDropdownButton is already true at parse time.
			// For a regular button, every parsed child is dropped silently, including menu items.
			// Literal text between tags is ignored, and any other type throws.
			if (IsDropdownButton)
			{
				if (obj is RibbonContextMenuItem)
				{
					Controls.Add((RibbonContextMenuItem)obj);
				}
				else if (!(obj is LiteralControl))
				{
					throw new HttpException(string.Format("Unexpected child element '{0}', 'RibbonContextMenuItem' expected", obj.GetType().Name));
				}
			}
		}

		#endregion Overridden methods

		#region Public methods

		/// <summary>
		/// Generates context menus for the current ribbon element.
		/// </summary>
		/// <returns>Array of <see cref="RibbonContextMenuItem"/>s or <c>null</c>.</returns>
		public virtual RibbonContextMenuItem[] GetContextMenuItems()
		{
			ArrayList menuItems = new ArrayList();

			RibbonContextMenuItem contextMenuItem;
			if (IsDropdownButton)
			{
				contextMenuItem = new RibbonContextMenuItem();
				contextMenuItem.MenuType = ContextMenuItem.MenuItemType.SubMenu;
				contextMenuItem.Title = Title;
				contextMenuItem.Label = Label;
				// The "_CMI" suffix is applied to ID as it stands, so a null ID gives just "_CMI".
				contextMenuItem.ID = ID + "_CMI";

				menuItems.Add(contextMenuItem);

				foreach (Control childControl in Controls)
				{
					RibbonContextMenuItem subMenuItem = childControl as RibbonContextMenuItem;
					if (subMenuItem != null)
					{
						// The original child goes into SubMenus, and a clone goes into the flat
						// list. The clone's ID uses the 1-based count after adding. For example,
						// parent ID "Save" gives "Save_CMI", and its second child clone gets
						// "SUB_Save_CMI2".
						contextMenuItem.SubMenus.Add(subMenuItem);
						RibbonContextMenuItem cMenuItem = subMenuItem.Clone() as RibbonContextMenuItem;
						cMenuItem.ID = String.Format("SUB_{0}{1}", contextMenuItem.ID, contextMenuItem.SubMenus.Count);
						menuItems.Add(cMenuItem);
					}
				}
			}
			else
			{
				contextMenuItem = new RibbonContextMenuItem();
				contextMenuItem.MenuType = ContextMenuItem.MenuItemType.MenuItem;
				contextMenuItem.Label = Label;
				contextMenuItem.Title = Title;
				contextMenuItem.Command = CommandName;
				contextMenuItem.ID = ID + "_CMI";
				menuItems.Add(contextMenuItem);
			}
			// Never returns null. A regular button yields exactly one item.
			return menuItems.ToArray(typeof(RibbonContextMenuItem)) as RibbonContextMenuItem[];
		}

		#endregion Public methods
	}
}
