using System;
using System.Linq;
using Garletor.Web.Experience.Client.Proxies.Query;
using Tridion.SmartTarget.Utils;

namespace Tridion.SmartTarget.Query.Builder
{
    /// <summary>
    /// Defines a query filter for a forced experiment date.
    /// <para>This is for debugging purposes. Otherwise, the experiment start and end date are ignored.</para>
    /// </summary>
    public class ExperimentDateCriteria : BaseCriteria, IParameterCriteria
    {
        public override string Name
        {
            // Resolves to "experiment_date".
            get { return "EXPERIMENT_DATE".ToLowerInvariant(); }
        }

        public override CriteriaType Type
        {
            get { return CriteriaType.ExperimentDate; }
        }

        /// <summary>
        /// Gets the actual single value of this filter. This assumes only one value has been defined for that filter.
        /// </summary>
        public object Value
        {
            get { return Values.FirstOrDefault(); }
        }

        public ExperimentDateCriteria(DateTimeOffset value)
        {
            // The date is stored as its formatted string. Value, the parameter and equality all
            // work on that text, not on the DateTimeOffset.
            AddValue(DateTimeConverters.DateToExtendedIso8601(value));
        }

        public string GetParameter()
        {
            return GetParameter(true);
        }

        public string GetParameter(bool urlEncode)
        {
            // Produces "experiment_date=" followed by the formatted date, URL-encoded when
            // urlEncode is true.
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

            return obj.GetType() == this.GetType() && Equals((ExperimentDateCriteria)obj);
        }

        protected bool Equals(ExperimentDateCriteria other)
        {
            // Name is constant, so in practice equality rests on the formatted date string alone.
            return string.Equals(Name, other.Name) && Equals(Value, other.Value);
        }

        public override int GetHashCode()
        {
            return Name?.GetHashCode() ?? 0 ^ (Value?.GetHashCode() ?? 0);
        }
    }
}
