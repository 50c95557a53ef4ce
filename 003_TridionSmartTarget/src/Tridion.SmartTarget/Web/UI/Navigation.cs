/*
 * Binds navigation sections to this repeater and reads the current selection back from the query
 * string. SetData copies the sections, drops category sections unless ShowCategories is set, and
 * data-binds. GetSelectedNavigationItems turns each value under an st_-prefixed query-string key
 * into a NavigationItem and caches the list for the control's life. NavigationItem strips the
 * prefix and decodes range values in the bracket form that NavigationLink produces, where '[' and
 * ']' replace '<' and '>'.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using Garletor.Web.Experience.Logging;
using Tridion.SmartTarget.Query;
using Tridion.SmartTarget.Query.Builder;

namespace Tridion.SmartTarget.Web.UI
{
    /// <summary>
    /// Outputs any navigation sections and links sent to it by the Query control.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
    [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int", Justification = "Named to be in line with the 3ds Max list page link types.")]
    public class Navigation : Repeater
    {
        internal const string QueryStringPrefix = "st_";
        /// <summary>
        /// Marks multi-value fields; because it also begins with QueryStringPrefix, code that needs
        /// the prefix length tests this one first.
        /// </summary>
        internal const string QueryStringMultiPrefix = "st_mv_";

        internal const string CategoriesName = "Categories";

        internal const char UrlSafeLessThanCharacter = '[';
        internal const char UrlSafeGreaterThanCharacter = ']';

        /// <summary>
        /// Filled by the first GetSelectedNavigationItems call and returned unchanged on every
        /// later call.
        /// </summary>
        private List<NavigationItem> _navigationItems;

        /// <summary>
        /// If true, the categories will be shown.
        /// </summary>
        public bool ShowCategories { get; set; }

        /// <summary>
        /// Internal method, hides actual DataSource from the outside world.
        /// </summary>
        /// <param name="navigation">Navigation structure</param>
        internal void SetData(Tridion.SmartTarget.Query.Navigation navigation)
        {
            if (navigation == null)
            {
                throw new ArgumentNullException("navigation");
            }

            // Copying into a new list keeps RemoveAll from altering the caller's
            // Navigation.Sections.
            var sections = new List<Section>();
            sections.AddRange(navigation.Sections);
            if (!ShowCategories)
            {
                sections.RemoveAll(IsCategoriesSection);
            }

            DataSource = sections;
            DataBind();
        }

        private static bool IsCategoriesSection(Section section)
        {
            return section.SectionType == SectionType.Cat;
        }

        internal List<NavigationItem> GetSelectedNavigationItems()
        {
            if (_navigationItems != null)
            {
                return _navigationItems;
            }

            _navigationItems = new List<NavigationItem>();

            // With no query string the empty list is cached, so later calls return it directly.
            if (Page.Request.QueryString.Count == 0)
            {
                return _navigationItems;
            }

            foreach (string key in Page.Request.QueryString.Keys)
            {
                // Query-string keys can be null for values given without a name, hence the null
                // check; keys beginning with st_mv_ also pass the first test.
                if (key != null && (key.StartsWith(QueryStringPrefix) || key.StartsWith(QueryStringMultiPrefix)))
                {
                    var values = Page.Request.QueryString.GetValues(key);
                    if (values == null || values.Length == 0)
                    {
                        continue;
                    }

                    // A repeated key such as st_mv_Color=red&st_mv_Color=blue yields one item per
                    // value, both named st_mv_Color.
                    foreach (var value in values)
                    {
                        _navigationItems.Add(new NavigationItem {
                            Name = key,
                            Value = value,
                        });
                    }
                }
            }

            return _navigationItems;
        }


        /// <summary>
        /// Internal State representation
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible", Justification = "Was initially declared public, but changing this would break backwards compatibility")]
        internal class NavigationItem
        {
            public string Name { get; set; }
            public string Value { get; set; }

            public bool IsCategoriesEntry
            {
                // Replace removes every st_ occurrence, so st_Categories becomes Categories and
                // matches regardless of case.
                get { return CategoriesName.Equals(Name.Replace(QueryStringPrefix,string.Empty), StringComparison.InvariantCultureIgnoreCase); }
            }

            public bool IsMultiValue
            {
                get { return Name.StartsWith(QueryStringMultiPrefix); }
            }

            public string NameWithoutPrefix
            {
                get 
                {
                	// Example: st_mv_Color strips six characters to Color, while st_Price strips
                	// three to Price.
                	int prefixLength = IsMultiValue ? QueryStringMultiPrefix.Length : QueryStringPrefix.Length;
                	return Name == null ? null : Name.Substring(prefixLength);
                }
            }

            public bool IsRange
            {
                get { return IsRangeValue(NameWithoutPrefix, Value); }
            }

            /// <summary>
            /// RangeOperator and RangeValues throw InvalidOperationException when IsRange is false,
            /// so callers check IsRange first.
            /// </summary>
            public string RangeOperator
            {
                get { return GetRangeOperator(NameWithoutPrefix, Value).ToString(); }
            }

            public List<string> RangeValues
            {
                get { return GetRangeValues(NameWithoutPrefix, Value); }
            }

            internal static bool IsRangeValue(string name, string value)
            {
                if (value == null)
                {
                    return false;
                }

                // A range value must mention its own field name and hold a bracket, e.g. Price[50
                // for field Price; the name test ignores case.
                return value.IndexOf(name, StringComparison.InvariantCultureIgnoreCase) >= 0 && (value.Contains('[') || value.Contains(']'));
            }

            internal static Enum GetRangeOperator(string name, string value)
            {
                if (!IsRangeValue(name, value))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Unexpected Range value: {0}", value));
                }

                // Two '[' means a bounded range such as 10[Price[50; one '[' is tested before ']',
                // so Price[50 yields LessThan and Price]20 yields GreaterThanOrEquals.
                if (value.Count(lessThan => lessThan.Equals(UrlSafeLessThanCharacter)) == 2)
                {
                    return Tridion.SmartTarget.Query.Builder.RangeOperator.Between;
                }
                if (value.Contains(UrlSafeLessThanCharacter))
                {
                    return SingleValueOperator.LessThan;
                }
                if (value.Contains(UrlSafeGreaterThanCharacter))
                {
                    return SingleValueOperator.GreaterThanOrEquals;
                }

                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Unexpected Range value: {0}", value));
            }

            internal static List<string> GetRangeValues(string name, string value)
            {
                // The operator comes back as one of two enum types; Equals on a boxed enum
                // compares type and value, so the checks below cannot mistake members of the two
                // enums for each other.
                var enumerator = GetRangeOperator(name, value);
                if (enumerator.Equals(SingleValueOperator.LessThan))
                {
                    var singleValues = new List<string>();
                    // Price[50 splits into Price and 50, keeping 50 as the single bound.
                    singleValues.Add(value.Split(UrlSafeLessThanCharacter)[1]);
                    return singleValues;
                }
                if (enumerator.Equals(SingleValueOperator.GreaterThanOrEquals))
                {
                    var singleValues = new List<string>();
                    singleValues.Add(value.Split(UrlSafeGreaterThanCharacter)[1]);
                    return singleValues;
                }
                if (enumerator.Equals(Tridion.SmartTarget.Query.Builder.RangeOperator.Between))
                {
                    // 10[Price[50 splits into 10, Price and 50; the outer parts 10 and 50 are
                    // returned as the two bounds, in that order.
                    var values = value.Split(UrlSafeLessThanCharacter);
                    return new List<string> { values[0], values[2] };
                }

                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Unexpected Range value: {0}", value));
            }
        }
    }
}
