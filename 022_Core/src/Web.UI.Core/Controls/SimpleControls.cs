using Tridion.Web.UI.Core.Controls;

namespace Tridion.Web.UI.Controls
{
	/// <summary>
	/// A popup the client opens over the page (Date, MessageCenter).
	/// </summary>
	[ControlResources("GARLETOR.Web.UI.Core.Controls.Popup")]
	public class Popup : TridionControl
	{
		protected override string BaseClass
		{
			get { return "popup"; }
		}
	}

	/// <summary>
	/// The address bar of a drilldown list or title bar.
	/// </summary>
	[ControlResources("GARLETOR.Web.UI.Core.Controls.AddressBar")]
	public class AddressBar : TridionControl
	{
		protected override string BaseClass
		{
			get { return "addressbar"; }
		}
	}

	/// <summary>
	/// A list the client fills (used by Dropdown).
	/// </summary>
	[ControlResources("GARLETOR.Web.UI.Core.Controls.List")]
	public class List : TridionControl
	{
		protected override string BaseClass
		{
			get { return "list"; }
		}
	}

	/// <summary>
	/// Item types shown by the Titlebar (its "type T{n}" icon class).
	/// </summary>
	public enum TempItemType
	{
		None = 0,
		Publication = 1,
		Folder = 2,
		StructureGroup = 4,
		Schema = 8,
		Component = 16,
		ComponentTemplate = 32,
		Page = 64,
		PageTemplate = 128
	}
}
