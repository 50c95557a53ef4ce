using System.Threading.Tasks;
using Tridion.ConnectorFramework.Contracts.Capabilities;

namespace Tridion.ConnectorFramework.Contracts.ContentManager.Capabilities
{
    /// <summary>
    /// Defines an API to create associations between content and an item on a CMS.
    /// </summary>
    public interface IAssociationCapability : IConnectorCapability
    {
        /// <summary>
        /// Creates an association.
        /// </summary>
        /// <param name="entityIdentity">Content to be associated.</param>
        /// <param name="tcmUri">Is the unique Id of the item within the CMS with the type of item being embedded in the URI</param>
        /// <param name="context">Call context.</param>
        /// <returns>Nothing.</returns>
        Task Associate(IEntityIdentity entityIdentity, string tcmUri, IConnectorContext context = null);
    }
}
