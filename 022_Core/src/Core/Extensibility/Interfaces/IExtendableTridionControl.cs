using System.Collections.Generic;
using System.Xml;

namespace Tridion.Web.UI.Core.Extensibility.Interfaces
{
    /// <summary>
    /// Implement this interface in controls that are "Extendable".
    /// </summary>
    public interface IExtendableTridionControl
    {
        /// <summary>
        /// Create a control instance based on the definition in the contribution.
        /// </summary>
        /// <param name="definition">The definition of the UI contribution.</param>
        /// <returns>The control instance.</returns>
        IExtendedTridionControl CreateInstanceFromDefinition(XmlNode definition);

        /// <summary>
        /// Adds JS resources to the resources dictionary specific to this control; eg popup toolbars.
        /// </summary>
        /// <param name="editor">Name of the editor.</param>
        /// <param name="view">Name of the view.</param>
        /// <param name="resources">The resources dictionary.</param>
        void AddJsResources(string editor, string view, Dictionary<string, ICachedResource> resources);

        /// <summary>
        /// Adds the CSS resources to the resources dictionary specific to this control; eg popup toolbars.
        /// </summary>
        /// <param name="editor">Name of the editor.</param>
        /// <param name="view">Name of the view.</param>
        /// <param name="resources">The resources dictionary.</param>
        void AddCssResources(string editor, string view, Dictionary<string, ICachedResource> resources);
    }
}
