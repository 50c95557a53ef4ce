using System.Web.UI;
using Tridion.Web.UI.Core.Controls;

namespace Tridion.Web.UI.Controls
{
    /// <summary>
    /// MessageCenter holds a list of Messages. 
    /// Add Message UserControls to this control.
    /// </summary>
    /// <example>Add one or more Message user controls to this control</example>
    [ControlResources("GARLETOR.Web.UI.Core.Controls.MessageCenter")]
    [ControlResourcesDependency(typeof(Popup), typeof(Button))]
    public class MessageCenter : TridionControl
    {
        /// <summary>
        /// Client class; subclasses such as ActiveMessageCenter override it.
        /// </summary>
        protected override string BaseClass { get { return "messagecenter"; } }
    }
}
