/*
 * Collects query criteria, turns a query string back into criteria, and renders them either as a
 * location-plus-parameters string or as a QueryBody for the proxy client. The constructors seed
 * the shared _criteria list with publication, region and date scoping. AddCriteria is the single
 * entry point for new criteria: it allows only one search criterion and one value per single-value
 * attribute operator. Parse splits on '&' and routes fh_, st_ and other names to their handlers,
 * and an fh_location value is split further on '/' into search, category and attribute fragments.
 * ToString and Execute both first strip unsupported criteria from the list, so both change the
 * builder's state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Garletor.Web.Experience.Client.Proxies.Query;
using Garletor.Web.Experience.Logging;
using Tridion.SmartTarget.Utils;

namespace Tridion.SmartTarget.Query.Builder
{
    public class QueryBuilder
    {
        /// <summary>
        /// Wraps the whole location path built by BuildLocation as the value of a single
        /// fh_location parameter.
        /// </summary>
        private const string LOCATION_TEMPLATE = "fh_location={0}";
        /// <summary>
        /// Every location starts with //universe/locale, and HandleLocation requires incoming
        /// locations to begin with the same prefix; universe "u" and locale "en" give "//u/en".
        /// </summary>
        private const string UNIVERSE_LOCALE_TEMPLATE = "//{0}/{1}";
        private const string HIERARCHICAL_ATTRIBUTE = "categories";
        /// <summary>
        /// Fallback for category fragments: captures what lies between a '{' and a later closing
        /// '}'; it is used only when the publication pattern below does not match.
        /// </summary>
        private const string CUSTOM_HIERARCHICAL_ATTRIBUTE_PATTERN = @".*\{(.*)\}";
        /// <summary>
        /// Group 1 captures a publication id written with underscores, such as tcm_0_5_1, and group
        /// 2 captures whatever category ids follow it inside the braces.
        /// </summary>
        private const string HIERARCHICAL_LOCATION_PATTERN = @".*\{.*_(tcm_0_\d*_1)_?(.*)\}";

        // Fredhopper Parameters
        private const string FH_LOCATION_PARAMETER = "fh_location";
        private const string FH_PAGEVIEW_PARAMETER = "fh_pageview";
        private const string FH_SECONDID_PARAMETER = "fh_secondid";
        private const string FH_START_INDEX_PARAMETER = "fh_start_index";
        /// <summary>
        /// Accepted by Parse and then dropped without adding any criterion.
        /// </summary>
        private const string FH_VIEW = "fh_view";
        /// <summary>
        /// fh_view_size and fh_start_index are read by Parse into MaxItems and StartIndex.
        /// RemoveUnsupportedCriteria also drops any criterion carrying these names before a query
        /// is built or run.
        /// </summary>
        private const string FH_VIEW_SIZE_PARAMETER = "fh_view_size";
        private const string FH_USER_DATE = "fh_user_date";

        // SmartTarget Parameters
        private const string ST_PUBLICATION_PARAMETER = "st_publication";
        private const string ST_REGION_PARAMETER = "st_region";
        /// <summary>
        /// A parsed st_active_period falls through to a custom parameter, which
        /// RemoveUnsupportedCriteria then removes before building or executing.
        /// </summary>
        private const string ST_ACTIVE_PERIOD = "st_active_period";

        // Constants
        private const string SEARCH_PARAMETER = "$s=";
        private const char PARAMETER_DELIMITER = '&';
        private const char LOCATION_DELIMITER = '/';
        private const char NAME_VALUE_DELIMITER = '=';
        /// <summary>
        /// Applied by every constructor; an fh_view_size value in a parsed query overrides it.
        /// </summary>
        private const int DEFAULT_MAX_ITEMS = 10;

        protected readonly string _universe;
        protected readonly string _locale;
        protected int _timeout;
        protected DateTime _currentDate;
        /// <summary>
        /// All criteria, in insertion order; that order decides the order of location fragments and
        /// parameters in the built string.
        /// </summary>
        protected List<ICriteria> _criteria = new List<ICriteria>();

        /// <summary>
        /// Maps each criterion one to one into the proxy's QueryCriteria, copying its name, values,
        /// type, negation and operation.
        /// </summary>
        internal QueryBody ToQueryBody()
        {
            QueryBody queryBody = new QueryBody
            {
                CriteriaList = new List<Garletor.Web.Experience.Client.Proxies.Query.QueryCriteria>(),
                QueryAttributes = new QueryAttributes()
            };

            // MaxSize is set only for a positive MaxItems, so 0 or a negative value leaves the
            // proxy's own default in place.
            if (MaxItems > 0)
            {
                queryBody.QueryAttributes.MaxSize = MaxItems;
            }

            foreach (ICriteria criteria in _criteria)
            {
                queryBody.CriteriaList.Add(new Garletor.Web.Experience.Client.Proxies.Query.QueryCriteria
                {
                    Key = criteria.Name, Values = criteria.Values, Type = criteria.Type, Negated = criteria.Negate, Operation = criteria.Operation
                });
            }

            return queryBody;
        }

        /// <summary>
        /// Build a QueryBuilder without Publication limit.
        /// </summary>
        public QueryBuilder():this(string.Empty,string.Empty)
        {
        }

        /// <summary>
        /// Build a QueryBuilder for a universe and locale, without Publication limit.
        /// </summary>
        public QueryBuilder(string universe, string locale) : this(universe, locale, null, null)
        {
        }

        /// <summary>
        /// Build a QueryBuilder with Publication limit for a specific Publication.
        /// </summary>
        /// <param name="publication">The Publication ID of the required Publication.</param>
        /// <param name="regions">Finds only Experiments that have Regions registered which match the supplied criteria.</param>
        public QueryBuilder(TcmUri publication, IEnumerable<string> regions) : this(string.Empty, string.Empty, publication, regions)
        {
        }

        /// <summary>
        /// Instantiate a query builder that will restrict results to the publication and regions.
        /// </summary>
        /// <param name="universe"></param>
        /// <param name="locale"></param>
        /// <param name="publication"></param>
        /// <param name="regions"></param>
        public QueryBuilder(string universe, string locale, TcmUri publication, IEnumerable<string> regions)
        {
            MaxItems = DEFAULT_MAX_ITEMS;
            _universe = universe;
            _locale = locale;

            // A publication adds two criteria: one that scopes results to the publication, and a
            // hierarchical location under it with an empty category list.
            if (!TcmUri.IsNullOrNullUri(publication))
            {
                // Scope the publication to specified publication
                AddCriteria(new PublicationCriteria(publication));
                AddCriteria(new HierarchicalLocationCriteria(publication, "", LocationOperator.Contains));
            }
            // A null region list adds nothing; otherwise each region adds its own RegionCriteria,
            // and that constructor passes the region through Check.NotEmpty.
            if (regions != null)
            {
                foreach (string region in regions)
                {
                    // Scope the experiments to be from specific regions
                    AddCriteria(new RegionCriteria(region));
                }
            }

            // The clock is read once, so the user date parameter and the experiment date criterion
            // describe the same instant.
            DateTime now = DateTime.Now;
            Logger.Write(TraceEventType.Verbose, "Date and time used for Experiments: {0}", now);
            // A DateTimeOffset built from a local DateTime carries the machine's current UTC
            // offset.
            DateTimeOffset offset = new DateTimeOffset(now);
            // Eight digits, year then month then day, formatted with the invariant culture so the
            // local culture has no effect.
            string userDate = offset.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            AddCriteria(new UserDateCriteria(FH_USER_DATE, userDate));
            AddCriteria(new ExperimentDateCriteria(offset));
            // int.Parse throws if the configured timeout is not a plain integer, so a bad setting
            // makes every constructor fail.
            Timeout = int.Parse(ConfigurationUtility.QueryTimeout, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Remove all Criteria from this QueryBuilder
        /// </summary>
        public void ClearAllCriteria()
        {
            // This also removes the publication, region and date criteria that the constructor
            // added.
            _criteria.Clear();
        }

        /// <summary>
        /// Create a new Criteria object from the given query and add this to the builder
        /// </summary>
        /// <param name="criteria"></param>
        /// <returns></returns>
        public QueryBuilder AddCriteria(ICriteria criteria)
        {
            // A second search criterion is rejected, since BuildLocation only renders the first
            // one.
            if (criteria is ISearchCriteria && GetSearchCriteria().Count > 0)
            {
                throw new SmartTargetException("Only one SearchCriteria is allowed");
            }
            // Special handling for attribute criteria's: a SingleValueOperator cannot get a second value when an existing criteria has the same operation
            if (criteria is AttributeCriteria)
            {
                // Looks for an existing criterion with the same type, operation and name. Example:
                // adding price=5 when price=5 already exists throws with values [5,5], while a
                // second criterion of any other operation on that name is simply appended.
                ICriteria existingCriteria = _criteria.FirstOrDefault(c => c.Type == criteria.Type && c.Operation == criteria.Operation && c.Name == criteria.Name);
                if (existingCriteria != null && (
                    existingCriteria.Operation == Operation.Equals ||
                    existingCriteria.Operation == Operation.LessThan ||
                    existingCriteria.Operation == Operation.GreaterThanOrEquals))
                {
                    List<object> values = existingCriteria.Values.ToList();
                    values.AddRange(criteria.Values);
                    throw new SmartTargetException($"SingleValueOperator {existingCriteria.Operation} cannot have more than one value [{string.Join(",", values)}]");
                }
            }
            // Returns the builder itself so calls can be chained.
            _criteria.Add(criteria);
            return this;
        }

        /// <summary>
        /// Remove a Criteria object from this QueryBuilder
        /// </summary>
        /// <param name="criteria"></param>
        /// <returns></returns>
        public QueryBuilder RemoveCriteria(ICriteria criteria)
        {
            // Removes every entry that equals the argument by the criterion's own Equals, so for
            // RegionCriteria any region with the same value is removed, not only the same
            // instance.
            _criteria.RemoveAll(c => c.Equals(criteria));
            return this;
        }

        /// <summary>
        /// Get all Location Criteria
        /// </summary>
        /// <returns></returns>
        public List<ILocationCriteria> GetLocationCriteria()
        {
            // Each getter returns a new list in insertion order, so changing the returned list
            // does not change the builder.
            return _criteria.OfType<ILocationCriteria>().ToList();
        }

        /// <summary>
        /// Get all Parameter Criteria
        /// </summary>
        /// <returns></returns>
        public List<IParameterCriteria> GetParameterCriteria()
        {
            return _criteria.OfType<IParameterCriteria>().ToList();
        }

        /// <summary>
        /// Get all Search Criteria
        /// </summary>
        /// <returns></returns>
        public List<ISearchCriteria> GetSearchCriteria()
        {
            return _criteria.OfType<ISearchCriteria>().ToList();
        }

        public void Parse(string query)
        {
            // Adds to the existing criteria, keeping the scoping that the constructor set up.
            Parse(query, false);
        }

        public void Parse(string query, bool clearCriteria)
        {
            // Reset first, so a blank query leaves the flag false.
            ParsedFromNavigationLink = false;
            if (string.IsNullOrWhiteSpace(query))
            {
                return;
            }
            Logger.Write(TraceEventType.Information, "Parsing query string: {0}", query);
            if (clearCriteria)
            {
                // Clears the constructor's publication, region and date criteria as well.
                ClearAllCriteria();
            }
            // Splits on every '&', so a raw '&' inside a value would cut it into two parameters;
            // each piece is decoded later in SplitParameter.
            string[] criteriaStrings = query.Split(PARAMETER_DELIMITER);
            foreach (string criteriaString in criteriaStrings)
            {
                // The prefix test is case-sensitive; pieces without an fh_ or st_ prefix become
                // custom parameters.
                if (criteriaString.StartsWith("fh_"))
                {
                    HandleFredhopperParameter(criteriaString);
                    continue;
                }
                if (criteriaString.StartsWith("st_"))
                {
                    HandleSmartTargetParameter(criteriaString);
                    continue;
                }
                HandleParameter(criteriaString);
            }

            var locationCount = GetLocationCriteria().Count;
            var searchCount = GetSearchCriteria().Count;
            Logger.Write(TraceEventType.Information, $"Parsed queryString '{query}' into {locationCount} LocationCriteria, {searchCount} SearchCriteria and {GetParameterCriteria().Count} ParameterCriteria");
            // The counts cover the whole list, so location or search criteria added before this
            // call also set the flag.
            if (locationCount > 0 || searchCount > 0)
            {
                ParsedFromNavigationLink = true;
            }
        }

        /// <summary>
        /// True after a Parse call in which the list ended up holding at least one location or
        /// search criterion; only Parse sets it.
        /// </summary>
        internal bool ParsedFromNavigationLink { get; private set; }

        /// <summary>
        /// Call the configured implementation of the query
        /// </summary>
        public ResultSet Execute()
        {
            // Strips the unsupported names before the event handlers and the runner see the
            // criteria.
            RemoveUnsupportedCriteria();
            Logger.Write(TraceEventType.Verbose, "Executing query: {0}", this);
            // Handlers run synchronously with the builder as sender, so they can still add or
            // remove criteria before the runner reads them.
            OnBeforeExecute?.Invoke(this, new QueryEventArgs("before executing query"));

            // A new runner is created on each call and uses the current Timeout value.
            TimeoutQueryRunner queryRunner = new TimeoutQueryRunner(Timeout);
            ResultSet resultSet = queryRunner.ExecuteQuery(this);

            // The after-handler receives the ResultSet as sender, not the builder.
            OnAfterExecute?.Invoke(resultSet, new QueryEventArgs("after executing query"));
            return resultSet;
        }

        /// <summary>
        /// Execute before the query is executed
        /// </summary>
        /// <returns></returns>
        public event EventHandler<QueryEventArgs> OnBeforeExecute;

        /// <summary>
        /// Execute after the query is executed
        /// </summary>
        public event EventHandler<QueryEventArgs> OnAfterExecute;

        /// <summary>
        /// Gets the query as a string.
        /// </summary>
        public override string ToString()
        {
            // Builds without encoding parameter values; like Execute, it removes unsupported
            // criteria from the list as a side effect.
            return BuildQuery(false);
        }

        /// <summary>
        /// The universe name
        /// </summary>
        public string GetUniverse()
        {
            return _universe;
        }

        /// <summary>
        /// Locale used for Fredhopper queries
        /// </summary>
        public string GetLocale()
        {
            return _locale;
        }

        /// <summary>
        /// The index of the first item in the result set.
        /// </summary>
        public int StartIndex { get; set; }

        /// <summary>
        /// The maximum number of items in the result set.
        /// </summary>
        public int MaxItems
        {
            get; set;
        }

        /// <summary>
        /// Get or set the timeout value of the query. This can be used to tell a query to wait no longer than x seconds before returning.
        /// </summary>
        public int Timeout { get; set; }

        /// <summary>
        /// BuildLocation always returns at least "fh_location=" followed by the universe and
        /// locale, so the '&amp;' is added whenever parameters are non-blank. Example: location
        /// "fh_location=//u/en" and parameters "st_region=r" give
        /// "fh_location=//u/en&amp;st_region=r".
        /// </summary>
        private string BuildQuery(bool encode)
        {
            RemoveUnsupportedCriteria();
            string location = BuildLocation();
            string parameters = BuildParameters(encode);
            string result = location;
            if (!string.IsNullOrWhiteSpace(location) && !string.IsNullOrWhiteSpace(parameters))
            {
                result += "&";
            }
            result += parameters;
            return result;
        }

        private void RemoveUnsupportedCriteria()
        {
            // Matching is by name only, so custom parameters carrying these names are removed too.
            List<string> toRemove = new List<string> { ST_ACTIVE_PERIOD, FH_VIEW_SIZE_PARAMETER, FH_START_INDEX_PARAMETER };
            _criteria.RemoveAll(c => toRemove.Contains(c.Name));
        }

        private string BuildLocation()
        {
            StringBuilder location = new StringBuilder();
            location.AppendFormat(UNIVERSE_LOCALE_TEMPLATE, _universe, _locale);
            foreach (ILocationCriteria criteria in GetLocationCriteria())
            {
                // Each location criterion renders its own fragment for the universe, appended in
                // list order.
                location.Append(criteria.GetLocation(_universe));
            }
            List<ISearchCriteria> searchCriteria = GetSearchCriteria();
            if (searchCriteria.Count > 0)
            {
                // Only the first search criterion is appended, after all location fragments.
                location.Append(searchCriteria[0].GetSearchTerm());
            }
            // Example: universe "u", locale "en" and no other fragments give "fh_location=//u/en".
            return string.Format(LOCATION_TEMPLATE, location);
        }

        private string BuildParameters(bool encode)
        {
            // The encode flag is passed through to each parameter criterion; RegionCriteria, for
            // example, URL-encodes its value only when the flag is true.
            IEnumerable<string> formatted = GetParameterCriteria().Select(criteria => criteria.GetParameter(encode));
            return string.Join("&", formatted);
        }

        private void HandleFredhopperParameter(string parameter)
        {
            UrlParameter nameValue = SplitParameter(parameter);
            if (nameValue == null)
            {
                return;
            }
            switch (nameValue.Name)
            {
                case FH_LOCATION_PARAMETER:
                    HandleLocation(nameValue.Value);
                    return;
                case FH_PAGEVIEW_PARAMETER:
                    // Enum.Parse ignores case but throws for a name that PageViewOperator lacks,
                    // which ends the whole Parse call.
                    AddCriteria(new PageviewCriteria((PageViewOperator)Enum.Parse(typeof(PageViewOperator), nameValue.Value, true)));
                    return;
                case FH_SECONDID_PARAMETER:
                    AddCriteria(new SecondIdCriteria(nameValue.Value));
                    return;
                case FH_START_INDEX_PARAMETER:
                    // int.Parse throws on a non-integer value.
                    StartIndex = int.Parse(nameValue.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
                    return;
                case FH_VIEW:
                    return;
                case FH_VIEW_SIZE_PARAMETER:
                    // Overrides MaxItems, which reaches QueryBody.MaxSize only when it is
                    // positive.
                    MaxItems = int.Parse(nameValue.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
                    return;
                case FH_USER_DATE:
                    // Added as a custom parameter alongside the UserDateCriteria that the
                    // constructor created.
                    AddCriteria(new CustomParameterCriteria(FH_USER_DATE, nameValue.Value));
                    return;
                default:
                    Logger.Write(TraceEventType.Warning, "Unknown or unhandled Fredhopper parameter: {0}. Treating as custom parameter.", parameter );
                    // Unknown fh_ names are kept as custom name/value parameters rather than
                    // dropped.
                    HandleParameter(parameter);
                    return;
            }
        }

        private void HandleLocation(string location)
        {
            string prefix = string.Format(UNIVERSE_LOCALE_TEMPLATE, _universe, _locale);
            if (!location.StartsWith(prefix))
            {
                // A location for another universe or locale aborts Parse with an exception instead
                // of being skipped.
                throw new SmartTargetException("Unable to parse '{0}' as it is for a different universe or locale.", location);
            }
            // Strip prefix
            location = location.Substring(prefix.Length);
            // After the prefix is stripped the text starts with '/', so the first fragment is
            // empty. An empty fragment splits into a single part, which
            // HandleAttributeLocationFragment ignores.
            string[] locationFragments = location.Split(LOCATION_DELIMITER);
            foreach (string locationFragment in locationFragments)
            {
                if (locationFragment.StartsWith(SEARCH_PARAMETER))
                {
                    // The rest of the fragment after "$s=" becomes the search term, and
                    // AddCriteria throws if a search criterion already exists.
                    AddCriteria(new SearchTermCriteria(locationFragment.Substring(3)));
                }
                else if (locationFragment.StartsWith(HIERARCHICAL_ATTRIBUTE) || locationFragment.StartsWith("!" + HIERARCHICAL_ATTRIBUTE))
                {
                    // Category fragments are detected by the prefix "categories" or "!categories".
                    HandleCategoryLocationFragment(locationFragment);
                }
                else
                {
                    HandleAttributeLocationFragment(locationFragment);
                }
            }
        }

        private void HandleCategoryLocationFragment(string locationFragment)
        {
            bool negate = locationFragment.StartsWith("!");
            var regex = new Regex(HIERARCHICAL_LOCATION_PATTERN);
            if (regex.IsMatch(locationFragment))
            {
                Match match = regex.Match(locationFragment);
                // Example: the fragment categories{categories_tcm_0_5_1_12} yields group 1
                // "tcm_0_5_1", which becomes "tcm:0-5-1", and group 2 "12".
                var publicationUri = ReplaceFirst(match.Groups[1].Value, "_", ":").Replace("_", "-");
                var categoryIds = match.Groups[2].Value;
                // An id that TcmUri rejects is logged and skipped, not thrown.
                if (!TcmUri.IsValid(publicationUri))
                {
                    Logger.Write(TraceEventType.Warning, $"Unable to parse the category location match as a valid Publication URI: '{publicationUri}'");
                    return;
                }
                AddCriteria(new HierarchicalLocationCriteria(new TcmUri(publicationUri), categoryIds, LocationOperator.Contains));
                return;
            }
            // Fragments without an underscored publication id fall back to the braces content,
            // added as a custom location carrying the negate flag. A fragment matching neither
            // pattern adds nothing.
            regex = new Regex(CUSTOM_HIERARCHICAL_ATTRIBUTE_PATTERN);
            if (regex.IsMatch(locationFragment))
            {
                Match match = regex.Match(locationFragment);
                string categoryValue = match.Groups[1].Value;
                AddCriteria(new CustomLocationCriteria(categoryValue, LocationOperator.Contains, negate));
            }
        }

        private void HandleAttributeLocationFragment(string locationFragment)
        {
            // A leading '!' negates the criterion and is stripped before splitting.
            bool negate = locationFragment.StartsWith("!");
            if (negate)
            {
                locationFragment = locationFragment.Substring(1);
            }
            // Splitting on all three operator characters gives two parts for key-operator-value
            // and three for a range such as 10<price<20. Any other count falls to the default case
            // and is ignored.
            var parts = locationFragment.Split('=', '>', '<');
            switch (parts.Length)
            {
                case 2:
                    string key = parts[0];
                    string values = parts[1];
                    // Braces mark a multi-value list. With two parts exactly one operator
                    // character is present: '=' gives AllExclusive, '<' gives AnyExclusive, and
                    // '>' gives Any for ';'-separated values or All otherwise. Example:
                    // color>{red;blue} gives Any over red and blue.
                    if (values.StartsWith("{") && values.EndsWith("}"))
                    {
                        values = values.Substring(1, values.Length - 2);
                        if (locationFragment.Contains("="))
                        {
                            AddCriteria(new AttributeCriteria(key, ValueToList(values, ','), MultiValueOperator.AllExclusive, negate));
                        }
                        else if (locationFragment.Contains("<"))
                        {
                            AddCriteria(new AttributeCriteria(key, ValueToList(values, ','), MultiValueOperator.AnyExclusive, negate));
                        }
                        else if (locationFragment.Contains(">"))
                        {
                            if (values.Contains(";"))
                            {
                                AddCriteria(new AttributeCriteria(key, ValueToList(values, ';'), MultiValueOperator.Any, negate));
                            }
                            else
                            {
                                AddCriteria(new AttributeCriteria(key, ValueToList(values, ','), MultiValueOperator.All, negate));
                            }
                        }
                        else
                        {
                            Logger.Write(TraceEventType.Error, $"Unable to parse multi value type location fragment: '{locationFragment}'.");
                        }
                    }
                    else
                    {
                        // Without braces the value is unescaped as one string. Example: price<100
                        // gives key "price" with LessThan "100".
                        string valuesList = ParamHelper.Unescape(values);
                        if (locationFragment.Contains("="))
                        {
                            AddCriteria(new AttributeCriteria(key, valuesList, SingleValueOperator.Equals, negate));
                        }
                        else if (locationFragment.Contains("<"))
                        {
                            AddCriteria(new AttributeCriteria(key, valuesList, SingleValueOperator.LessThan, negate));
                        }
                        else if (locationFragment.Contains(">"))
                        {
                            AddCriteria(new AttributeCriteria(key, valuesList, SingleValueOperator.GreaterThanOrEquals, negate));
                        }
                        else
                        {
                            Logger.Write(TraceEventType.Error, $"Unable to parse single value type location fragment: '{locationFragment}'.");
                        }
                    }
                    break;
                case 3:
                    // Range form with the key in the middle. Example: 10<price<20 gives key
                    // "price", start "10" and end "20" under Between.
                    var valueStart = ParamHelper.Unescape(parts[0]);
                    key = parts[1];
                    var valueEnd = ParamHelper.Unescape(parts[2]);
                    AddCriteria(new AttributeCriteria(key, valueStart, valueEnd, RangeOperator.Between, negate));
                    break;
                default:
                    break;
            }
        }

        private static IEnumerable<string> ValueToList(string values, char separator)
        {
            // The Select is lazy, so each value is unescaped only when the criterion enumerates
            // the sequence.
            return values.Split(separator).Select(ParamHelper.Unescape);
        }

        private void HandleSmartTargetParameter(string parameter)
        {
            UrlParameter nameValue = SplitParameter(parameter);
            if (nameValue == null)
            {
                return;
            }
            switch (nameValue.Name)
            {
                case ST_PUBLICATION_PARAMETER:
                    // Unlike the constructor, this adds only the publication criterion, with no
                    // hierarchical location under it.
                    AddCriteria(new PublicationCriteria(new TcmUri(nameValue.Value)));
                    return;
                case ST_REGION_PARAMETER:
                    AddCriteria(new RegionCriteria(nameValue.Value));
                    return;
                default:
                    Logger.Write(TraceEventType.Verbose, $"Unknown or unhandled SmartTarget parameter: '{parameter}'. Treating as custom parameter");
                    // Unknown st_ names are kept as custom parameters.
                    HandleParameter(parameter);
                    return;
            }
        }

        private void HandleParameter(string parameter)
        {
            UrlParameter nameValue = SplitParameter(parameter);
            if (nameValue == null)
            {
                return;
            }
            Logger.Write(TraceEventType.Information, $"Parsing parameter '{parameter}'");
            // Every other name=value pair becomes a CustomParameterCriteria; a piece without '='
            // arrives here with a null value.
            AddCriteria(new CustomParameterCriteria(nameValue.Name, nameValue.Value));
        }

        /// <summary>
        /// Name and decoded value of one query-string piece, as split by SplitParameter.
        /// </summary>
        class UrlParameter
        {
            public string Name { get; set; }
            public string Value { get; set; }
        }

        /// <summary>
        /// Replaces only the first occurrence, found with a culture-invariant search; blank text or
        /// no match is returned unchanged. Example: "tcm_0_5_1" with "_" and ":" gives "tcm:0_5_1".
        /// </summary>
        private static string ReplaceFirst(string text, string oldValue, string newValue)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return text;
            }

            var position = text.IndexOf(oldValue, StringComparison.InvariantCulture);
            if (position < 0)
            {
                return text;
            }
            return text.Substring(0, position) + newValue + text.Substring(position + oldValue.Length);
        }

        private static UrlParameter SplitParameter(string parameter)
        {
            Logger.Write(TraceEventType.Information, $"Parsing parameter '{parameter}'.");
            // Everything after the first '=' belongs to the value. Example: "a=b=c" gives name "a"
            // and value "b=c".
            string[] split = parameter.Split(NAME_VALUE_DELIMITER);
            if (split.Length < 1)
            {
                return null;
            }
            UrlParameter nameValue = new UrlParameter
            {
                Name = split[0]
            };
            for (int i = 1; i < split.Length; i++)
            {
                // Each piece is URL-decoded, then unescaped, then rejoined with '='; a piece
                // without any '=' keeps a null Value.
                nameValue.Value += (i > 1 ? "=" : "") + ParamHelper.Unescape(ParamHelper.UrlDecode(split[i]));
            }
            return nameValue;
        }
    }
}
