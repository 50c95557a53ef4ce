/*
 * Extension host around external user-control content. After its children are built, it asks the
 * extension manager for area extensions matching its ID and the page's type name. It orders them
 * by OrderPriority and appends each one whose Container is empty or equal to the ID of one of its
 * ancestors. RenderInBlock decides whether base.Render runs or only the children are written.
 * CreateInstanceFromDefinition builds extension areas from configuration XML, and the resource
 * hooks use the "extendedareas" category.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Globalization;

using System.Collections.Generic;
using Tridion.Web.UI.Core.Extensibility;
using Tridion.Web.UI.Core.Extensibility.Interfaces;
using Tridion.Web.UI.Extensions;
using System.Xml;
using System.Web.UI;

namespace Tridion.Web.UI.Controls
{
	public class ExtendableArea : ExternalUserControl, IExtendableTridionControl, IExtendedTridionControl
	{
		private bool _renderInBlock = true;

		public string Container { get; set; }

		public bool RenderInBlock
		{
			get { return this._renderInBlock; }
			set { this._renderInBlock = value;}
		}

		/// <summary>
		/// When RenderInBlock is false, base.Render is skipped and only the children are written.
		/// </summary>
		protected override void Render(HtmlTextWriter writer)
		{
			if (RenderInBlock)
			{
				base.Render(writer);
			}
			else
			{
                RenderChildren(writer);
			}
		}

		protected override void CreateChildControls()
		{
			// Base creation, which may load the external control, runs before extensions are
			// appended after the existing children.
			base.CreateChildControls();
			this.ApplyExtensions();
		}

		protected virtual void ApplyExtensions()
		{
			if (!DesignMode)
			{
				ExtensionContext context = new ExtensionContext(this, new System.Collections.Generic.Dictionary<string, object>());
				context.UserData.Add("forControl", ID);
				context.UserData.Add("forView", Page.GetType().Name);

				ExtensionInfo tabInfo = ExtensionManager.GetExtendableAreaExtensions(context);

                // "first" maps to double.MinValue and "last" to double.MaxValue (case-sensitive).
                // Numbers are parsed with the invariant culture, and unparsable or missing values
                // sort like "last". OrderBy is stable, so ties keep configuration order. Example:
                // "2", "first", "abc", "0.5" becomes first, 0.5, 2, abc.
                List<ExtensionEntryInfo> sortedControlsToAdd = tabInfo.ControlsToAdd.OrderBy(extensionInfo =>
                {
                    if (extensionInfo.OrderPriority == "first") { return double.MinValue; }
                    if (extensionInfo.OrderPriority == "last") { return double.MaxValue; }

                    double order;
                    if (!double.TryParse(extensionInfo.OrderPriority, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out order))
                    {
                        order = Double.MaxValue;
                    }

                    return order;
                }).ToList();

				sortedControlsToAdd.ForEach(extensionInfo =>
				{
                    Control parent = Parent;
                    // Every extension control supplied here must be an ExtendableArea, because of
                    // this cast.
                    ExtendableArea area = (ExtendableArea)extensionInfo.ExtensionControl;
					
					// If extension is configured with a container we will add the control only the specific container
					bool addExtension = true;
					// The search walks up from this area's Parent and stops at the first ancestor
					// whose ID equals Container. Example: Container "Toolbar" is added only when
					// some ancestor has ID "Toolbar", and is skipped everywhere else.
					if (!String.IsNullOrEmpty(area.Container))
					{
						addExtension = false;
                        while (parent != null)
						{
							if (area.Container.Equals(parent.ID))
							{
								addExtension = true;
								break;
							}
                            parent = parent.Parent;
						}
					}
					if (addExtension) { Controls.Add(extensionInfo.ExtensionControl); }
				});
			}
		}

		/// <summary>
		/// Creates a new instance of the <see cref="ExtendableArea"/> class using the provided extensibility configuration XmlNode. 
		/// </summary>
		/// <param name="definition">An existing configuration node.</param>
		/// <returns>A new instance of the <see cref="ExtendableArea"/> class based on the parameterd provided.</returns>
		public IExtendedTridionControl CreateInstanceFromDefinition(XmlNode definition)
		{
            string name = Tridion.Web.UI.Core.Utils.ResourceString(((XmlElement)definition).GetAttribute("name"));
			string assignid = ((XmlElement)definition).GetAttribute("assignid");
			XmlNode controlNode = definition.SelectSingleNode("ext:control", Tridion.Web.UI.Core.ConfigurationManager.NamespaceManager);
			// Definitions without ext:control produce null rather than an area.
			if (controlNode != null)
			{
				ExtendableArea area = new ExtendableArea();
				area.ID = assignid;
				area.ExternalControl = controlNode.InnerText.Trim();
				XmlNode renderInBlockNode = definition.SelectSingleNode("ext:renderinblock", Tridion.Web.UI.Core.ConfigurationManager.NamespaceManager);
				if (renderInBlockNode != null)
				{
					// Boolean.Parse accepts "true" or "false" in any case and throws on any other
					// text.
					area.RenderInBlock = Boolean.Parse(renderInBlockNode.InnerText.Trim());
				}

                // Only the first matching container node is used, and it must carry a "name"
                // attribute.
                XmlNode container = definition.SelectSingleNode(
                    "ext:apply/ext:view/ext:container", Tridion.Web.UI.Core.ConfigurationManager.NamespaceManager);
                if (container != null)
                {
                    area.Container = container.Attributes["name"].Value;
                }
				return area;
			}
			return null;
		}

        public void AddJsResources(string editor, string view, System.Collections.Generic.Dictionary<string, Core.ICachedResource> resources)
        {
            // Resources are keyed by editor, view and this area's ID, under the "extendedareas"
            // category.
            Core.ExtensibilityUtils.AddJsResources(editor, view, ID, "extendedareas", resources);
        }

        public void AddCssResources(string editor, string view, System.Collections.Generic.Dictionary<string, Core.ICachedResource> resources)
        {
            Core.ExtensibilityUtils.AddCssResources(editor, view, ID, "extendedareas", resources);
        }

        /// <summary>
        /// Holds whatever ExtensionInfo is assigned through SetExtensionInfo, and returns it from
        /// GetExtensionInfo.
        /// </summary>
        private ExtensionInfo _extensionInfo;

        public void SetExtensionInfo(ExtensionInfo extensionInfo)
        {
            _extensionInfo = extensionInfo;
        }

        public ExtensionInfo GetExtensionInfo()
        {
            return _extensionInfo;
        }

    }
}
