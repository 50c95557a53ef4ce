using System.Threading.Tasks;

namespace Tridion.ConnectorFramework.Contracts.Capabilities
{
    /// <summary>
    /// Defines an API to query entities from a CMS repository.
    /// </summary>
    public interface IQueryEntitiesCapability : IConnectorCapability
    {
        /// <summary>
        /// Performs a query against the CMS repository and retrieves all entities that match the criteria. For example, this may be all media items in a given folder containing .png images.
        /// </summary>
        /// <param name="filter">Contains the query's criteria.</param>
        /// <param name="paginationData">Retrieves pages of results.</param>
        /// <param name="context">Call context.</param>
        /// <returns>Entity collection</returns>
        Task<IEntityPaginatedList> QueryEntities(IEntityFilter filter, IPaginationData paginationData,
            IConnectorContext context = null);
    }
}
