namespace Tridion.Web.UI.Controls
{
    /// <summary>
    /// Dialog With Side Panel Control
    /// </summary>
    [Tridion.Web.UI.Core.Controls.ControlResources("GARLETOR.Web.UI.Core.Controls.DialogWithSidePanel")]

    public class DialogWithSidePanel : TridionControl
    {
        /// <summary>
        /// Emits no markup. The control is used only for the resources registered through its
        /// attribute.
        /// </summary>
        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            //nothing to render
        }
    }
}
