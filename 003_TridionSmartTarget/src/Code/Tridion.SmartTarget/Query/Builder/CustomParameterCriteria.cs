/*
 * Represents a named URL-parameter filter whose value or values are kept in the base value list.
 * GetParameter renders it as a name=value pair. Only the first stored value takes part in
 * rendering and in equality.
 */
using System.Collections.Generic;
using System.Linq;
using Garletor.Web.Experience.Client.Proxies.Query;
using Tridion.SmartTarget.Utils;

namespace Tridion.SmartTarget.Query.Builder
{
    public class CustomParameterCriteria : BaseCriteria, IParameterCriteria
    {
        public override string Name { get; }

        public override CriteriaType Type
        {
            get { return CriteriaType.UrlParameter; }
        }

        /// <summary>
        /// Gets the actual single value of this filter. This assumes only one value has been defined for that filter.
        /// </summary>
        public object Value
        {
            get { return Values.FirstOrDefault(); }
        }

        public CustomParameterCriteria(string name, string value)
        {
            // The name must not be empty because it becomes the left-hand side of the rendered
            // pair.
            Check.NotEmpty(name, "name");

            Name = name;
            AddValue(value);
        }

        public CustomParameterCriteria(string name, IEnumerable<object> values)
        {
            Check.NotEmpty(name, "name");

            Name = name;
            AddValues(values);
        }

        public string GetParameter()
        {
            return GetParameter(true);
        }

        public string GetParameter(bool urlEncode)
        {
            // Only the value is URL-encoded, never the name. With a null first value, the
            // unencoded form yields just name=.
            return Name + "=" + (urlEncode ? ParamHelper.UrlEncode(Value?.ToString()) : Value?.ToString());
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

            return obj.GetType() == this.GetType() && Equals((CustomParameterCriteria)obj);
        }

        protected bool Equals(CustomParameterCriteria other)
        {
            // Values after the first are ignored, so two criteria with the same name and first
            // value are equal even if their other values differ.
            return string.Equals(Name, other.Name) && Equals(Value, other.Value);
        }

        public override int GetHashCode()
        {
            return Name?.GetHashCode() ?? 0 ^ (Value?.GetHashCode() ?? 0);
        }
    }
}
