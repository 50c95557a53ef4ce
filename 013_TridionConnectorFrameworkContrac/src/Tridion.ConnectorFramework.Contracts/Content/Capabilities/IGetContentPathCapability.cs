using System.Collections.Generic;
using System.Threading.Tasks;
using Tridion.ConnectorFramework.Contracts.Capabilities;

namespace Tridion.ConnectorFramework.Contracts.Content.Capabilities
{
    /// <summary>
    /// Defines an API to retrieve the parent hierarchy of an entity.
    /// </summary>
    public interface IGetContentPathCapability : IConnectorCapability
    {
        /// <summary>
        /// Gets the parent hierarchy of an entity.
        /// </summary>
        /// <param name="identity">Entity whose parent hierarchy will be retrieved.</param>
        /// <param name="context">Call context.</param>
        /// <returns>Parent hierarchy, ordered starting with the root up to the parent of the item itself.</returns>
        Task<IList<IEntity>> GetContentPath(IEntityIdentity identity, IConnectorContext context = null);
    }
}
