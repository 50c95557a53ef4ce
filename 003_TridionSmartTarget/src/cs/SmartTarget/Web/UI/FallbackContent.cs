using System.Web.UI;

namespace Tridion.SmartTarget.Web.UI
{
    /// <summary>
    /// Marker control with no behaviour of its own, for fallback markup.
    /// </summary>
    public class FallbackContent : Control
    { 
        // no additional functionality
    }
}
