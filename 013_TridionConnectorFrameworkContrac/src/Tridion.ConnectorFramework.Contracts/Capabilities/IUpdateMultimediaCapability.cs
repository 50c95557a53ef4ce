using System.Threading.Tasks;
using Tridion.ConnectorFramework.Contracts.Content;
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Contracts.Capabilities
{
    /// <summary>
    /// Defines an API to update multimedia entities.
    /// </summary>
    public interface IUpdateMultimediaCapability : IEntityMutationCapability
    {
        /// <summary>
        /// Updates the metadata of an entity.
        /// </summary>
        /// <param name="identity">Identifies the entity.</param>
        /// <param name="updatedFields">Desired metadata. You can pass partial entities to update only certain fields.</param>
        /// <param name="binary">The binary upload content and metadata.</param>        
        /// <param name="context">Call context.</param>
        /// <returns>Entity with updated fields.</returns>
        Task<IMultimedia> UploadAndUpdate(IEntityIdentity identity, IDynamicValueObject updatedFields, IBinary binary, IConnectorContext context = null);
    }
}
