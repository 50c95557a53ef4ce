namespace Tridion.Web.UI.Core.Extensibility.Interfaces
{
    /// <summary>
    /// Implements the required methods for an extended Tridion UI control. This allows the page to retrieve the extension required definitions and access the page embedded file.
    /// </summary>
    public interface IExtendedTridionControl
    {
        /// <summary>
        /// Sets the extension info.
        /// </summary>
        /// <param name="extensionInfo">The extension info.</param>
        void SetExtensionInfo(ExtensionInfo extensionInfo);

        /// <summary>
        /// Gets the extension info.
        /// </summary>
        /// <returns></returns>
        ExtensionInfo GetExtensionInfo();
    }
}
