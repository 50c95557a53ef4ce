using System.Collections.Generic;
using System.Threading.Tasks;

namespace Tridion.ConnectorFramework.Contracts.Capabilities
{
    /// <summary>
    /// Defines an API to retrieve multiple entities.
    /// </summary>
    public interface IGetEntitiesCapability : IConnectorCapability
    {
        /// <summary>
        /// Retrieves multiple entities.
        /// </summary>
        /// <param name="identities">Entities to retrieve.</param>
        /// <param name="context">Call context.</param>
        /// <returns>Entity collection</returns>
        Task<IEnumerable<IEntity>> GetEntities(IEnumerable<IEntityIdentity> identities, IConnectorContext context = null);
    }
}
