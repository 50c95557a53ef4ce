using System;
using System.Web;
using System.Web.UI;
using Tridion.Web.UI.Core.Controls;
using Tridion.Web.UI.Core.Extensibility;
using Tridion.Web.UI.Core.Extensibility.Interfaces;

namespace Tridion.Web.UI.Controls
{
	/// <summary>
	/// Control class for Tridion <see cref="RibbonGroup"/>.
	/// </summary>
	[ControlResources("GARLETOR.Web.UI.Core.Controls.RibbonGroup")]
    [ParseChildren(typeof(IRibbonItem))]
	public class RibbonGroup : ExternalUserControl, IExtendedTridionControl
	{
		#region Private properties

		private ExtensionInfo _extensionInfo;

		#endregion Private properties

		#region Public properties

		/// <summary>
		/// Base css class the RibbonGroup uses.
		/// </summary>
		protected override string BaseClass
		{
			get { return "ribbongroup"; }
		}

		/// <summary>
		/// Label of the ribbon group.
		/// </summary>
		public string Label { get; set; }

		#endregion Public properties

		#region Overridden methods

		/// <summary>
		/// Render the ribbon's children with support for a title.
		/// </summary>
		/// <param name="writer"></param>
		protected override void RenderChildren(HtmlTextWriter writer)
		{
			// Write markup for contents
			writer.WriteBeginTag("div");
			writer.WriteAttribute("class", "ribbongroupbody");
			writer.Write(HtmlTextWriter.TagRightChar);
			// The body is written before the label, so in markup the label div follows the items.
			base.RenderChildren(writer);
			writer.WriteEndTag("div");

			// Write markup for label
			writer.WriteBeginTag("div");
			writer.WriteAttribute("class", "ribbongrouplabel");
			writer.Write(HtmlTextWriter.TagRightChar);
			// A null Label writes nothing, but the label div is still rendered.
			writer.Write(Label);
			writer.WriteEndTag("div");
		}

		protected override void AddParsedSubObject(Object obj)
		{
			if (obj is IRibbonItem)
			{
				// The cast to TridionControl means an IRibbonItem that does not derive from it
				// throws InvalidCastException here, not the HttpException below.
				Controls.Add((TridionControl) obj);
			}
			else if (!(obj is LiteralControl))
			{
				throw new HttpException(string.Format("Unexpected child element '{0}', 'IRibbonItem' expected", obj.GetType().Name));
			}
		}

		#endregion Overridden methods

		#region Public methods

		/// <summary>
		/// Sets the extension information needed to position extensions.
		/// </summary>
		/// <param name="extensionInfo">Information about the extension location.</param>
		public void SetExtensionInfo(ExtensionInfo extensionInfo)
		{
			// May be null. GetExtensionInfo returns whatever was set last.
			_extensionInfo = extensionInfo;
		}

		/// <summary>
		/// Returns the extension information needed to position extensions.
		/// </summary>
		/// <returns>Information about the extension location, or <c>NULL</c> if not using an extension.</returns>
		public ExtensionInfo GetExtensionInfo()
		{
			return _extensionInfo;
		}

		/// <summary>
		/// Overridden to remove ClientControls that do not implement IRibbonItem before rendering.
		/// </summary>
		public override void CreateExternalChildControls()
		{
			// Filtering runs after the base call, so whatever that call leaves in the collection
			// is checked.
			base.CreateExternalChildControls();

			ControlCollection controls = GetControlCollection();
			for (int i = 0; i < controls.Count; i++)
			{
				if (!(controls[i] is IRibbonItem))
				{
					controls.Remove(controls[i]);
					// Stepping back rechecks the slot the removal shifted into. For [A, x, y, B],
					// removing x at 1 moves y to 1, and without the decrement y would be skipped.
					i--;
				}
			}
		}

		#endregion Public methods
	}
}
