/*
 * Builds one attribute filter for a query and renders it as a path segment. Each constructor
 * checks its arguments, stores the name, the negation flag and an operator of one of three enum
 * types, converts the values with AttributeValueParser into the list held by BaseCriteria, and
 * then calls Validate, so an instance that fails those checks is never returned. GetLocation picks
 * one of three formatters by the runtime type of Operator, and the Operation property maps the
 * same operator onto the shared Operation enum. Equality and hashing cover the name, the values,
 * the bounds, the operator and the negation flag.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Garletor.Web.Experience.Client.Proxies.Query;
using Tridion.SmartTarget.Utils;

namespace Tridion.SmartTarget.Query.Builder
{
    public class AttributeCriteria : BaseCriteria, ILocationCriteria
    {
        /// <summary>
        /// The placeholders are the negation mark, the name, the operator symbol and the escaped
        /// value, so a non-negated LessThan on "age" with escaped value 30 renders as "/age&lt;30".
        /// </summary>
        private const string VALUE_TEMPLATE = "/{0}{1}{2}{3}";
        /// <summary>
        /// The doubled braces emit literal braces around the joined list, so Any on "tags" with
        /// escaped values a and b renders as "/tags&gt;{a;b}".
        /// </summary>
        private const string MULTI_VALUE_TEMPLATE = "/{0}{1}{2}{{{3}}}";
        /// <summary>
        /// The lower bound comes before the name: a negated range from 1 to 5 on "age" renders as
        /// "/!1&lt;age&lt;5".
        /// </summary>
        private const string RANGE_VALUE_TEMPLATE = "/{0}{1}<{2}<{3}";
        private const string NEGATE_CHARACTER = "!";

        public override string Name { get; }

        public override bool Negate { get; }

        /// <summary>
        /// LessThan and GreaterThanOrEquals map to their own values, and any other single-value
        /// operator maps to Equals. Any, AnyExclusive and AllExclusive keep their names, and any
        /// other multi-value operator maps to All. A range operator maps to Between. Any other enum
        /// type maps to Undefined.
        /// </summary>
        public override Operation Operation
        {
            get
            {
                if (Operator is SingleValueOperator)
                {
                    var s = (SingleValueOperator)Operator;
                    switch (s)
                    {
                        case SingleValueOperator.LessThan:
                            return Operation.LessThan;

                        case SingleValueOperator.GreaterThanOrEquals:
                            return Operation.GreaterThanOrEquals;

                        default:
                            return Operation.Equals;
                    }
                }
                if (Operator is MultiValueOperator)
                {
                    switch ((MultiValueOperator)Operator)
                    {
                        case MultiValueOperator.Any:
                            return Operation.Any;

                        case MultiValueOperator.AllExclusive:
                            return Operation.AllExclusive;

                        case MultiValueOperator.AnyExclusive:
                            return Operation.AnyExclusive;

                        default:
                            return Operation.All;
                    }
                }
                if (Operator is RangeOperator)
                {
                    return Operation.Between;
                }
                return Operation.Undefined;
            }
        }

        public override CriteriaType Type { get { return CriteriaType.Attribute; } }

        /// <summary>
        /// Only the range constructor sets this, so it is null for single-value and multi-value
        /// criteria, and Equals and GetHashCode still compare it.
        /// </summary>
        public object LowerBoundValue { get; }

        public object UpperBoundValue { get; }

        /// <summary>
        /// This is typed as System.Enum so it can hold a SingleValueOperator, MultiValueOperator or
        /// RangeOperator, and every branch in this class tests its runtime type.
        /// </summary>
        public System.Enum Operator { get; }

        /// <summary>
        ///     Create an Attribute Criteria for a single value comparison.
        /// </summary>
        /// <param name="name">Attribute Name</param>
        /// <param name="value">Attribute Value</param>
        /// <param name="singleValueOperator">Operator</param>
        /// <param name="negate">Negate comparison</param>
        public AttributeCriteria(string name, object value, SingleValueOperator singleValueOperator, bool negate)
        {
            Check.NotEmpty(name, "name");
            Check.NotNull(value, "value");
            Name = name;
            Negate = negate;
            Operator = singleValueOperator;
            AddValue(value);
            // Validate counts Values, so it must run after the value has been added.
            Validate();
        }

        /// <summary>
        ///     Create an Attribute Criteria for multi value comparison.
        /// </summary>
        /// <param name="name">Attribute Name</param>
        /// <param name="values">Attribute Values</param>
        /// <param name="multiValueOperator">Operator</param>
        /// <param name="negate">Negate comparison</param>
        public AttributeCriteria(string name, IEnumerable<object> values, MultiValueOperator multiValueOperator, bool negate)
        {
            Check.NotEmpty(name, "name");
            Check.NotNull(values, "values");
            Name = name;
            Negate = negate;
            Operator = multiValueOperator;
            // No minimum count is enforced here, so an empty list passes Validate and renders as
            // empty braces, for example "/tags>{}".
            AddValues(values);
            Validate();
        }

        /// <summary>
        ///     Create an Attribute Criteria for range value comparison.
        /// </summary>
        /// <param name="name">Attribute Name</param>
        /// <param name="lowerBound">Lower bound value</param>
        /// <param name="upperBound">Upper bound value</param>
        /// <param name="rangeValueOperator">Operator</param>
        /// <param name="negate">Negate comparison</param>
        public AttributeCriteria(string name, object lowerBound, object upperBound, RangeOperator rangeValueOperator, bool negate)
        {
            Check.NotEmpty(name, "name");
            Check.NotNull(lowerBound, "lowerBound");
            Check.NotNull(upperBound, "upperBound");
            Name = name;
            Negate = negate;
            Operator = rangeValueOperator;
            // The typed bounds are kept in their own properties for GetRangeValueLocation and are
            // also added as the two Values that Validate counts for Between.
            LowerBoundValue = AttributeValueParser.GetTypedValue(lowerBound);
            UpperBoundValue = AttributeValueParser.GetTypedValue(upperBound);
            AddValue(LowerBoundValue);
            AddValue(UpperBoundValue);
            Validate();
        }

        /// <summary>
        /// Each value is converted with AttributeValueParser before it is stored, and a null input
        /// is skipped, so Values can hold fewer entries than were passed.
        /// </summary>
        protected sealed override void AddValue(object value)
        {
            if (value == null) return;

            _values.Add(AttributeValueParser.GetTypedValue(value));
        }

        protected sealed override void AddValues(IEnumerable<object> values)
        {
            if (values == null) return;

            _values.AddRange(AttributeValueParser.GetTypedListValues(values));
        }

        /// <summary>
        /// The constructors only assign the three enum types tested here, so an instance built
        /// through them never reaches the null return.
        /// </summary>
        public string GetLocation(string universe)
        {
            if (Operator is SingleValueOperator)
            {
                return GetSingleValueLocation();
            }
            if (Operator is MultiValueOperator)
            {
                return GetMultiValueLocation();
            }
            if (Operator is RangeOperator)
            {
                return GetRangeValueLocation();
            }
            return null;
        }

        /// <summary>
        /// Passes an empty universe to the overload above.
        /// </summary>
        public string GetLocation()
        {
            return GetLocation(string.Empty);
        }

        /// <summary>
        /// Matches names case-insensitively with the invariant culture, so "AnyExclusive" gives
        /// MultiValueOperator.AnyExclusive. A null name gives Equals, and an unknown name throws
        /// ArgumentException. The result can be a LocationOperator, which the constructors do not
        /// accept.
        /// </summary>
        internal static System.Enum ParseOperator(string value)
        {
            if (value == null) return SingleValueOperator.Equals;
            if (value.Equals("equals", System.StringComparison.InvariantCultureIgnoreCase)) return SingleValueOperator.Equals;
            if (value.Equals("lessthan", System.StringComparison.InvariantCultureIgnoreCase)) return SingleValueOperator.LessThan;
            if (value.Equals("greaterthanorequals", System.StringComparison.InvariantCultureIgnoreCase)) return SingleValueOperator.GreaterThanOrEquals;
            if (value.Equals("between", System.StringComparison.InvariantCultureIgnoreCase)) return RangeOperator.Between;
            if (value.Equals("contains", System.StringComparison.InvariantCultureIgnoreCase)) return LocationOperator.Contains;
            if (value.Equals("any", System.StringComparison.InvariantCultureIgnoreCase)) return MultiValueOperator.Any;
            if (value.Equals("anyexclusive", System.StringComparison.InvariantCultureIgnoreCase)) return MultiValueOperator.AnyExclusive;
            if (value.Equals("all", System.StringComparison.InvariantCultureIgnoreCase)) return MultiValueOperator.All;
            if (value.Equals("allexclusive", System.StringComparison.InvariantCultureIgnoreCase)) return MultiValueOperator.AllExclusive;
            throw new System.ArgumentException(string.Format("Unable to parse operator '{0}' to a valid Single, Multi, Location or Range operator.", value));
        }

        private void Validate()
        {
            if (Operator is SingleValueOperator && Values.Count > 1)
            {
                throw new SmartTargetException(string.Format(
                    "Unable to create AttributeCriteria. More than one value was provided for 'single value' operator : '{0}'.", Operator));
            }

            // Equality on the boxed enum needs both the same type and the same value, so a
            // single-value or multi-value operator never matches Between here.
            if (RangeOperator.Between.Equals(Operator) && Values.Count != 2)
            {
                throw new SmartTargetException(string.Format(
                    "Unable to create AttributeCriteria. The 'Between' operator only supports 2 values, encountered {0} value(s).", Values.Count));
            }

            if (Operator is LocationOperator)
            {
                throw new SmartTargetException("Using Location operator isn't supported for AttributeCriteria.");
            }
        }

        private string GetSingleValueLocation()
        {
            // Indexing is safe because the single-value constructor always adds one entry for its
            // non-null value.
            var value = Values[0];
            // For the name "secondid", compared case-insensitively, the value is wrapped in braces
            // before escaping, so 7 becomes "{7}".
            var escapedValue = Name.Equals("secondid", System.StringComparison.InvariantCultureIgnoreCase)
                ? string.Format("{{{0}}}", value)
                : value.ToString();
            // Equals keeps "=", and GreaterThanOrEquals is written as ">", so an age of at least
            // 18 renders as "/age>18".
            var operators = "=";
            var singleValueOperator = (SingleValueOperator)Operator;
            switch (singleValueOperator)
            {
                case SingleValueOperator.LessThan:
                    operators = "<";
                    break;

                case SingleValueOperator.GreaterThanOrEquals:
                    operators = ">";
                    break;

                case SingleValueOperator.Equals:
                    break;
            }

            return string.Format(CultureInfo.InvariantCulture, VALUE_TEMPLATE, Negate ? NEGATE_CHARACTER : "", Name, operators,
                                 ParamHelper.EscapeAttributeValue(Name, escapedValue));
        }

        private string GetMultiValueLocation()
        {
            var values = "";
            var opr = "=";
            var list = new List<string>();
            foreach (var value in Values)
            {
                // Each value is turned into a string and escaped against the attribute name, and a
                // null entry passes null to the escaper.
                list.Add(ParamHelper.EscapeAttributeValue(Name, value?.ToString()));
            }

            var multiValueOperator = (MultiValueOperator)Operator;
            // Given escaped values a and b, All gives "/tags>{a,b}", AllExclusive gives
            // "/tags={a,b}", Any gives "/tags>{a;b}" and AnyExclusive gives "/tags<{a,b}". Only
            // Any joins the values with a semicolon.
            switch (multiValueOperator)
            {
                case MultiValueOperator.All:
                    opr = ">";
                    values = string.Join(",", list);
                    break;

                case MultiValueOperator.AllExclusive:
                    values = string.Join(",", list);
                    break;

                case MultiValueOperator.Any:
                    opr = ">";
                    values = string.Join(";", list);
                    break;

                case MultiValueOperator.AnyExclusive:
                    opr = "<";
                    values = string.Join(",", list);
                    break;
            }
            return string.Format(CultureInfo.InvariantCulture, MULTI_VALUE_TEMPLATE, Negate ? NEGATE_CHARACTER : "", Name, opr, values);
        }

        private string GetRangeValueLocation()
        {
            // The bounds are formatted with the invariant culture and are inserted without
            // ParamHelper escaping.
            return string.Format(CultureInfo.InvariantCulture, RANGE_VALUE_TEMPLATE, Negate ? NEGATE_CHARACTER : "", LowerBoundValue, Name,
                                 UpperBoundValue);
        }

        #region Overrides

        /// <summary>
        /// The runtime types must match exactly, so a subclass instance never equals an
        /// AttributeCriteria with the same data.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            return obj.GetType() == GetType() && Equals((AttributeCriteria)obj);
        }

        protected bool Equals(AttributeCriteria other)
        {
            //NOTE: using value equality and not reference for Values as k+v pairs are lost in a loop construct
            return string.Equals(Name, other.Name) && ListsAreEqual(Values, other.Values) && Equals(LowerBoundValue, other.LowerBoundValue) && Equals(UpperBoundValue, other.UpperBoundValue) && Equals(Operator, other.Operator) && Negate.Equals(other.Negate);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = (Name?.GetHashCode() ?? 0);
                // The value hashes are summed, so their order does not change the result. Equals
                // compares values in order, and equal sequences give equal sums, which keeps
                // hashing consistent with equality. The unchecked block lets the multiply by 397
                // wrap on overflow.
                hashCode = (hashCode * 397) ^ (Values?.Aggregate(0, (h, v) => h + (v?.GetHashCode() ?? 0)) ?? 0);
                hashCode = (hashCode * 397) ^ (LowerBoundValue?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (UpperBoundValue?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (Operator?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ Negate.GetHashCode();
                return hashCode;
            }
        }

        #endregion Overrides
    }
}
