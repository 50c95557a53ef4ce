using System.Diagnostics.CodeAnalysis;
using System.Web.UI;

namespace Tridion.SmartTarget.Web.UI
{
    /// <summary>
    /// Indicates that this control contains a linked component and template for display.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix", Justification = "Item is an alternative name for this control, NavigationLink would be redundant.")]
    public class Item : Control
    {
        /// <summary>
        /// The URI of the component to render.
        /// </summary>
        public string ComponentUri { get; set; }

        /// <summary>
        /// The URI of the template to use for rendering.
        /// </summary>
        public string TemplateUri { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Item" /> class.
        /// </summary>
        public Item()
        {
            // Both URIs start empty rather than null, so markup that omits either attribute still
            // leaves a string to read.
            ComponentUri = string.Empty;
            TemplateUri = string.Empty;
        }
    }
}
