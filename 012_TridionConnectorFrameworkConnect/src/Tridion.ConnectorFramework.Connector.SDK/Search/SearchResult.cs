using Tridion.ConnectorFramework.Contracts;
using Tridion.ConnectorFramework.Contracts.Search;
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Connector.SDK.Search
{
	/// <summary>
	/// A value object representing a single result from a search request.
	/// </summary>
	public class SearchResult : ISearchResult
	{
		///<inheritdoc/>
		public IEntityIdentity EntityId { get; }

		/// <summary>
		/// The constructor for the value object, sets the mandatory properties for the Search Result.
		/// </summary>
		/// <param name="entityId">The entity identity of the search result.</param>
		/// <param name="title">The title of the search result.</param>
		public SearchResult(IEntityIdentity entityId, string title)
        {
            // EntityId is get-only, so only this constructor sets it. Neither argument is
            // null-checked. Match stays null and Score 0 until set.
            EntityId = entityId;
            Title = title;
        }

		///<inheritdoc/>
		public string Title
        {
            get;
            set;
        }

        ///<inheritdoc/>
		public string Match
		{
			get;
			set;
		}


		///<inheritdoc/>
		public float Score
        {
            get;
            set;
        }
    }
}
