/*
 * Builds a negatable category-containment location filter named fh_location, from either one
 * location or a list of them. The constructor used fixes the mode through _isMultiValue. The
 * single form keeps an escaped copy in _location and stores the raw text as its value. The list
 * form leaves _location null and stores the raw values. GetLocation picks the path from that flag,
 * and both paths fill LOCATION_TEMPLATE with an optional negation mark and the escaped content.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Garletor.Web.Experience.Client.Proxies.Query;
using Tridion.SmartTarget.Utils;

namespace Tridion.SmartTarget.Query.Builder
{
    public class CustomLocationCriteria : BaseCriteria, ILocationCriteria
    {
        /// <summary>
        /// The doubled braces are literal braces, so an escaped location X gives
        /// /!categories&lt;{X} when negated and /categories&lt;{X} when not.
        /// </summary>
        private const string LOCATION_TEMPLATE = "/{0}categories<{{{1}}}";
        private const string NEGATE_CHARACTER = "!";

        public override string Name
        {
            get { return "fh_location"; }
        }

        public override CriteriaType Type
        {
            get { return CriteriaType.CategoryCondition; }
        }

        public override Operation Operation
        {
            get { return Operation.Contains; }
        }

        public override bool Negate
        {
            get { return _negate; }
        }

        protected readonly string _location;
        protected readonly LocationOperator _operator;
        protected readonly bool _isMultiValue;

        protected readonly bool _negate;

        public CustomLocationCriteria(string location, LocationOperator locationOperator, bool negate)
        {
            Check.NotNull(location, "location");

            // Only the stored copy is escaped; AddValue below receives the raw location text.
            _location = ParamHelper.EscapeUnicode(location);
            _operator = locationOperator;
            _negate = negate;

            AddValue(location);
        }

        public CustomLocationCriteria(IEnumerable<string> locations, LocationOperator locationOperator, bool negate)
        {
            Check.NotNull(locations, "locations");

            // A null _location marks the list form, where GetMultiLocation reads Values instead.
            _location = null;
            _isMultiValue = true;
            _operator = locationOperator;
            _negate = negate;

            AddValues(locations);
        }


        public string GetLocation(string universe)
        {
            if (!_isMultiValue)
            {
                return GetSingleLocation();
            }

            return GetMultiLocation();
        }

        public string GetLocation()
        {
            return GetLocation(String.Empty);
        }

        protected string GetSingleLocation()
        {
            return String.Format(CultureInfo.InvariantCulture, LOCATION_TEMPLATE, _negate ? "!" : "", _location);
        }

        protected string GetMultiLocation()
        {
            // With no values there is nothing to filter on, so the result is null rather than an
            // empty category list.
            if (Values.Count < 1)
            {
                return null;
            }

            // Each value is escaped at call time and the results are joined with commas, so
            // escaped values X and Y give /categories<{X,Y}.
            IEnumerable<string> escapedValues = Values.Select(v => ParamHelper.EscapeUnicode(v != null ? v.ToString() : null));
            return String.Format(CultureInfo.InvariantCulture, LOCATION_TEMPLATE, _negate ? "!" : "", String.Join(",", escapedValues));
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
            // The runtime types must match exactly, so a subclass instance never equals a base
            // instance.
            return obj.GetType() == this.GetType() && Equals((CustomLocationCriteria)obj);
        }

        protected bool Equals(CustomLocationCriteria other)
        {
            return string.Equals(_location, other._location) && ListsAreEqual(Values, other.Values) && _operator == other._operator
                && _isMultiValue.Equals(other._isMultiValue) && _negate.Equals(other._negate);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = _location != null ? _location.GetHashCode() : 0;
                // Value hashes are summed, so their order does not change the hash. Unchecked lets
                // the sum and the 397 multiplications wrap on overflow.
                hashCode = (hashCode * 397) ^ ((Values != null) ? Values.Aggregate(0, (h, v) => h + (v != null ? v.GetHashCode() : 0)) : 0);
                hashCode = (hashCode * 397) ^ (int) _operator;
                hashCode = (hashCode * 397) ^ _isMultiValue.GetHashCode();
                hashCode = (hashCode * 397) ^ _negate.GetHashCode();
                return hashCode;
            }
        }
    }
}
