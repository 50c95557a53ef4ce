using Tridion.Web.UI.Core.Controls;

namespace Tridion.Web.UI.Controls
{
    /// <summary>
    /// ListIFrameCSS Control
    /// </summary>
    [Tridion.Web.UI.Core.Controls.ControlResources("GARLETOR.Web.UI.Core.Controls.List.IFrameCSS")]
    public class ListIFrameCSS : ResourcesPage
    {

    }
}
