using Tridion.Web.UI.Core;
using Tridion.Web.UI.Core.Controls;

namespace Tridion.Web.UI.Controls
{
	/// <summary>
	/// DrilldownListIFrameCSS Control
	/// </summary>
	[Tridion.Web.UI.Core.Controls.ControlResources("GARLETOR.Web.UI.Core.Controls.DrilldownList.IFrameCSS")]
	public class DrilldownListIFrameCSS : ResourcesPage
	{

	}
}
