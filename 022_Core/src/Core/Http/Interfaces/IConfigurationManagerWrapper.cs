using System.Xml;

namespace Tridion.Web.UI.Core.Http
{
    /// <summary>
    /// Interface for wrapping the WebConfigurationManager that is part of ASP.Net 2.0
    /// </summary>
    public interface IConfigurationManagerWrapper
    {
        /// <summary>
        /// This method retrieves a section of XML from the config.
        /// </summary>
        /// <param name="xpath">The xpath of the section to be retrieved from the config.</param>
        /// <returns>
        /// The configured section
        /// </returns>
        XmlNode GetXmlNode(string xpath);

        /// <summary>
        /// This method retrieves the extensions config for the specified editor.
        /// </summary>
        /// <param name="editor">The editor (eg. ComponentEditing).</param>
        /// <param name="xpath">The xpath of the section to be retrieved.</param>
        /// <returns>The appropriate section of the config.</returns>
        XmlNode GetEditorExtensionsXmlNode(string editor, string xpath);

        /// <summary>
        /// Retrieve the URL for the editor, if any is provided.
        /// </summary>
        /// <param name="editor">The editor string to retrieve.</param>
        /// <returns></returns>
        string GetEditorUrl(string editor);
    }
}
