using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Xml;

using Tridion.Web.UI.Core;
using Tridion.Web.UI.Core.Controls;
using Tridion.Web.UI.Core.Extensibility;
using Tridion.Web.UI.Core.Extensibility.Interfaces;

namespace Tridion.Web.UI.Controls
{
	/// <summary>
	/// Ribbon of RibbonPage children. Pages, groups and items live in the collection returned by
	/// the external control processor, and extensions from configuration are merged into it.
	/// </summary>
	[ControlResources("GARLETOR.Web.UI.Core.Controls.RibbonToolbar")]
	[ParseChildren(typeof(RibbonPage))]
	[ControlResourcesDependency(typeof(RibbonContextMenu))]
	public class RibbonToolbar : TabControl, IExtendableTridionControl, IExternalUserControl
	{
		/// <summary>
		/// Gets the class corresponding to this control type from CSS
		/// </summary>
		protected override string BaseClass
		{
			get
			{
				// Each flag adds one CSS class after the base class. With the defaults plus
				// IsMinimized set, the result ends in " ribbontoolbar minimized canchangemode
				// showcontextmenu".
				return base.BaseClass + " ribbontoolbar" + (IsMinimized ? " minimized" : string.Empty)
					+ (IsChangeable ? " canchangemode" : string.Empty)
					+ (IsTabsHidden ? " hiddentabs" : string.Empty)
					+ (IsShowButtonsInContextMenu ? " showcontextmenu" : string.Empty);
			}
		}

		/// <summary>
		/// Defaults to true, so the min/max block is rendered unless this is turned off.
		/// </summary>
		private bool _isChangeable = true;

		/// <summary>
		/// Indicates the state of the RibbonToolbar
		/// </summary>
		public bool IsMinimized
		{
			get
			{
				return _isMinimized;
			}
			set
			{
				_isMinimized = value;
			}
		}
		private bool _isMinimized = false;

		/// <summary>
		/// Determines if the user changes the RibbonToolbar state
		/// </summary>
		public bool IsChangeable
		{
			get
			{
				return _isChangeable;
			}
			set
			{
				_isChangeable = value;
			}
		}

		public bool IsTabsHidden
		{
			get
			{
				return _isTabsHidden;
			}
			set
			{
				_isTabsHidden = value;
			}
		}
		private bool _isTabsHidden = false;

		/// <summary>
		/// Enables or disables the visibility of the buttons in the context menu
		/// </summary>
		public bool IsShowButtonsInContextMenu
		{
			get
			{
				return _isShowButtonsInContextMenu;
			}
			set
			{
				_isShowButtonsInContextMenu = value;
			}
		}
		private bool _isShowButtonsInContextMenu = true;

		/// <summary>
		/// Represents the ID of the RibbonPage that will be set as active by default.
		/// </summary>
		public string ActivePage
		{
			get
			{
				// Child controls must exist before the collection is read, or the fallback below
				// finds no pages.
				EnsureChildControls();
				//if we have no page defined, activate the first one in the collection
				if (string.IsNullOrEmpty(_activePage))
				{
					// Falls back to the first child only when it is a RibbonPage. Otherwise an
					// unset value comes back as null or empty.
					ControlCollection controlCollection = GetControlCollection();
					if (controlCollection.Count > 0 && controlCollection[0] is RibbonPage)
					{
						return controlCollection[0].ID;
					}
				}
				return _activePage;
			}
			set { _activePage = value; }
		}

		/// <summary>
		/// Create a new instance.
		/// </summary>
		public RibbonToolbar()
		{
			// ExternalControl, SourceEditor, FindExternalControl and GetControlCollection all
			// delegate to this processor, so it must exist before any of them is used.
			_processor = new ExternalUserControlProcessor(this);
		}

		/// <summary>
		/// Finds a <see cref="T:System.Web.UI.Control"/> on a page or in other user interface (UI) type.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.Web.UI.Control"/>, which represents found control.
		/// </returns>
		/// <param name="id">The identifier for the control to be found. </param>
		public new Control FindControl(string id)
		{
			// This hides Control.FindControl rather than overriding it, so only calls made through
			// a RibbonToolbar reference take the external lookup.
			if (!string.IsNullOrEmpty(ExternalControl))
				return FindExternalControl(id);
			return base.FindControl(id);
		}

		/// <summary>
		/// Renders the children child controls into the specified <see cref="System.Web.UI.HtmlTextWriter" /> object,
		/// which writes the content to be rendered in the client
		/// </summary>
		/// <param name="writer">The <see cref="System.Web.UI.HtmlTextWriter" /> object reference used to render the content.</param>
		protected override void RenderChildren(HtmlTextWriter writer)
		{
			// The base writes the tab content first. The min/max and context-menu blocks follow,
			// and the context menu always comes last.
			base.RenderChildren(writer);

			if (IsChangeable)
			{
				writer.WriteBeginTag("div");
				writer.WriteAttribute("class", "minMaxBlock");
				writer.Write(HtmlTextWriter.TagRightChar);

				writer.WriteBeginTag("div");
				writer.WriteAttribute("class", "arrow");
				writer.Write(HtmlTextWriter.TagRightChar);
				writer.WriteBeginTag("div");
				writer.WriteAttribute("class", "image");
				writer.Write(HtmlTextWriter.TagRightChar);
				writer.WriteEndTag("div");
				writer.WriteEndTag("div");

				writer.WriteBeginTag("div");
				writer.WriteAttribute("class", "separator");
				writer.Write(HtmlTextWriter.TagRightChar);
				writer.WriteEndTag("div");

				writer.WriteEndTag("div");
			}

			if (IsShowButtonsInContextMenu)
			{
				writer.WriteBeginTag("div");
				writer.WriteAttribute("class", "showCMBlock");
				writer.Write(HtmlTextWriter.TagRightChar);
				writer.WriteBeginTag("div");
				writer.WriteAttribute("class", "separator");
				writer.Write(HtmlTextWriter.TagRightChar);
				writer.WriteEndTag("div");

				writer.WriteBeginTag("div");
				writer.WriteAttribute("class", "arrow");
				writer.Write(HtmlTextWriter.TagRightChar);
				writer.WriteBeginTag("div");
				writer.WriteAttribute("class", "image");
				writer.Write(HtmlTextWriter.TagRightChar);
				writer.WriteEndTag("div");
				writer.WriteEndTag("div");

				writer.WriteEndTag("div");
			}

			// The context menu markup is rendered whether or not IsShowButtonsInContextMenu is
			// set.
			GenerateContextMenu(writer);
		}

		/// <summary>
		/// Renders a toolbar switch bar
		/// </summary>
		/// <param name="writer">The <see cref="System.Web.UI.HtmlTextWriter" /> object reference used to render the content.</param>
		protected override void RenderSwitches(HtmlTextWriter writer)
		{
			writer.WriteBeginTag("div");
			writer.WriteAttribute("id", ID + "_switches");
			// This is a substring match, so any class name containing "stack" adds " stack-elem".
			writer.WriteAttribute("class", "head" + (ClassName.Contains("stack") ? " stack-elem" : string.Empty));
			writer.Write(HtmlTextWriter.TagRightChar); writer.WriteLine();
			// Two indent levels are opened in this method and both are closed before it returns.
			writer.Indent++;

			writer.WriteBeginTag("div");
			writer.WriteAttribute("id", "leftRuller");
			writer.Write(HtmlTextWriter.TagRightChar);
			writer.WriteBeginTag("div");
			writer.WriteAttribute("class", "image");
			writer.Write(HtmlTextWriter.TagRightChar);
			writer.WriteEndTag("div");
			writer.WriteEndTag("div");

			writer.WriteLine();

			//now write the switches
			writer.WriteBeginTag("div");
			writer.WriteAttribute("class", "switchescontainer");
			writer.Write(HtmlTextWriter.TagRightChar);
			writer.WriteLine();
			writer.Indent++;
			RenderSwitchesCollection(writer);
			writer.WriteEndTag("div");
			writer.WriteLine();

			writer.Indent--;

			writer.WriteBeginTag("div");
			writer.WriteAttribute("id", "rightRuller");
			writer.Write(HtmlTextWriter.TagRightChar);
			writer.WriteBeginTag("div");
			writer.WriteAttribute("class", "image");
			writer.Write(HtmlTextWriter.TagRightChar);
			writer.WriteEndTag("div");
			writer.WriteEndTag("div");

			writer.WriteLine();

			writer.WriteEndTag("div");
			writer.WriteLine();
			writer.Indent--;
		}

		/// <summary>
		/// Renders the the pages collection
		/// </summary>
		/// <param name="writer">The <see cref="System.Web.UI.HtmlTextWriter" /> object reference used to render the content</param>
		protected override void RenderPagesCollection(HtmlTextWriter writer)
		{
			ControlCollection controlCollection = GetControlCollection();
			// The foreach casts each child to RibbonPage, so any other child type throws
			// InvalidCastException here.
			foreach (RibbonPage control in controlCollection)
			{
				RenderPage(writer, control);
			}
		}

		/// <summary>
		/// Renders the switchers collection
		/// </summary>
		/// <param name="writer">The <see cref="System.Web.UI.HtmlTextWriter" /> object reference used to render the content.</param>
		protected override void RenderSwitchesCollection(HtmlTextWriter writer)
		{
			ControlCollection controlCollection = GetControlCollection();
			// Children that are not RibbonPage are passed through, and RenderSwitch writes nothing
			// for them.
			foreach (Control control in controlCollection)
			{
				RenderSwitch(control, writer);
			}
		}

		/// <summary>
		/// Renders a toolbar page
		/// </summary>
		/// <param name="writer">The <see cref="System.Web.UI.HtmlTextWriter" /> object reference used to render the content</param>
		/// <param name="control">The <see cref="TridionControl"/> object reference used to render the page</param>
		protected override void RenderPage(HtmlTextWriter writer, TridionControl control)
		{
			RibbonPage page = control as RibbonPage;
			if (page != null)
			{
				writer.WriteBeginTag("div");
				writer.WriteAttribute("id", page.ClientID);
				writer.WriteAttribute("class",
															 string.Format("{0}{1}{2}", page.ClassName, page.IsActive ? " selected" : string.Empty, page.IsHidden ? " hidden" : string.Empty));
				page.RenderPageAttributes(writer);
				writer.Write(HtmlTextWriter.TagRightChar);
				writer.WriteLine();
				writer.Indent++;
				page.RenderControl(new HtmlTextWriter(writer));
				writer.Indent--;
				writer.WriteLine();
				writer.WriteEndTag("div");
				writer.WriteLine();
			}
		}

		/// <summary>
		/// Renders a toolbar switch
		/// </summary>
		/// <param name="control">The <see cref="System.Web.UI.Control"/> object reference used to render the switch</param>
		/// <param name="writer">The <see cref="System.Web.UI.HtmlTextWriter" /> object reference used to render the content</param>
		protected override void RenderSwitch(Control control, HtmlTextWriter writer)
		{
			RibbonPage page = control as RibbonPage;
			if (page != null)
			{
				writer.WriteBeginTag("table");
				// The switch id is built from page.ID, while the page div uses ClientID. Inside a
				// naming container the two ids therefore differ.
				writer.WriteAttribute("id", page.ID + "_switch");
				writer.WriteAttribute("class", string.Format("{0}{1}{2}", ClassNameSwitch, page.IsActive ? " selected" : string.Empty, page.IsHidden ? " hidden" : string.Empty));
				writer.Write(HtmlTextWriter.TagRightChar);
				//generate table body
				writer.WriteFullBeginTag("tbody");
				//generate tr
				writer.WriteFullBeginTag("tr");
				//generate left border
				writer.WriteBeginTag("td");
				writer.WriteAttribute("class", "leftBG");
				writer.Write(HtmlTextWriter.TagRightChar);
				writer.WriteBeginTag("div");
				writer.WriteAttribute("class", "image");
				writer.Write(HtmlTextWriter.TagRightChar);
				writer.WriteEndTag("div");
				writer.WriteEndTag("td");
				//generate content
				writer.WriteBeginTag("td");
				writer.WriteAttribute("class", "tablabel");
				writer.Write(HtmlTextWriter.TagRightChar);
				// Only a null Label falls back to the ID. An empty Label renders an empty tab.
				writer.Write(page.Label ?? page.ID);
				writer.WriteEndTag("td");
				//generate right border
				writer.WriteBeginTag("td");
				writer.WriteAttribute("class", "rightBG");
				writer.Write(HtmlTextWriter.TagRightChar);
				writer.WriteBeginTag("div");
				writer.WriteAttribute("class", "image");
				writer.Write(HtmlTextWriter.TagRightChar);
				writer.WriteEndTag("div");
				writer.WriteEndTag("td");

				writer.WriteEndTag("tr");

				writer.WriteEndTag("tbody");

				writer.WriteEndTag("table");
			}
		}

		#region Extensibility
		/// <summary>
		/// Apply extensions that are defined in the config file
		/// </summary>
		protected override void ApplyExtensions()
		{
			// Order matters. External children are created first so the extensions can target
			// them. Pages go in before groups and groups before buttons, so later steps can find
			// containers added earlier. Removal runs last, so it also applies to controls just
			// added.
			if (!DesignMode)
			{
				//Create the children of remote controls
				CreateExternalChildControls();

				ExtensionContext context = new ExtensionContext(this, new Dictionary<string, object>());
				//add the control and view id that are used for this control extension
				context.UserData.Add("forControl", ID);
				// The view key is the page's type name in lower case.
				context.UserData.Add("forView", Page.GetType().Name.ToLower());

				ApplyPageExtensions(context);
				ApplyGroupExtensions(context);
				ApplyButtonExtensions(context);
				//Remove the controls for this view
				RemoveExtensions(context);
			}
		}

		/// <summary>
		/// Adds parsed RibbonPage objects and throws an exception for any other unexpected child element
		/// </summary>
		/// <param name="obj">The parsed object (a control).</param>
		protected override void AddParsedSubObject(object obj)
		{
			// Literal controls, such as whitespace between tags, are dropped silently. Any other
			// non-RibbonPage child stops parsing with an HttpException that names its type.
			if (obj is RibbonPage)
			{
				Controls.Add(obj as RibbonPage);
			}
			else if (!(obj is LiteralControl))
			{
				throw new HttpException(string.Format("Unexpected child element '{0}', 'RibbonPage' expected", obj.GetType().Name));
			}
		}
		#endregion

		#region Generate context menu
		/// <summary>
		/// Flattens the menu items of every page, group and item into one menu. A separator is
		/// placed before each group's items, except for the first group of the first page.
		/// </summary>
		private void GenerateContextMenu(HtmlTextWriter writer)
		{
			RibbonContextMenu contextMenu = new RibbonContextMenu();
			contextMenu.ID = ID + "_contextmenu";
			contextMenu.Class = "ribboncontextmenu";

			ControlCollection pages = GetControlCollection();
			for (int i = 0; i < pages.Count; i++)
			{
				// Every page child must be a RibbonGroup and every group child must implement
				// IRibbonItem. The direct casts throw otherwise.
				RibbonPage page = pages[i] as RibbonPage;
				string pageClassName = "pageid_" + page.ID;
				ControlCollection groups = page.GetControlCollection();
				for (int j = 0; j < groups.Count; j++)
				{
					ControlCollection groupItems = ((RibbonGroup)groups[j]).GetControlCollection();
					bool added = false;
					for (int k = 0; k < groupItems.Count; k++)
					{
						RibbonContextMenuItem[] contextMenuItems =
							((IRibbonItem)groupItems[k]).GetContextMenuItems();

						// A null array adds nothing. An empty array adds no separator and no
						// items.
						if (contextMenuItems != null)
						{
							if (contextMenuItems.Length > 0)
							{
								// This check is by position, so only the first group of the first
								// page skips the separator.
								if (!(i == 0 && j == 0))
								{
									if (!added)
									{
										RibbonContextMenuItem separator = new RibbonContextMenuItem();
										separator.MenuType = ContextMenuItem.MenuItemType.Separator;
										contextMenu.MenuItems.Add(separator);
										added = true;
									}
								}
							}

							foreach (RibbonContextMenuItem menu in contextMenuItems)
							{

								// Example: page "home" with item class "big" gives "pageid_home
								// big". The value is written back onto the item itself.
								string newClassName = (string.IsNullOrEmpty(menu.ItemClassName))
																				? pageClassName
																				: pageClassName + " " + menu.ItemClassName;
								menu.ItemClassName = newClassName;
								contextMenu.MenuItems.Add(menu);
							}
						}
					}
				}
			}

			contextMenu.RenderControl(writer);
		}
		#endregion Generate context menu

		#region Apply Extensions
		/// <summary>
		/// Each entry is inserted before the child whose ID equals InsertBeforeControlID, or
		/// appended when there is no match. Every child needs a non-null ID, because ID.CompareTo
		/// is called on it. Later entries see the ones inserted earlier.
		/// </summary>
		private void ApplyPageExtensions(ExtensionContext context)
		{
			ExtensionInfo extInfo = ExtensionManager.GetRibbonPageExtensions(context);

			ControlCollection controls = GetControlCollection();

			extInfo.ControlsToAdd.ForEach(delegate(ExtensionEntryInfo extensionInfo)
				{
					bool extensionAdded = false;
					for (int i = 0; i < controls.Count; i++)
					{
						if (controls[i].ID.CompareTo(extensionInfo.InsertBeforeControlID) == 0)
						{
							//Existing extended control - no ExtensionBaseControl, since we won't be masking existing UI
							controls.AddAt(i, extensionInfo.ExtensionControl);
							extensionAdded = true;
							break;
						}
					}

					if (!extensionAdded)
					{
						controls.Add(extensionInfo.ExtensionControl);
					}
				});
		}

		/// <summary>
		/// A missing page is created with ID and Label both set to InsertInPageID and appended at
		/// the end. A match that is not a RibbonPage yields null, so a second page with the same ID
		/// is appended.
		/// </summary>
		private void ApplyGroupExtensions(ExtensionContext context)
		{
			ExtensionInfo extInfo = ExtensionManager.GetRibbonGroupExtensions(context);

			ControlCollection controls = GetControlCollection();

			extInfo.ControlsToAdd.ForEach(delegate(ExtensionEntryInfo extensionInfo)
			{
				//Find the page with the right id
				RibbonPage page = null;
				int i;
				for (i = 0; i < controls.Count; i++)
				{
					if (controls[i].ID.CompareTo(extensionInfo.InsertInPageID) == 0)
					{
						page = controls[i] as RibbonPage;
						break;
					}
				}
				//If the page doesn't exist already create it
				if (page == null)
				{
					page = new RibbonPage();
					page.ID = page.Label = extensionInfo.InsertInPageID;
					controls.Add(page);
				}
				//Find the group with the right id
				ControlCollection pageControls = page.GetControlCollection();
				bool extensionAdded = false;
				for (i = 0; i < pageControls.Count; i++)
				{
					if (pageControls[i].ID.CompareTo(extensionInfo.InsertBeforeControlID) == 0)
					{
						pageControls.AddAt(i, extensionInfo.ExtensionControl);
						extensionAdded = true;
						break;
					}
				}

				if (!extensionAdded)
				{
					pageControls.Add(extensionInfo.ExtensionControl);
				}
			});
		}

		/// <summary>
		/// Page and group are resolved the same way. A missing group is created with ID and Label
		/// set to InsertInGroupID.
		/// </summary>
		private void ApplyButtonExtensions(ExtensionContext context)
		{
			ExtensionInfo extInfo = ExtensionManager.GetRibbonButtonExtensions(context);

			ControlCollection controls = GetControlCollection();

			extInfo.ControlsToAdd.ForEach(delegate(ExtensionEntryInfo extensionInfo)
			{
				//Find the page with the right id
				RibbonPage page = null;
				int i;
				for (i = 0; i < controls.Count; i++)
				{
					if (controls[i].ID.CompareTo(extensionInfo.InsertInPageID) == 0)
					{
						page = controls[i] as RibbonPage;
						break;
					}
				}
				//If the page doesn't exist already create it
				if (page == null)
				{
					page = new RibbonPage();
					page.ID = page.Label = extensionInfo.InsertInPageID;
					controls.Add(page);
				}
				//Find the group with the right id
				ControlCollection groupControls = page.GetControlCollection();
				RibbonGroup group = null;
				for (i = 0; i < groupControls.Count; i++)
				{
					if (groupControls[i].ID.CompareTo(extensionInfo.InsertInGroupID) == 0)
					{
						group = groupControls[i] as RibbonGroup;
						break;
					}
				}

				//If the group doesn't exist already create it
				if (group == null)
				{
					group = new RibbonGroup();
					group.ID = group.Label = extensionInfo.InsertInGroupID;
					groupControls.Add(group);
				}

				//Find the right place within the group
				ControlCollection actualGroup = group.GetControlCollection();
				bool extensionAdded = false;
				for (i = 0; i < actualGroup.Count; i++)
				{
					if (actualGroup[i].ID.CompareTo(extensionInfo.InsertBeforeControlID) == 0)
					{
						actualGroup.AddAt(i, extensionInfo.ExtensionControl);
						extensionAdded = true;
						break;
					}
				}

				if (!extensionAdded)
				{
					actualGroup.Add(extensionInfo.ExtensionControl);
				}
			});
		}

		/// <summary>
		/// The removal list is read from the page extension info. A match at any of the three
		/// levels removes that control together with its subtree. Lower levels are searched only
		/// under kept parents.
		/// </summary>
		private void RemoveExtensions(ExtensionContext context)
		{
			ExtensionInfo extInfo = ExtensionManager.GetRibbonPageExtensions(context);

			if (extInfo.ControlsToRemove.Count > 0)
			{
				ControlCollection controls = GetControlCollection();
				// Snapshots are iterated so that removing from the live collections does not
				// disturb the loops.
				Control[] removableControls = new Control[controls.Count];
				controls.CopyTo(removableControls, 0);

				Array.ForEach(removableControls, delegate(Control page)
				{
					if (extInfo.ControlsToRemove.Contains(page.ID))
					{
						controls.Remove(page);
					}
					else
					{
						// Every kept page and group must implement IExternalUserControl, or this
						// cast throws.
						IExternalUserControl extPage = (IExternalUserControl)page;
						ControlCollection pageControls = extPage.GetControlCollection();
						Control[] removablePageControls = new Control[pageControls.Count];
						pageControls.CopyTo(removablePageControls, 0);

						Array.ForEach(removablePageControls, delegate(Control group)
									{
										if (extInfo.ControlsToRemove.Contains(group.ID))
										{
											pageControls.Remove(group);
										}
										else
										{
											IExternalUserControl extGroup = (IExternalUserControl)group;
											ControlCollection groupControls = extGroup.GetControlCollection();
											Control[] removableControls2 = new Control[groupControls.Count];
											groupControls.CopyTo(removableControls2, 0);

											Array.ForEach(removableControls2, delegate(Control item)
															{
																if (extInfo.ControlsToRemove.Contains(item.ID))
																{
																	groupControls.Remove(item);
																}
															});
										}
									});
					}
				});
			}
		}

		#endregion

		#region IExtendableTridionControl implementation

		/// <summary>
		/// Creates a toolbar element as an instance of this class based on an extension definition from the configuration.
		/// </summary>
		/// <param name="definition">Defines the toolbar element</param>
		/// <returns>Instance extending IExtendedTridionControl</returns>
		public IExtendedTridionControl CreateInstanceFromDefinition(XmlNode definition)
		{
			// The definition must be an XmlElement. A missing "assignid" attribute yields an empty
			// string, not null.
			string label = Utils.ResourceString(((XmlElement)definition).GetAttribute("name"));
			string id = ((XmlElement)definition).GetAttribute("assignid");

			// The first match wins: ext:control makes a RibbonPage, then ext:group a RibbonGroup,
			// then ext:command a RibbonButton. If none is present the result is null.
			XmlNode labelControlNode = definition.SelectSingleNode("ext:control", ConfigurationManager.NamespaceManager);
			if (labelControlNode != null)
				{
					string label_control = labelControlNode.InnerText.Trim();
					// ext:pagetype is required with ext:control. Without it, InnerText on the null
					// node throws.
					string pageType = definition.SelectSingleNode("ext:pagetype", ConfigurationManager.NamespaceManager).InnerText.Trim();
					return new RibbonPage { ID = id, Label = label, ExternalControl = label_control, PageType = pageType };
				}

			XmlNode groupControlNode = definition.SelectSingleNode("ext:group", ConfigurationManager.NamespaceManager);
			if (groupControlNode != null)
				{
					string group_control = groupControlNode.InnerText.Trim();
					return new RibbonGroup { ID = id, Label = label, ExternalControl = group_control };
				}

			XmlNode commandNode = definition.SelectSingleNode("ext:command", ConfigurationManager.NamespaceManager);
			if (commandNode != null)
				{
					var rb = new RibbonButton();
					rb.ID = id;
					rb.Label = label;
					// ext:title is required for buttons in the same way.
					rb.Title = Utils.ResourceString(definition.SelectSingleNode("ext:title", ConfigurationManager.NamespaceManager).InnerText);
					rb.CommandName = definition.SelectSingleNode("ext:command", ConfigurationManager.NamespaceManager).InnerText.Trim();
					XmlNode isSmallNode = definition.SelectSingleNode("ext:issmallbutton", ConfigurationManager.NamespaceManager);
					if (isSmallNode != null)
					{
						// Boolean.Parse accepts "true" or "false" in any case. Any other text
						// throws FormatException.
						rb.IsSmallButton = Boolean.Parse(isSmallNode.InnerText.Trim());
					}
					return rb;
				}
				return null;

		}

		#endregion

		#region IExtendableTridionControl cached resources methods

		/// <summary>
		/// Adds all JS resources that belong to the control using a reference to the current cached resources dictionary and the context of the editor and view.
		/// The resources belonging to all toolbar buttons are added.
		/// </summary>
		/// <param name="editor">The name of the editor where extensions need to be resolved.</param>
		/// <param name="view">The name of the view where the extension need ot be resolved.</param>
		/// <param name="resources">Reference to the current dictionary of resources that contains the resources for this specific editor/view.</param>
		public override void AddJsResources(string editor, string view, Dictionary<string, ICachedResource> resources)
		{
			// Resources are looked up by this toolbar's ID under the "ribbontoolbars" group.
			ExtensibilityUtils.AddJsResources(editor, view, ID, "ribbontoolbars", resources);
		}

		/// <summary>
		/// Adds all CSS resources that belong to the control using a reference to the current cached resources dictionary and the context of the editor and view.
		/// The resources belonging to all toolbar buttons are added.
		/// </summary>
		/// <param name="editor">The name of the editor where extensions need to be resolved.</param>
		/// <param name="view">The name of the view where the extension need ot be resolved.</param>
		/// <param name="resources">Reference to the current dictionary of resources that contains the resources for this specific editor/view.</param>
		public override void AddCssResources(string editor, string view, Dictionary<string, ICachedResource> resources)
		{
			ExtensibilityUtils.AddCssResources(editor, view, ID, "ribbontoolbars", resources);
		}

		#endregion

		#region IExternalUserControl implementation

		public string ExternalControl
		{
			get { return _processor.ExternalControl; }
			set { _processor.ExternalControl = value; }
		}

		public string SourceEditor
		{
			get { return _processor.SourceEditor; }
			set { _processor.SourceEditor = value; }
		}

		public void CreateExternalChildControls()
		{
			// The processor populates the collection first. Non-RibbonPage children, such as
			// literals, are then dropped, and each page builds its own external children.
			_processor.CreateExternalChildControls();
			ControlCollection controls = GetControlCollection();
			//Create copy of the control collection to avoid
			//possible collisions in case of removal
			Control[] removableControls = new Control[controls.Count];
			controls.CopyTo(removableControls, 0);

			for (int i = 0; i < removableControls.Length; i++)
			{
				Control ctrl = removableControls[i];
				if (!(ctrl is RibbonPage))
				{
					controls.Remove(ctrl);
					continue;
				}

				RibbonPage page = (RibbonPage)ctrl as RibbonPage;
				page.CreateExternalChildControls();
			}
		}

		public Control FindExternalControl(string id)
		{
			return _processor.FindExternalControl(id);
		}

		public ControlCollection GetControlCollection()
		{
			return _processor.GetControlCollection();
		}

		private readonly ExternalUserControlProcessor _processor;

		#endregion
	}
}
