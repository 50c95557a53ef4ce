using System.Threading.Tasks;
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Contracts.Capabilities
{
    /// <summary>
    /// Defines an API to update entities.
    /// </summary>
    public interface IUpdateEntityCapability : IEntityMutationCapability
    {
        /// <summary>
        /// Updates the metadata of an entity.
        /// </summary>
        /// <param name="identity">Identifies the entity.</param>
        /// <param name="updatedFields">Desired metadata. You can pass partial entities to update only certain fields.</param>
        /// <param name="context">Call context.</param>
        /// <returns>Entity with updated fields.</returns>
        Task<IEntity> UpdateEntity(IEntityIdentity identity, IDynamicValueObject updatedFields, IConnectorContext context = null);
    }
}
