using System.Collections.Generic;
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Contracts
{
    /// <summary>
    /// The results of querying for entities.
    /// </summary>
    public interface IEntityPaginatedList : IValueObject
    {
        /// <summary>
        /// Total number of entities matching the filter.
        /// </summary>
        int TotalCount { get; }

        /// <summary>
        /// Number of entities returned by this call.
        /// </summary>
        int PageSize { get; }

        /// <summary>
        /// Zero-based position of the first entity in the resulting page.
        /// </summary>
        int StartIndex { get; }

        /// <summary>
        /// Indicates the page number.
        /// </summary>
        int PageIndex { get; }

        /// <summary>
        /// True if that there are more pages (the caller can query with startIndex += pageSize to get them).
        /// </summary>
        bool HasMoreItems { get; }

        /// <inheritdoc cref="IEntity"/>
        IEnumerable<IEntity> Entities { get; }
    }
}
