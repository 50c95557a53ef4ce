/*
 * Builds QueryCriteria objects whose values are converted by DataTypeHelper, and adds them to a
 * list. When the list already contains an equal criteria, the new values are appended to that
 * entry instead of adding a second one.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Garletor.Web.Experience.Client.Proxies.Query;

namespace Garletor.Web.Experience.Client.Utils
{
    public class QueryParserHelper
    {
        private QueryParserHelper()
        {
        }

        /// <summary>
        /// Wraps one string value in a list and then proceeds like the list overload.
        /// </summary>
        public static void AddCriteriaToList(List<QueryCriteria> criteriaList, string key, string value, CriteriaType type, Operation operation, bool negated)
        {
            IList<string> values = new List<string> {value};
            var criteria = CreateCriteria(key, new List<string> {value}, type, operation, negated);
            DoAddCriteriaToList(criteriaList, criteria, values);
        }

        public static void AddCriteriaToList(
            List<QueryCriteria> criteriaList, string key, List<string> values, CriteriaType type, Operation operation,
            bool negated)
        {
            var criteria = CreateCriteria(key, values, type, operation, negated);
            DoAddCriteriaToList(criteriaList, criteria, values);
        }

        private static void DoAddCriteriaToList(ICollection<QueryCriteria> criteriaList, QueryCriteria criteria, IEnumerable<object> values)
        {
            // Contains relies on QueryCriteria's equality, so what counts as the same criteria is
            // decided there.
            if (!criteriaList.Contains(criteria))
            {
                criteriaList.Add(criteria);
            }
            else
            {
                var theCriteria = criteriaList.First(c => c == criteria);
                if (theCriteria != null)
                {
                    // The existing values are copied into a new list, and the merged list replaces
                    // the old Values reference rather than being changed in place.
                    IList newValues = new List<object>(theCriteria.Values);
                    foreach (var val in values)
                    {
                        newValues.Add(val);
                    }
                    theCriteria.Values = (List<object>)newValues;
                }
                else
                {
                    criteriaList.Add(criteria);
                }
            }
        }

        /// <summary>
        /// Each value goes through DataTypeHelper.DetectAndCastType, so "3" is stored as 3.0 (a
        /// double) and "red" stays a string.
        /// </summary>
        public static QueryCriteria CreateCriteria(string key, IList<string> values, CriteriaType type, Operation operation, bool negated)
        {
            return new QueryCriteria {
                Key = key,
                Negated = negated,
                Operation = operation,
                Type = type,
                Values = values.Select(DataTypeHelper.DetectAndCastType).ToList()
            };
        }
    }
}
