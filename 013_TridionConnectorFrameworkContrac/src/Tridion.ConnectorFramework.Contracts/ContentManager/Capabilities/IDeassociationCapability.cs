using System.Threading.Tasks;
using Tridion.ConnectorFramework.Contracts.Capabilities;

namespace Tridion.ConnectorFramework.Contracts.ContentManager.Capabilities
{
    /// <summary>
    /// Defines an API to create remove existing association between content and an item on a CMS.
    /// </summary>
    public interface IDeassociationCapability : IConnectorCapability
    {
        /// <summary>
        /// Removes an existing association.
        /// </summary>
        /// <param name="entityIdentity">Content to be removed.</param>
        /// <param name="tcmUri">Is the unique Id of the item within the CMS with the type of item being embedded in the URI</param>
        /// <param name="context">Call context.</param>
        /// <returns>Nothing.</returns>
        Task Deassociate(IEntityIdentity entityIdentity, string tcmUri, IConnectorContext context = null);
    }
}
