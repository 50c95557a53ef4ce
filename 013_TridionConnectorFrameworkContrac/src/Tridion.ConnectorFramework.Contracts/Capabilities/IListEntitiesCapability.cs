using System.Threading.Tasks;

namespace Tridion.ConnectorFramework.Contracts.Capabilities
{
    /// <summary>
    /// Defines an API for trees or lists. It navigates the CMS's structural hierarchy.
    /// </summary>
    public interface IListEntitiesCapability : IConnectorCapability
    {
        /// <summary>
        /// Retrieves the subtree or the entities in the parent entity container, filtered by the structure type selector.
        /// </summary>
        /// <param name="parentIdentity">Parent entity.</param>
        /// <param name="paginationData">Anticipated results.</param>
        /// <param name="structureTypeSelector">Filters the returned entities by structure type.</param>
        /// <param name="context">The call context.</param>
        /// <returns>List entities page.</returns>
        Task<IEntityPaginatedList> ListEntities(IEntityIdentity parentIdentity, IPaginationData paginationData, StructureTypeSelector structureTypeSelector = StructureTypeSelector.All,
            IConnectorContext context = null);
    }
}
