/*
 * Holds the value list for query criteria. Subclasses fill it through the overridable AddValue and
 * AddValues, callers read it through Values, and by default a criterion has the Equals operation
 * and no negation. ListsAreEqual supports subclass equality checks.
 */
using System.Collections.Generic;
using System.Linq;
using Garletor.Web.Experience.Client.Proxies.Query;

namespace Tridion.SmartTarget.Query.Builder
{
    public abstract class BaseCriteria : ICriteria
    {
        public abstract string Name { get; }

        public abstract CriteriaType Type { get; }

        public virtual Operation Operation { get { return Operation.Equals; } }

        public virtual bool Negate { get { return false; } }

        /// <summary>
        /// Returns the backing list itself, so values added later are visible through it.
        /// </summary>
        public virtual IReadOnlyList<object> Values { get { return _values; } }

        protected List<object> _values = new List<object>();

        protected BaseCriteria()
        {
        }

        /// <summary>
        /// A null value is skipped, and other values are stored as they are, without conversion.
        /// </summary>
        protected virtual void AddValue(object value)
        {
            if (value == null) return;

            _values.Add(value);
        }

        protected virtual void AddValues(IEnumerable<object> values)
        {
            if (values == null) return;

            _values.AddRange(values);
        }

        protected static bool ListsAreEqual<T>(IEnumerable<T> first, IEnumerable<T> second)
        {
            // Two references to the same list, or two nulls, count as equal, while one null does
            // not. Otherwise the elements are compared in order with their default equality.
            return ReferenceEquals(first, second) || (first != null && second != null && first.SequenceEqual(second));
        }
    }
}
