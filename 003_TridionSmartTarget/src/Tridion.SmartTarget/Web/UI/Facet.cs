using System.Diagnostics.CodeAnalysis;
using System.Web.UI;

namespace Tridion.SmartTarget.Web.UI
{
    /// <summary>
    /// Indicates that the content of this control contains navigation elements.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix", Justification = "Facet is an alternative name for this control, Navigation would be redundant.")]
    public class Facet : Control
    {
        /// <summary>
        /// Optional; limit the scope to a specific category of navigation. Use this for example for n-Dimension taxonomy separation.
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Facet" /> class.
        /// </summary>
        public Facet()
        {
            // Starts empty rather than null, so code reading Category gets a string unless a page
            // sets it to null.
            Category = string.Empty;
        }
    }
}
