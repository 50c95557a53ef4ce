/*
 * Forwards three configuration lookups to the static ConfigurationManager through an
 * IConfigurationManagerWrapper instance, so callers reach them via the interface.
 */
using System.Xml;

namespace Tridion.Web.UI.Core.Http
{
    /// <summary>
    /// A static wrapper around ConfigurationManager.
    /// </summary>
    internal class ConfigurationManagerWrapper : IConfigurationManagerWrapper
    {
        public XmlNode GetXmlNode(string xpath)
        {
            return ConfigurationManager.GetXmlNode(xpath);
        }

        public XmlNode GetEditorExtensionsXmlNode(string editor, string xpath)
        {
            // Returns a node from extensions declared by other editors whose target attribute
            // equals this editor name.
            return ConfigurationManager.GetEditorExtensionsXmlNode(editor, xpath);
        }

        public string GetEditorUrl(string editor)
        {
            return ConfigurationManager.GetEditorUrl(editor);
        }
    }
}
