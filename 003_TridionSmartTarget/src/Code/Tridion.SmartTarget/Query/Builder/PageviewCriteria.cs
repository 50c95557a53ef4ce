using System.Linq;
using Garletor.Web.Experience.Client.Proxies.Query;
using Tridion.SmartTarget.Utils;

namespace Tridion.SmartTarget.Query.Builder
{
    /// <summary>
    /// Defines a query filter for page views
    /// <para>This is required for web tracking, but can be also applied in case you want to store path information for campaigns</para>
    /// </summary>
    public class PageviewCriteria : BaseCriteria, IParameterCriteria
    {
        public override string Name
        {
            get { return "fh_pageview"; }
        }

        public override CriteriaType Type
        {
            get { return CriteriaType.WebTrackingPageView; }
        }

        /// <summary>
        /// Gets the actual single value of this filter. This assumes only one value has been defined for that filter.
        /// </summary>
        public object Value
        {
            get { return Values.FirstOrDefault(); }
        }

        protected readonly PageViewOperator _operator;

        public PageviewCriteria(PageViewOperator pageViewOperator)
        {
            _operator = pageViewOperator;
            // The value is the enum member's name in lower case. Renaming a member therefore
            // changes the query parameter.
            AddValue(_operator.ToString().ToLowerInvariant());
        }

        public string GetParameter()
        {
            return GetParameter(true);
        }

        public string GetParameter(bool urlEncode)
        {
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

            return obj.GetType() == this.GetType() && Equals((PageviewCriteria)obj);
        }

        protected bool Equals(PageviewCriteria other)
        {
            // Equality and hashing depend only on the operator, because the value is derived from
            // it.
            return _operator == other._operator;
        }

        public override int GetHashCode()
        {
            // The enum's underlying integer serves as the hash.
            return (int) _operator;
        }
    }
}
