namespace Tridion.SmartTarget.Query.Builder
{
    /// <summary>
    /// A criteria that scopes the query (to a Publication, Page or Region).
    /// </summary>
    public interface IScopeCriteria : ICriteria
    {
    }
}
