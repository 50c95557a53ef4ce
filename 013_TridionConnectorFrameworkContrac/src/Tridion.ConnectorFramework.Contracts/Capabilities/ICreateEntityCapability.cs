using System.Threading.Tasks;

namespace Tridion.ConnectorFramework.Contracts.Capabilities
{
    /// <summary>
    /// Defines an API to create entities.
    /// </summary>
    public interface ICreateEntityCapability : IEntityMutationCapability
    {
        /// <summary>
        /// Creates a new entity within the CMS.
        /// </summary>
        /// <param name="parentId">Identifier of the parent entity. Must be a container entity.</param>
        /// <param name="type">The entity type. E.g. Page, Media, Concept, Group.</param>
        /// <param name="entity">Contains information to create the entity. Its type must match the type parameter.</param>
        /// <param name="context">Call context</param>
        /// <returns>Identifier of the new entity.</returns>
        Task<IEntityIdentity> CreateEntity(IEntityIdentity parentId, string type, IEntity entity,
            IConnectorContext context = null);
    }
}
