/*
 * Declares a TridionControl subclass that adds no members, only its ControlResources attribute.
 */
using System.Web.UI;
using System.Collections;
using Tridion.Web.UI.Core;
using Tridion.Web.UI.Core.Controls;

namespace Tridion.Web.UI.Controls
{
    [ControlResources("GARLETOR.Web.UI.Core.Controls.Stack")]
    public class Stack : TridionControl
    {
    }
}
