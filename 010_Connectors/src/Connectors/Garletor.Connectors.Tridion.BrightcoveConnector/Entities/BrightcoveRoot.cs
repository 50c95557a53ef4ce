using System;
using Tridion.ConnectorFramework.Connector.SDK;
using Tridion.ConnectorFramework.Connector.SDK.Content;

namespace Garletor.Connectors.Tridion.BrightcoveConnector.Entities
{
    /// <summary>
    /// The BrightcoveRoot class.
    /// </summary>
    public class BrightcoveRoot : RootContentFolder
    {
        /// <summary>
        /// The BrightcoveRoot constructor.
        /// </summary>
        /// <param name="namespaceId">The provided namespace id.</param>
        /// <param name="localeId">The provided locale id.</param>
        public BrightcoveRoot(string namespaceId, string localeId)
            : base(namespaceId, localeId)
        {
            // The icon is looked up by the file name "MountPoint.png" within this root's own
            // namespace, so it must be resolvable under that namespace id.
            this.Icon = new BinaryReference
            {
                NamespaceId = namespaceId,
                Id = "MountPoint.png",
                Type = "Icon"
            };
        }
    }
}
