using System.Threading.Tasks;

namespace Tridion.ConnectorFramework.Contracts.Capabilities
{
    /// <summary>
    /// Defines an API to retrieve an entity.
    /// </summary>
    public interface IGetEntityCapability : IConnectorCapability
    {
        /// <summary>
        /// Retrieves the metadata for an entity.
        /// </summary>
        /// <param name="identity">Entity to retrieve.</param>
        /// <param name="context">Call context.</param>
        /// <returns>Entity metadata.</returns>
        Task<IEntity> GetEntity(IEntityIdentity identity, IConnectorContext context = null);
    }
}
