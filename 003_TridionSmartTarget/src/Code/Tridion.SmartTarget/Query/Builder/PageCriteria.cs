using Garletor.Web.Experience.Client.Proxies.Query;
using Tridion.SmartTarget.Utils;

namespace Tridion.SmartTarget.Query.Builder
{
    /// <summary>
    /// Query criteria for setting page context.
    /// <para>This is used in cases where we are evaluating content for the page that is different from the page where code is executing. For example, rendering of the page regions.</para>
    /// <para>When this criteria is not defined, page context will be automatically read from AmbientData</para>
    /// </summary>
    public class PageCriteria : BaseCriteria, IScopeCriteria, IParameterCriteria
    {
        public override string Name
        {
            get { return "st_page"; }
        }

        public override CriteriaType Type
        {
            get { return CriteriaType.Page; }
        }

        /// <summary>
        /// Gets the actual single value of this filter. This assumes only one value has been defined for that filter.
        /// </summary>
        public object Value => _pageUri;

        protected readonly TcmUri _pageUri;
        
        public PageCriteria(TcmUri pageUri)
        {
            Check.NotNull(pageUri, "pageUri");

            // Only page URIs whose publication id is at least 1 are accepted.
            if (pageUri.ItemType != (int)ItemType.Page || pageUri.PublicationId < 1)
            {
                throw new SmartTargetException("'{0}' is not a valid Page URI.", pageUri);
            }

            _pageUri = pageUri;
            // Values holds the full URI string, while GetParameter sends only the item id.
            AddValue(_pageUri?.ToString());
        }

        public string GetParameter()
        {
            return GetParameter(true);
        }

        /// <summary>
        /// urlEncode is ignored because only the numeric item id is sent. ItemId 42 gives
        /// "st_page=42".
        /// </summary>
        public string GetParameter(bool urlEncode)
        {
            // A null URI yields an empty string, not "st_page=".
            if (!TcmUri.IsNullOrNullUri(_pageUri))
            {
                return Name + "=" + _pageUri.ItemId;
            }

            return string.Empty;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            return obj.GetType() == this.GetType() && Equals((PageCriteria)obj);
        }

        protected bool Equals(PageCriteria other)
        {
            return _pageUri == other._pageUri;
        }

        public override int GetHashCode()
        {
            return (_pageUri != null ? _pageUri.GetHashCode() : 0);
        }
    }
}
