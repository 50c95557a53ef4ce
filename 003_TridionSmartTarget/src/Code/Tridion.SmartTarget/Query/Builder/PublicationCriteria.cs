using Garletor.Web.Experience.Client.Proxies.Query;

using Tridion.SmartTarget.Utils;

namespace Tridion.SmartTarget.Query.Builder
{
    /// <summary>
    ///     Query criteria for setting publication context.
    ///     <para>This is used in cases where we are evaluating content for the publication that is different from the publication that is executing the page.</para>
    ///     <para>When this criteria is not defined, publication context will be automatically read from AmbientData</para>
    /// </summary>
    public class PublicationCriteria : BaseCriteria, IScopeCriteria, IParameterCriteria
    {
        public override string Name
        {
            get { return "st_publication"; }
        }

        public override CriteriaType Type
        {
            get { return CriteriaType.Publication; }
        }

        /// <summary>
        ///     Gets the actual single value of this filter. This assumes only one value has been defined for that filter.
        /// </summary>
        public object Value => _publicationUri;

        protected readonly TcmUri _publicationUri;

        public PublicationCriteria(TcmUri publicationUri)
        {
            Check.NotNull(publicationUri, "publicationUri");

            // Only the item type is checked here. Unlike page URIs, no lower bound is put on the
            // publication id.
            if (publicationUri.ItemType != (int)ItemType.Publication)
            {
                throw new SmartTargetException("'{0}' is not a valid Publication URI.", publicationUri);
            }

            _publicationUri = publicationUri;
            // Values holds the URI string, the same text that GetParameter sends.
            AddValue(_publicationUri.ToString());
        }

        public string GetParameter()
        {
            return GetParameter(true);
        }

        public string GetParameter(bool urlEncode)
        {
            // Unlike the page criteria, the full publication URI is sent, encoded only when
            // urlEncode is true.
            string pubUri = urlEncode ? ParamHelper.UrlEncode((string)_publicationUri) : (string)_publicationUri;
            // A null URI yields an empty string, not "st_publication=".
            if (!TcmUri.IsNullOrNullUri(_publicationUri))
            {
                return Name + "=" + pubUri;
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

            return obj.GetType() == this.GetType() && Equals((PublicationCriteria)obj);
        }

        protected bool Equals(PublicationCriteria other)
        {
            return _publicationUri == other._publicationUri;
        }

        public override int GetHashCode()
        {
            return (_publicationUri != null ? _publicationUri.GetHashCode() : 0);
        }
    }
}
