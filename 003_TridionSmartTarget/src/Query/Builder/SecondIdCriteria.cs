using System.Linq;
using Garletor.Web.Experience.Client.Proxies.Query;
using Tridion.ContentDelivery.AmbientData;
using Tridion.SmartTarget.Utils;

namespace Tridion.SmartTarget.Query.Builder
{
    /// <summary>
    /// Add criteria for a secondId
    /// </summary>
    public class SecondIdCriteria : BaseCriteria, IParameterCriteria
    {
        /// <summary>
        /// Matches the "fh_secondid" name that QueryBuilder.Parse maps to this criteria.
        /// </summary>
        public override string Name => "fh_secondid";

        public override CriteriaType Type => CriteriaType.SecondId;

        public object Value => Values.FirstOrDefault();

        /// <summary>
        /// Create a Criteria for a pre-prepared Second ID.
        /// </summary>
        /// <param name="secondId">Second ID (not Uri) for the item - check the Second ID box and save before using this method</param>
        public SecondIdCriteria(string secondId)
        {
            // An empty string passes this check; only null is rejected.
            Check.NotNull(secondId, nameof(secondId));
            AddValue(secondId);
        }

        /// <summary>
        /// Create a criteria for a content item with a template and URI.
        /// </summary>
        /// <param name="componentUri">The URI of the Component itself</param>
        /// <param name="templateUri">The Rendering URI of the Template</param>
        public SecondIdCriteria(TcmUri componentUri, TcmUri templateUri)
        {
            // The component URI must be a Component and the template URI a Component Template;
            // each check throws before any value is stored.
            Check.NotNull(componentUri, nameof(componentUri));
            Check.NotNull(templateUri, nameof(templateUri));
            Check.IsItemType(componentUri, nameof(componentUri), (int)ItemType.Component);
            Check.IsItemType(templateUri, nameof(templateUri), (int)ItemType.ComponentTemplate);
            // Both URIs are combined into one stored value, so Values always holds exactly one
            // entry.
            AddValue(ParamHelper.CombineUri((string)componentUri, (string)templateUri, true));
        }

        public string GetParameter()
        {
            return GetParameter(true);
        }

        public string GetParameter(bool urlEncode)
        {
            return Name + "=" + Value;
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
            return obj.GetType() == GetType() && Equals((SecondIdCriteria)obj);
        }

        protected bool Equals(SecondIdCriteria other)
        {
            // Two instances built from different inputs are equal when their stored values match.
            return Equals(Value, other.Value);
        }

        public override int GetHashCode()
        {
            return Value?.GetHashCode() ?? 0;
        }
    }
}
