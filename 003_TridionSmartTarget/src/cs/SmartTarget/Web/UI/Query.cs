/*
 * Drives one targeting query for a section of a page. At render time it builds criteria from its
 * own properties, the ambient triggers, a selected keyword, and its direct Search, Attribute and
 * Items children, then runs them with a timeout. It hands the result to its direct Promotions and
 * Items children before rendering them. SetSelectedKeyword and SetSearchTerms must be called
 * before rendering to take effect. Existing experiment cookies are loaded before the children are
 * bound, because Promotions filtering reads and updates them by ref, and new experiment cookies
 * are saved once the children have rendered.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Web.UI;
using Tridion.ContentDelivery.AmbientData;
using Tridion.SmartTarget.Analytics;
using Tridion.SmartTarget.Query;
using Tridion.SmartTarget.Query.Builder;
using Tridion.SmartTarget.Utils;
using IResultSet = Tridion.SmartTarget.Query.IResultSet;
using ResultSet = Tridion.SmartTarget.Query.ResultSet;

using Logger = Garletor.Web.Experience.Logging.Logger;

namespace Tridion.SmartTarget.Web.UI
{
    /// <remarks>
    /// Atttributes:
    /// - id:               Only required/used for Site Edit
    /// - publication:      mandatory
    /// - pageId:           optional (only required if page-specific SmartTarget content is requested)
    /// - timeout:          optional (defaults to query timeout setting in web.config)
    /// - siteEditTagName   optional (disables site edit on query if omitted)
    /// </remarks>
    public class Query : BaseSmartTargetControl
    {
        /// <summary>
        /// Created in the constructor and disposed in OnUnload, so it spans the control's life from
        /// construction to unload.
        /// </summary>
        private readonly Measurement _overallMeasurement;
        
        private string _keywordLocation;

        /// <summary>
        /// Defaults to ConfigurationUtility.QueryTimeout and is handed as-is to TimeoutQueryRunner.
        /// </summary>
        public string Timeout { get; set; }

        public string Publication { get; set; }

        public string PageId { get; set; }

        public string SiteEditTagName { get; set; }

        /// <summary>
        /// Indicates whether to allow duplicates within the query.
        /// This being true/false will override the AllowDuplicates setting from the configuration
        /// </summary>
        public bool? AllowDuplicates { get; set; }

        /// <summary>
        /// These are fields rather than properties because Promotions passes them by ref to
        /// ResultSet.FilterPromotions, and C# allows that only for fields and locals.
        /// </summary>
        internal ExperimentCookies ExistingExperimentCookies = new ExperimentCookies();
        internal ExperimentCookies NewExperimentCookies = new ExperimentCookies();

        /// <summary>
        /// Constructor
        /// </summary>
        public Query()
        {
            _overallMeasurement = new Measurement("Query.Overall");

            Timeout = ConfigurationUtility.QueryTimeout;
        }

        protected override void OnUnload(EventArgs e)
        {
            _overallMeasurement.Dispose();
            base.OnUnload(e);
        }

        public bool SetSelectedKeyword(string keywordUri)
        {
            Check.NotEmpty(keywordUri, "keywordUri");

            // Malformed URIs are rejected first; the next check rejects any URI that is not a
            // keyword or whose publication id is below 1.
            if (!TcmUri.IsValid(keywordUri))
            {
                throw new ArgumentException(
                    string.Format(CultureInfo.InvariantCulture, "'{0}' is not a valid Keyword URI.", keywordUri),
                    "keywordUri");
            }

            TcmUri uri = new TcmUri(keywordUri);
            if (uri.ItemType != (int)TcmUri.UriTypeEnum.Keyword ||
                uri.PublicationId < 1)
            {
                throw new ArgumentException(
                    string.Format(CultureInfo.InvariantCulture, "'{0}' is not a valid Keyword URI.", keywordUri),
                    "keywordUri");
            }

            // AddLocation reads the stored location during rendering; the method returns true only
            // when a non-blank location was found.
            _keywordLocation = ParamHelper.GetLocationFromKeyword(uri);
            return !string.IsNullOrWhiteSpace(_keywordLocation);
        }

        /// <summary>
        /// Sets the search terms on the contained Search control.
        /// </summary>
        /// <param name="searchTerms">
        /// Search terms with which to perform the search.
        /// </param>
        /// <returns>
        /// True if the search terms are set; false otherwise.
        /// </returns>
        public bool SetSearchTerms(string searchTerms)
        {
            Check.NotNull(searchTerms, "searchTerms");

            // Only the first direct Search child is used, matching AddSearchTerms.
            Search searchControl = Controls.OfType<Search>().FirstOrDefault();
            if (searchControl != null)
            {
                searchControl.Type = SearchType.Keyword.ToString();
                // Forces the Keyword type; an empty or blank term then makes GetSearchValue throw
                // at render time.
                searchControl.Value = searchTerms;
                return true;
            }
            return false;
        }

        private bool GetAllowDuplicates()
        {
            // An explicit true or false on the control wins; null falls back to
            // ConfigurationUtility.DefaultAllowDuplicates.
            return AllowDuplicates ?? ConfigurationUtility.DefaultAllowDuplicates;
        }

        public override void RenderControl(HtmlTextWriter writer)
        {
            using (new Measurement())
            {
                // Checked before the query runs, because AddLocation builds a TcmUri from
                // Publication without testing it.
                if (string.IsNullOrWhiteSpace(Publication))
                {
                    throw new SmartTargetException("Publication attribute is mandatory");
                }

                // The query runs at render time, so everything set on the control or its children
                // before rendering is included.
                ResultSet results = (ResultSet)ExecuteQuery();

                // Must be loaded before DataBindResults, where Promotions filtering reads it by
                // ref.
                ExistingExperimentCookies = CookieProcessor.GetExperimentCookies(Page.Request);

                var regions = results.Promotions.SelectMany(p => p.Regions);

                Logger.Write(TraceEventType.Verbose, "ResultSet contains {0} promotions ({1}), binding...",
                        results.Promotions.Count, string.Join(",", regions));

                DataBindResults(results);

                using (new Measurement("Query.RenderChildren"))
                {
                    RenderChildren(writer);
                }

                // Saved after the children render, once every Promotions child has been able to
                // add new experiment cookies.
                CookieProcessor.SaveExperimentCookies(Page.Response, writer, NewExperimentCookies);
            }
        }

        internal IResultSet ExecuteQuery()
        {
            QueryBuilder builder;
            IResultSet results;

            using (new Measurement())
            {
                builder = new QueryBuilder();
                BuildQuery(builder);
                
                var runner = new TimeoutQueryRunner(Timeout);
                results = runner.ExecuteQuery(builder);

                // A null result becomes ResultSet.Empty, so callers can read Promotions and Items
                // without null checks.
                results = results ?? ResultSet.Empty;
            }

            return results;
        }

        private void BuildQuery(QueryBuilder builder)
        {
            AddPublication(builder);
            AddPage(builder);
            AddRegions(builder);
            AddTriggers(builder);
            AddLocation(builder);
            AddSearchTerms(builder);
            AddAttributes(builder);
            SetPagingProperties(builder);
        }

        private void AddPublication(QueryBuilder builder)
        {
            if (!string.IsNullOrWhiteSpace(Publication))
            {
                var pubCriteria = new PublicationCriteria(new TcmUri(Publication));
                builder.AddCriteria(pubCriteria);
            }
        }

        private void AddPage(QueryBuilder builder)
        {
            if (!string.IsNullOrWhiteSpace(PageId))
            {
                var pageUri = new TcmUri(PageId);
                var pageCriteria = new PageCriteria(pageUri);
                builder.AddCriteria(pageCriteria);
            }
        }

        private void AddRegions(QueryBuilder builder)
        {
            // Only direct children are scanned, so a Promotions nested inside another control adds
            // no region criterion; blank regions are skipped.
            IEnumerable<Promotions> containedRegions = this.Controls.OfType<Promotions>();
            foreach (Promotions containedRegion in containedRegions)
            {
                if (!string.IsNullOrWhiteSpace(containedRegion.Region))
                {
                    var regionCriteria = new RegionCriteria(containedRegion.Region);
                    builder.AddCriteria(regionCriteria);
                }
            }
        }

        private void AddTriggers(QueryBuilder builder)
        {
            // Each ambient trigger key becomes one custom parameter criterion carrying all of its
            // values.
            IDictionary<string, List<string>> triggers = AmbientDataHelper.GetTriggers();
            
            foreach (string key in triggers.Keys)
            {
                builder.AddCriteria(new CustomParameterCriteria(key, triggers[key]));
            }
        }

        private void AddLocation(QueryBuilder builder)
        {
            var keywords = new List<string>();

            if (!string.IsNullOrWhiteSpace(_keywordLocation))
            {
                Logger.Write(TraceEventType.Verbose, string.Format("Found Keyword location: {0}", _keywordLocation));
                keywords.Add(_keywordLocation);
            }

            // Example: Publication "P" with keyword location "K" gives "P/K" before escaping; if
            // the location is "P", the test below finds "P/" equal to "P/" and leaves it without a
            // prefix.
            string publication = !string.IsNullOrWhiteSpace(Publication) ? Publication + "/" : string.Empty;

            for (int i = 0; i < keywords.Count; i++)
            {
                bool append = !publication.Equals(keywords[i] + "/");
                keywords[i] = ParamHelper.Escape(append ? publication + keywords[i] : keywords[i]);
            }

            // A location criterion is added even when no keyword was selected, with an empty
            // location string.
            var locationHierarchy = new HierarchicalLocationCriteria(new TcmUri(Publication), string.Join("/", keywords), LocationOperator.Contains);
            builder.AddCriteria(locationHierarchy);
        }

        private void AddSearchTerms(QueryBuilder builder)
        {
            Search searchControl = Controls.OfType<Search>().FirstOrDefault();

            // GetSearchValue can throw when the Search control's Type or Value is missing or
            // invalid; a blank result adds no criterion.
            string searchTerms = searchControl?.GetSearchValue();
            if (!string.IsNullOrWhiteSpace(searchTerms))
            {
                var searchTermCriteria = new SearchTermCriteria(searchTerms);
                builder.AddCriteria(searchTermCriteria);
            }
        }

        private void AddAttributes(QueryBuilder builder)
        {
            IEnumerable<Attribute> attributes = Controls.OfType<Attribute>();
            foreach (Attribute attr in attributes)
            {
                AttributeCriteria attributeCriteria = null;

                // Unlike Attribute.GetQueryString, the operator comes only from the Operator
                // string, with no default taken from the value count.
                Enum attributeOperator = AttributeCriteria.ParseOperator(attr.Operator);
                if (attributeOperator is SingleValueOperator)
                {
                    // the Value property is never set if there are multiple Values
                    var theValue = attr.Values.Count > 0 ? attr.Values[0] : attr.Value;
                    attributeCriteria = new AttributeCriteria(
                        attr.Name, theValue, (SingleValueOperator)attributeOperator, attr.Negate);
                }
                else if (attributeOperator is MultiValueOperator)
                {
                    attributeCriteria = new AttributeCriteria(
                        attr.Name, attr.Values, (MultiValueOperator)attributeOperator, attr.Negate);
                }
                else if (attributeOperator is RangeOperator && attr.Values.Count == 2)
                {
                    attributeCriteria = new AttributeCriteria(
                        attr.Name, attr.Values[0], attr.Values[1], (RangeOperator)attributeOperator, attr.Negate);
                }
                // A range operator without exactly two values, or an operator of no known kind,
                // leaves the criterion null, and the attribute is skipped.
                if (attributeCriteria != null)
                {
                    builder.AddCriteria(attributeCriteria);
                }
            }
        }

        private void SetPagingProperties(QueryBuilder builder)
        {
            var itemsControl = Controls.OfType<Items>().FirstOrDefault();
            if (itemsControl != null)
            {
                // -1 is the Items default and means unset, so only larger values are copied.
                if (itemsControl.Start > -1)
                {
                    builder.StartIndex = itemsControl.Start;
                }
                if (itemsControl.MaxItems > -1)
                {
                    builder.MaxItems = itemsControl.MaxItems;
                }
            }
        }

        private void DataBindResults(ResultSet result)
        {
            bool containsNoChildren = true;
            // Only direct children are bound. Each Promotions gets the whole result set to filter
            // by its own region, and each Items gets the plain item list and total count.
            foreach (Control c in Controls)
            {
                Promotions promotionControl = c as Promotions;
                if (promotionControl != null)
                {
                    containsNoChildren = false;
                    promotionControl.SetResults(result, GetAllowDuplicates());
                }
                else
                {
                    Items itemsControl = c as Items;
                    if (itemsControl != null)
                    {
                        containsNoChildren = false;
                        itemsControl.SetData(result.Items, result.ItemsTotalCount);
                    }
                }
            }
            if (containsNoChildren)
            {
                Logger.Write(TraceEventType.Verbose, "Current QueryControl contains no child controls");
            }
        }
    }
}
