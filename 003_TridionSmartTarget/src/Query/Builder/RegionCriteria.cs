/*
 * Scopes a query to one named region and renders it as an st_region parameter. Because equality is
 * by region value, QueryBuilder.RemoveCriteria can remove a region that was added elsewhere.
 */
using System.Linq;
using Garletor.Web.Experience.Client.Proxies.Query;
using Tridion.SmartTarget.Utils;

namespace Tridion.SmartTarget.Query.Builder
{
    /// <summary>
    /// Add Region criteria
    /// </summary>
    public class RegionCriteria : BaseCriteria, IScopeCriteria, IParameterCriteria
    {
        public override string Name => "st_region";

        public override CriteriaType Type => CriteriaType.Scope;

        /// <summary>
        /// The single region added by the constructor.
        /// </summary>
        public object Value => Values.FirstOrDefault();

        /// <summary>
        /// Create a criteria for a region
        /// </summary>
        /// <param name="region">region like one registered in an Experiment</param>
        public RegionCriteria(string region)
        {
            Check.NotEmpty(region, nameof(region));
            AddValue(region);
        }

        public string GetParameter()
        {
            return GetParameter(true);
        }

        public string GetParameter(bool urlEncode)
        {
            // Example: region "r" renders as "st_region=r"; with urlEncode true the value is
            // URL-encoded first.
            string value = urlEncode ? ParamHelper.UrlEncode(Value?.ToString()) : Value?.ToString();
            return Name + "=" + value;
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
            // Only the exact same runtime type can be equal, so a subclass holding the same region
            // compares unequal.
            return obj.GetType() == GetType() && Equals((RegionCriteria)obj);
        }

        protected bool Equals(RegionCriteria other)
        {
            return Equals(Value, other.Value);
        }

        public override int GetHashCode()
        {
            // Hashes the same Value that Equals compares, keeping the two consistent.
            return Value?.GetHashCode() ?? 0;
        }
    }
}
