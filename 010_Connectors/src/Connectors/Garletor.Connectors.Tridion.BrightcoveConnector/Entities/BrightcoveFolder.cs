using Tridion.ConnectorFramework.Connector.SDK;
using Tridion.ConnectorFramework.Connector.SDK.Attribute;
using Tridion.ConnectorFramework.Connector.SDK.Content;
using Tridion.ConnectorFramework.Contracts;

namespace Garletor.Connectors.Tridion.BrightcoveConnector.Entities
{
    /// <summary> 
    /// The Brightcove Folder class.
    /// </summary>
    [Schema(nameof(BrightcoveFolder), "Brightcove Folder")]
    public class BrightcoveFolder : ContentFolderBase
    {
        /// <summary>
        /// The BrightcoveFolder.
        /// </summary>
        public BrightcoveFolder()
        {
        }

        /// <summary>
        /// The BrightcoveFolder constructor.
        /// </summary>
        /// <param name="identity">The provided identity.</param>
        /// <param name="parentIdentity">The provided parent identity.</param>
        public BrightcoveFolder(IEntityIdentity identity, IEntityIdentity parentIdentity)
        {
            // The identity is stored as given; only the parent is adjusted below.
            this.Identity = identity;
            // A folder whose parent id equals its own id is hung under the root of the same
            // namespace and locale instead, so it is never its own parent. Only Id is compared,
            // and a null parentIdentity throws here.
            this.ParentIdentity = (parentIdentity.Id != identity.Id)
                                      ? parentIdentity
                                      : RootEntity.CreateRootEntityIdentity(identity.NamespaceId, identity.LocaleId);
        }
    }
}
