/*
 * Resolves the search text of a query from the Type and Value set in markup. Keyword returns Value
 * itself, Parameter looks Value up as a request field, and Referrer extracts terms from the query
 * of the referrer URL. Query reads the text through GetSearchValue when building criteria, and
 * SetSearchTerms may overwrite Type and Value beforehand.
 */
using System;
using System.Diagnostics;
using System.Web;
using System.Web.UI;

using Tridion.SmartTarget.Utils;

using Logger = Garletor.Web.Experience.Logging.Logger;

namespace Tridion.SmartTarget.Web.UI
{
    /// <summary>
    /// Represents a search action whose term(s) come from a fixed value, a request parameter or the referrer, depending on the type.
    /// e.g. <search type="Keyword" value="Manchester" />
    /// </summary>
    /// <example><search type="Parameter" value="q"/></example>
    /// <example><search type="Referrer"/></example>
    public class Search : Control
    {
        public string Type { get; set; }

        public string Value { get; set; }

        private SearchType? GetSearchType()
        {
            if (!string.IsNullOrWhiteSpace(Type))
            {
                SearchType searchType;

                // Parsing ignores case, so "keyword" and "Keyword" both match; an unparseable type
                // is logged and treated as missing.
                if (Enum.TryParse(Type, true, out searchType))
                {
                    return searchType;
                }

                Logger.Write(TraceEventType.Error, "The value '{0}' could not be parsed to a valid SearchType value.", Type);
            }
            
            return null;
        }

        internal string GetSearchValue()
        {
            SearchType? searchType = GetSearchType();
            // A missing or invalid Type throws rather than skipping the search.
            if (!searchType.HasValue)
            {
                throw new SmartTargetException(
                    "The Type attribute of the Search control is mandatory and it must be used. Please set it to one of the {0} enumeration values.", typeof(SearchType).Name);
            }

            switch (searchType.Value)
            {
                case SearchType.Keyword:
                    if (string.IsNullOrWhiteSpace(Value))
                    {
                        throw new SmartTargetException("The attribute 'Value' is required with search type set to 'Keyword'.");
                    }
                    return Value;
                case SearchType.Parameter:
                    if (string.IsNullOrEmpty(Value))
                    {
                        throw new SmartTargetException("The attribute 'Value' is required with search type set to 'Parameter'.");
                    }
                    return GetParameterValue(Value);
                case SearchType.Referrer:
                    if (!string.IsNullOrEmpty(Value))
                    {
                        Logger.Write(TraceEventType.Warning, "The 'Value' attribute is ignored with search type set to 'Referrer'.");
                    }
                    return GetReferrerValue();
            }

            // Reached only for a parsed value that matches no case, such as a numeric string that
            // Enum.TryParse accepts; no search criterion is then added.
            return null;
        }

        private static string GetParameterValue(string paramName)
        {
            Check.NotEmpty(paramName, "paramName");

            if (HttpContext.Current == null)
            {
                return null;
            }

            HttpRequest request = HttpContext.Current.Request;
            // The HttpRequest indexer already searches the query string, form, cookies and server
            // variables; the Form and QueryString lookups are used only when it returns null.
            return request[paramName] ?? request.Form[paramName] ?? request.QueryString[paramName];

        }

        private static string GetReferrerValue()
        {
            // Outside a request, both helpers return null, which adds no search criterion.
            if (HttpContext.Current == null)
            {
                return null;
            }

            HttpRequest request = HttpContext.Current.Request;
            if (request.UrlReferrer == null)
            {
                Logger.Write(TraceEventType.Verbose, "The referrer URL string is empty");
                return null;
            }
            return ParamHelper.ParseReferrerQuery(request.UrlReferrer.ToString());
        }
    }
}
