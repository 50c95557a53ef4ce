using System.Threading.Tasks;

namespace Tridion.ConnectorFramework.Contracts.Capabilities
{
    /// <summary>
    /// Defines an API to delete entities.
    /// </summary>
    public interface IDeleteEntityCapability : IEntityMutationCapability
    {
        /// <summary>
        /// Deletes an entity and its children (if any). Usage Depends on the supporting CMS. 
        /// Entities that have been published before may be in a locked state (e.g. children of Structure Groups) and must either be unlocked first or will be automatically unlocked.
        /// </summary>
        /// <param name="identity">Entity to delete.</param>
        /// <param name="context">Call context.</param>
        /// <returns>Nothing.</returns>
        Task DeleteEntity(IEntityIdentity identity, IConnectorContext context = null);
    }
}
