/*
 * A single search hit: the entity identity, its title, a match string and a float score.
 */
namespace Tridion.ConnectorFramework.Contracts.Search
{
    public interface ISearchResult
    {
        IEntityIdentity EntityId { get; }
        string Title { get;  }
        string Match { get; }
        float Score { get; }
    }
}
