using System.Collections.Generic;

namespace Tridion.ConnectorFramework.Contracts.Search
{
    /// <summary>
    /// The options of a search request.
    /// </summary>
    public interface ISearchOptions
    {
        /// <summary>
        /// Gets the context ids in which the search should be performed. The collection of context ids should be treated as an OR logical operator. A searchable content item is identified by its context ids which could include the values for container and group.
        /// </summary>
        IEnumerable<IEntityIdentity> ContextIds { get; }

        /// <summary>
        /// Gets the entity types to consider in the search. If no entity type(s) are specified, the search should apply to the whole set of types that are defined by the connector as searchable.
        /// </summary>
        IEnumerable<string> EntityTypes { get; }

        /// <summary>
        /// Gets a flag indicating whether the associated entities should be included as part of search results. This is useful when the connector needs to perform additional lookups to retrieve the entity as part of out of the box search operations, and can greatly reduce the number of remote calls.
        /// </summary>
        bool IncludeEntities { get; }
    }
}
