/*
 * Carries a named date value as a parameter criterion with the DateEquals operation. QueryBuilder
 * creates one named fh_user_date holding the current date as eight yyyyMMdd digits, which is
 * rendered into the query string through GetParameter.
 */
using System.Linq;
using Garletor.Web.Experience.Client.Proxies.Query;
using Tridion.SmartTarget.Utils;

namespace Tridion.SmartTarget.Query.Builder
{
    /// <summary>
    /// Used to supply the current date to Fredhopper to be used in date-aware criteria when determining if an Experiment is live.
    /// Based off the Experiment start and stop dates.
    /// </summary>
    public class UserDateCriteria : BaseCriteria, IParameterCriteria
    {
        /// <summary>
        /// Set by the constructor after Check.NotEmpty; the value goes through no such check and
        /// may be null.
        /// </summary>
        public override string Name { get; }

        public override CriteriaType Type => CriteriaType.UserDate;

        public override Operation Operation => Operation.DateEquals;

        public object Value => Values.FirstOrDefault();

        public UserDateCriteria(string name, string value)
        {
            Check.NotEmpty(name, nameof(name));
            Name = name;
            AddValue(value);
        }

        public string GetParameter()
        {
            return GetParameter(true);
        }

        public string GetParameter(bool urlEncode)
        {
            // Renders name=value, URL-encoding the value only when urlEncode is true. With
            // urlEncode false, a null value gives just "name=".
            return Name + "=" +
                   (urlEncode
                       ? ParamHelper.UrlEncode(Value?.ToString())
                       : (string) Value?.ToString());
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
            return obj.GetType() == GetType() && Equals((UserDateCriteria)obj);
        }

        protected bool Equals(UserDateCriteria other)
        {
            // Equal only when both the name and the value match.
            return string.Equals(Name, other.Name) && Equals(Value, other.Value);
        }

        public override int GetHashCode()
        {
            return Name?.GetHashCode() ?? (Value?.GetHashCode() ?? 0);
        }
    }
}
