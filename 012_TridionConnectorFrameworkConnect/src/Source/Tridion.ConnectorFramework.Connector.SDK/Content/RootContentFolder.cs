/*
 * Builds the root content folder, whose identity is created from the namespace and locale ids
 * passed in.
 */
using Tridion.ConnectorFramework.Contracts;

namespace Tridion.ConnectorFramework.Connector.SDK.Content
{
    public class RootContentFolder : ContentFolderBase
    {
        public RootContentFolder(string namespaceId, string localeId)
        {
            Identity = RootEntity.CreateRootEntityIdentity(namespaceId, localeId);
        }
    }
}
