using System.Collections.Generic;
using Tridion.ConnectorFramework.Contracts;
using Tridion.ConnectorFramework.Contracts.Search;

namespace Tridion.ConnectorFramework.Connector.SDK.Search
{
	/// <summary>
	/// A value object for a paginated search request results.
	/// </summary>
	public class PaginatedSearchResults : EntityPaginatedList, IPaginatedSearchResults
	{
		///<inheritdoc/>
		public IEnumerable<ISearchResult> SearchResults
		{
			// StartIndex, PageIndex and HasMoreItems are derived by the inherited
			// EntityPaginatedList logic.
			get;
			set;
		}
	}

}
