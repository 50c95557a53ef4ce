using System.Web.UI.WebControls;

namespace Tridion.Web.UI.Controls
{
	/// <summary>
	/// Base of the Tridion server controls. The extensibility core names it (ExtensionContext, ExtensionEntryInfo);
	/// the members its subclasses use come with the server controls (issue 7).
	/// </summary>
	public partial class TridionControl : WebControl
	{
	}
}
