/*
 * Builds a location filter for a page's position in a hierarchy rooted at a publication. The
 * constructor stores the publication, location and operator. It then computes the location string
 * and adds it as the only value, so Values reflects the state at construction. Negation is derived
 * from the operator rather than passed in.
 */
using System;
using Garletor.Web.Experience.Client.Proxies.Query;
using Tridion.SmartTarget.Utils;

namespace Tridion.SmartTarget.Query.Builder
{
    /// <summary>
    ///     Query criteria for FH Location custom metadata.
    ///     <para>FH Location is single value field that represents OU's hierarchy to which page belongs</para>
    /// </summary>
    public class HierarchicalLocationCriteria : BaseCriteria, ILocationCriteria
    {
        protected const string LOCATION_TEMPLATE = "/{0}categories<{{{1}_tcm_0_{2}_1{3}}}";

        protected readonly TcmUri _publicationUri;

        public override string Name
        {
            get { return "fh_location"; }
        }

        public override CriteriaType Type
        {
            get { return CriteriaType.Location; }
        }

        public override Operation Operation
        {
            get { return Operation.Contains; }
        }

        /// <summary>
        /// Every operator other than Contains negates the filter.
        /// </summary>
        public override bool Negate { get { return (!LocationOperator.Contains.Equals(_operator)); } }

        private readonly string _location;
        private readonly LocationOperator _operator;

        public HierarchicalLocationCriteria(TcmUri publicationUri, string location, LocationOperator locationOperator)
        {
            _publicationUri = publicationUri;
            _location = location;
            _operator = locationOperator;

            AddValue(GetLocation());
        }

        public string GetLocation(string universe)
        {
            var path = String.Empty;
            if (!String.IsNullOrWhiteSpace(_location))
            {
                // A blank or whitespace-only location is dropped, leaving only the publication
                // root.
                path = "/" + ParamHelper.EscapeUnicode(_location);
            }
            // For a publication with item id 5 and an escaped location X, this yields tcm_0-5-1/X.
            // With a blank location it yields tcm_0-5-1.
            return String.Format("tcm_0-{0}-1{1}", _publicationUri.ItemId, path);
        }

        public string GetLocation()
        {
            return GetLocation(String.Empty);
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

            return obj.GetType() == this.GetType() && Equals((HierarchicalLocationCriteria)obj);
        }

        protected bool Equals(HierarchicalLocationCriteria other)
        {
            // Equality compares the constructor inputs rather than the computed value string.
            return Equals(_publicationUri, other._publicationUri) && string.Equals(_location, other._location) && _operator == other._operator;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Fields are folded with the multiplier 397 inside unchecked, so overflow wraps
                // instead of throwing.
                int hashCode = (_publicationUri != null ? _publicationUri.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (_location != null ? _location.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (int)_operator;
                return hashCode;
            }
        }
    }
}
