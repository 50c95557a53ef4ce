using System.Collections.Generic;
using Tridion.ConnectorFramework.Contracts;
using Tridion.ConnectorFramework.Contracts.Search;

namespace Tridion.ConnectorFramework.Connector.SDK.Search
{
	/// <summary>
	/// A value object for the search options of a search request.
	/// </summary>
	public class SearchOptions : ISearchOptions
	{
		///<inheritdoc/>
		public IEnumerable<IEntityIdentity> ContextIds
		{
			// There are no defaults. ContextIds and EntityTypes stay null and IncludeEntities
			// stays false until set.
			get;
			set;
		}

		///<inheritdoc/>
		public IEnumerable<string> EntityTypes
		{
			get;
			set;
		}

		///<inheritdoc/>
		public bool IncludeEntities
		{
			get;
			set;
		}
	}
}
