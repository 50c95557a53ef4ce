using System.Threading.Tasks;
using Tridion.ConnectorFramework.Contracts.Content;

namespace Tridion.ConnectorFramework.Contracts.Capabilities
{
    /// <summary>
    /// Defines an API to create multimedia entities.
    /// </summary>
    public interface ICreateMultimediaCapability : IEntityMutationCapability
    {
        /// <summary>
        /// Creates a new entity within the CMS.       
        /// </summary>
        /// <param name="entity">Contains information to create the entity. Must be a multimedia item.</param>      
        /// <param name="type">The entity type.</param>
        /// <param name="binary">The binary contents for the new multimedia item.</param>
        /// <param name="context">Call context</param>
        /// <returns>Identifier of the new entity</returns>
        Task<IEntityIdentity> UploadAndCreate(IMultimedia entity, string type, IBinary binary, IConnectorContext context = null);
    }
}
