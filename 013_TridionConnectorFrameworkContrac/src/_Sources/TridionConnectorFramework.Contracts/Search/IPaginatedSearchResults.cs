/*
 * A paged entity list that also carries the individual search hits returned by Search.
 */
using System.Collections.Generic;
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Contracts.Search
{
    public interface IPaginatedSearchResults : IEntityPaginatedList
    {
        IEnumerable<ISearchResult> SearchResults { get; }
    }
}
