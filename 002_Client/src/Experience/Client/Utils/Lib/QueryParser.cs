/*
 * Turns a query string into criteria. Each decoded name is matched first against FasParameter,
 * then against XoParameter, and otherwise becomes a CUSTOM_PARAMETER. Every criteria is
 * non-negated and is added through QueryParserHelper.AddCriteriaToList, which merges values into
 * an existing entry the list considers equal.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Garletor.Web.Experience.Client.Proxies.Query;

namespace Garletor.Web.Experience.Client.Utils
{
    public static class QueryParser
    {
        /// <summary>
        /// A null string throws, while an empty string adds nothing. For example,
        /// "fh_location=x&amp;st_page=p1&amp;color=red" adds a HIERARCHICAL_LOCATION, a PAGE and a
        /// CUSTOM_PARAMETER criteria, all with EQUALS.
        /// </summary>
        public static void Parse(string queryString, List<QueryCriteria> criteriaList)
        {
            if (queryString == null)
                throw new ArgumentNullException("queryString", "Query string must not be null");

            var urlParams = UrlParametersToList(queryString);

            foreach (var param in urlParams)
            {
                var name = param.Key;
                var value = param.Value;
                var parameter = FasParameter.Parse(name);

                if (parameter != null)
                {
                    // special case, we only pass users to the query service that were active at the specified date
                    if (parameter == FasParameter.UserDate)
                        QueryParserHelper.AddCriteriaToList(criteriaList, parameter.Key, value, parameter.CriteriaType, Operation.IS_IN_SCHEDULE, false);
                    else
                        QueryParserHelper.AddCriteriaToList(criteriaList, parameter.Key, value, parameter.CriteriaType, Operation.EQUALS, false);
                }
                else
                {
                    // Reached only for names that are not FAS parameters. st_active_period is not
                    // registered in XoParameter, so here it falls through to CUSTOM_PARAMETER.
                    var xoParameter = XoParameter.Parse(name);

                    if (xoParameter != null)
                        QueryParserHelper.AddCriteriaToList(criteriaList, xoParameter.Key, value, xoParameter.CriteriaType, Operation.EQUALS, false);
                    else
                        QueryParserHelper.AddCriteriaToList(criteriaList, name, value, CriteriaType.CUSTOM_PARAMETER, Operation.EQUALS, false);
                }
            }
        }

        private static IList<Pair> UrlParametersToList(string queryString)
        {
            if (queryString == null)
                throw new ArgumentNullException("queryString", "Query string must not be null");

            var query = new List<Pair>();

            var items = queryString.Split('&');
            foreach (string item in items)
            {
                // Only the first '=' splits the item, so "a=b=c" gives key "a" and value "b=c". An
                // item with no '=', or one starting with '=', is skipped because charAt is then -1
                // or 0.
                int charAt = item.IndexOf('=');

                if (charAt > 0)
                {
                    // Key and value are URL-decoded separately, so "%20" and "+" both become
                    // spaces.
                    query.Add(
                        new Pair
                        {
                            Key = HttpUtility.UrlDecode(item.Substring(0, charAt)),
                            Value = HttpUtility.UrlDecode(item.Substring(charAt + 1))
                        }
                    );
                }
            }

            return query;
        }
    }

    /// <summary>
    /// One decoded name/value pair from the query string; duplicate keys stay as separate pairs.
    /// </summary>
    internal class Pair
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
