/*
 * Carries the single free-text term of a query. QueryBuilder accepts at most one of these and
 * appends its GetSearchTerm fragment after all location fragments.
 */
using Garletor.Web.Experience.Client.Proxies.Query;
using Tridion.SmartTarget.Utils;

namespace Tridion.SmartTarget.Query.Builder
{
    public class SearchTermCriteria : BaseCriteria, ISearchCriteria
    {
        protected readonly string _searchTerm;

        public override string Name => "search";

        public override CriteriaType Type => CriteriaType.SingleValueSearch;

        public SearchTermCriteria(string searchTerm)
        {
            Check.NotNull(searchTerm, nameof(searchTerm));
            _searchTerm = searchTerm;
            AddValue(searchTerm);
        }

        public string GetSearchTerm()
        {
            // For a term t the result is "/$s=" followed by the URL-encoded t; HandleLocation
            // recognises the "$s=" marker when the string is parsed back.
            string unescaped = ParamHelper.UrlEncode(_searchTerm);
            return $"/$s={unescaped}";
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            return obj.GetType() == GetType() && Equals((SearchTermCriteria)obj);
        }

        protected bool Equals(SearchTermCriteria other)
        {
            // Equality and hash depend on the term alone, compared case-sensitively.
            return string.Equals(_searchTerm, other._searchTerm);
        }

        public override int GetHashCode()
        {
            return _searchTerm?.GetHashCode() ?? 0;
        }
    }
}
