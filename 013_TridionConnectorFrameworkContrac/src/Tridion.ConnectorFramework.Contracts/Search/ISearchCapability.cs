using System.Threading.Tasks;
using Tridion.ConnectorFramework.Contracts.Capabilities;

namespace Tridion.ConnectorFramework.Contracts.Search
{
    /// <summary>
    /// A capability provided by a CMS to perform full text searches.
    /// </summary>
    /// <remarks>A searchable content item has a title, searchable content and belongs to a set of contexts.</remarks>
    public interface ISearchCapability: IConnectorCapability
    {
        /// <summary>
        /// Returns the ids of all CMS items whose title or content match the given query.
        /// </summary>
        /// <param name="searchText">The text to search for.</param>
        /// <param name="options">The search options.</param>
        /// <param name="pagination">Used to retrieve results in pages</param>
        /// <param name="context">The call context.</param>
        Task<IPaginatedSearchResults> Search(string searchText, ISearchOptions options, IPaginationData pagination, IConnectorContext context = null);       
    }
}
