using System.Collections.Generic;
using Garletor.Web.Experience.Client.Proxies.Query;

namespace Garletor.Web.Experience.Client.Utils
{
    /// <summary>
    /// Helper class for creating a criteria list of FAS and custom parameters
    /// </summary>
    public class CriteriaHelper
    {
        /// <summary>
        /// These trigger keys get a dedicated criteria type. st_active_period always becomes
        /// CUSTOM_PARAMETER, whatever default the caller passes.
        /// </summary>
        const string PublicationScopeTriggerUrlparam = @"st_publication";
        const string RegionScopeTriggerUrlparam       = @"st_region";
        const string PageScopeTriggerUrlparam         = @"st_page";
        const string ActivePeriodTriggerUrlparam      = @"st_active_period";

        private CriteriaHelper()
        {
        }

        static CriteriaHelper()
        {
            Instance = new CriteriaHelper();
        }

        ///<summary>
        /// Gets the CriteriaHelper instance
        ///</summary>
        public static CriteriaHelper Instance { get; }

        /// <summary>
        /// Creates a criteria list of FAS and custom parameters
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="searchTerm"></param>
        /// <param name="triggers"></param>
        /// <param name="criteriaList"></param>
        /// <param name="queryAttributes"></param>
        /// <returns>The criteria list populated with fas and custom criteria</returns>
        public List<QueryCriteria> CreateCriteriaListAndQueryAttributes(string parameters, string searchTerm, string triggers, List<QueryCriteria> criteriaList, QueryAttributes queryAttributes)
        {
            //Parse fas and custom parameters
            QueryParser.Parse(parameters, criteriaList);

            //Search Term
            if (!string.IsNullOrEmpty(searchTerm))
            {
                // The search term serves as both the key and the single value.
                criteriaList.Add(QueryParserHelper.CreateCriteria(searchTerm, new List<string> { searchTerm }, CriteriaType.SEARCH_TERM, Operation.EQUALS, false));
            }

            if (!string.IsNullOrEmpty(triggers))
            {
                // The whole triggers string is passed as the fallback value for pairs that lack a
                // single '='.
                UpdateCriteriaListByTriggers(criteriaList, triggers, new List<string> { triggers }, CriteriaType.CUSTOM_PARAMETER, Operation.EQUALS, false);
            }

            //To be able to set the record count we need to check if the ""fh_view_size" custom parameter exists and retrieve it then remove it from the criteria list
            var criteria = criteriaList.Find(
                c => c.Key == FasParameter.ViewSize.Key);

            // Find and Remove act on the first fh_view_size entry only. It is removed so it is not
            // sent as a criterion.
            if (criteria != null)
            {
                criteriaList.Remove(criteria);
                if (criteria.Values.Count > 0)
                {
                    // The value was already cast by DataTypeHelper, so "20" arrives as double 20
                    // and ToString gives "20". Input like "2.5" or "abc" makes int.Parse throw
                    // FormatException.
                    queryAttributes.MaxSize = int.Parse(criteria.Values[0].ToString());
                }
            }

            return criteriaList;
        }

        ///<summary>
        ///Updates the criteria list and set the right type depending on certain key.
        ///This is only for template triggers.
        ///</summary>
        public void UpdateCriteriaListByTriggers(List<QueryCriteria> criteriaList, string key, IList<string> values, CriteriaType type, Operation operation, bool negated)
        {
            // Trigger criteria are added directly, without merging into existing criteria that
            // have the same key.
            var keyValuePairs = key.Split('&');
            foreach (var keyValuePair in keyValuePairs)
            {
                if (!string.IsNullOrEmpty(keyValuePair))
                {
                    var keyValue = keyValuePair.Split('=');
                    // Only a piece with exactly one '=' is split. With "st_page=12&foo", st_page
                    // becomes a PAGE criterion with value 12.0. "foo" gets the default type and
                    // the whole string "st_page=12&foo" as its value.
                    var thisKey = keyValue.Length == 2 ? keyValue[0] : keyValuePair;
                    criteriaList.Add(QueryParserHelper.CreateCriteria(thisKey, keyValue.Length == 2 ? new List<string>{ keyValue[1] } : values, GetType(thisKey,type), operation, negated));
                }
            }
        }

        private static CriteriaType GetType(string key, CriteriaType defaultType)
        {
            switch (key)
            {
                case PublicationScopeTriggerUrlparam:
                    return CriteriaType.PUBLICATION;
                case RegionScopeTriggerUrlparam:
                    return CriteriaType.REGION;
                case PageScopeTriggerUrlparam:
                    return CriteriaType.PAGE;
                case ActivePeriodTriggerUrlparam:
                    return CriteriaType.CUSTOM_PARAMETER;
                default:
                    return defaultType;
            }
        }
    }
}
