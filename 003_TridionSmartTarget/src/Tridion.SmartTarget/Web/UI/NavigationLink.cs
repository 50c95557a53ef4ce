/*
 * Renders one navigation link from the Link bound to its enclosing repeater item: a plain label
 * when the link is selected, otherwise a hyperlink plus an optional item count. GetLinkUrl
 * rebuilds the current query string, chooses the st_ or st_mv_ key prefix from the parent section
 * type, may drop the last existing value for that key, and appends the link's value with '<' and
 * '>' rewritten to brackets.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Garletor.Web.Experience.Logging;
using Tridion.SmartTarget.Query;

namespace Tridion.SmartTarget.Web.UI
{
    /// <summary>
    /// Outputs the Url of the specified navigation link.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces", Justification = "This name prevents confusion with the toplevel SmartTarget namespace.")]
    [SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix", Justification = "The Link name adds conext to the NavigationLink control.")]
    public class NavigationLink : DataBoundControl
    {
        private Tridion.SmartTarget.Query.Link _data;

        /// <summary>
        /// Specify if you want to show the number of items that will be returned by a link.
        /// </summary>
        public bool ShowNumberOfItems { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="NavigationLink" /> class.
        /// </summary>
        public NavigationLink()
        {
            ShowNumberOfItems = true;
        }

        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.Init" /> event.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Hooking DataBinding here means Update runs when the enclosing repeater binds its
            // items.
            DataBinding += OnDataBinding;
        }

        /// <summary>
        /// Gets the link URL.
        /// </summary>
        /// <returns>The URL that points to the Tridion Content Delivery Web Site with the smart target parameters added in order for query results to be retrieved for the new page.</returns>
        protected string GetLinkUrl()
        {
            // Set sections get the st_mv_ prefix, which Navigation.NavigationItem reads as
            // multi-valued; all other section types get st_.
            string fieldNamePrefix = _data.ParentSection.SectionType == SectionType.Set ? Navigation.QueryStringMultiPrefix : Navigation.QueryStringPrefix;

            var name = fieldNamePrefix + _data.FieldName;

            Logger.Write(TraceEventType.Verbose, "Creating Link for {0} value: {1}", name, _data.Value);

            NameValueCollection keyValueCollection = HttpUtility.ParseQueryString(Page.Request.Url.Query);

            // The indexer joins repeated values with commas, so this only asks whether a non-empty
            // value exists; category sections skip removal.
            if (!string.IsNullOrEmpty(Page.Request.QueryString[name]) 
                && _data.ParentSection.SectionType != SectionType.Cat)
            {
                Logger.Write(TraceEventType.Verbose, "Existing querystring parameter '{0}' found.", name);
                // For a selected section with values a, b, c the last one, c, is dropped before
                // the new value is added; unselected sections keep all values.
                RemoveLastSmartTargetQueryStringParameter(keyValueCollection, _data.ParentSection.IsSelected, name);
            }
            else
            {
                Logger.Write(TraceEventType.Verbose, "No existing querystring parameter '{0}' found.", name);
            }

            var value = _data.Value;
            if(IsRangeValue(_data.FieldName, _data.Value))
            {
                value = ConvertToUrlSafeValue(value);
            }

            // Add appends, so earlier values for the key stay; the collection renders URL-encoded
            // when concatenated.
            keyValueCollection.Add(name, value);
            string path = Page.Request.Path + "?" + keyValueCollection;

            Logger.Write(TraceEventType.Verbose, "Created Link for with Url: {0}", path);
            return path;
        }

        internal static void RemoveLastSmartTargetQueryStringParameter(NameValueCollection parameters, bool isSelected, string name)
        {
            var values = parameters.GetValues(name);

            // Removing and then re-adding all but the last value keeps the order of the rest; with
            // one value the key disappears entirely, so the new value replaces it.
            if (isSelected && values != null && values.Length > 0)
            {
                Logger.Write(TraceEventType.Verbose, "Section is selected, found {0} values for querystring parameter {1}.", values.Length, name);
                parameters.Remove(name);
                for (var i = 0; i < values.Length - 1; i++)
                {
                    parameters.Add(name, values[i]);
                }
            }
        }

        /// <summary>
        /// Update method sets the value into datacontrol
        /// </summary>
        protected virtual void Update()
        {
            // Clearing first keeps repeated binding from stacking duplicate children; with no Link
            // bound nothing is rendered.
            Controls.Clear();

            if (_data == null)
            {
                return;
            }

            // An ItemCount of 5 gives ' (5)', with a leading space so it can follow the title.
            string numberOfItems = string.Format(CultureInfo.InvariantCulture, " ({0})", _data.ItemCount);

            // A selected link renders as text only, so the current choice is not clickable.
            if (_data.IsSelected)
            {
                Controls.Add(new Label{Text = _data.Title + (ShowNumberOfItems ? numberOfItems : "")});
                return;
            }

            Controls.Add(new HyperLink {Text = _data.Title, NavigateUrl = GetLinkUrl()});
            if(ShowNumberOfItems)
            {
                Controls.Add(new Label { Text = numberOfItems });
            }
        }

        private void OnDataBinding(object sender, EventArgs e)
        {
            // Only a control placed directly inside a repeater item gets data; a DataItem that is
            // not a Link leaves _data null.
            var parent = Parent as RepeaterItem;
            if (parent == null)
            {
                return;
            }
            _data = parent.DataItem as Tridion.SmartTarget.Query.Link;

            Update();
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected internal static bool IsRangeValue(string name, string value)
        {
            if (value == null)
            {
                return false;
            }

            // Checks the raw '<' and '>' form before conversion, unlike the bracket check in
            // Navigation.NavigationItem.
            return value.IndexOf(name, StringComparison.InvariantCultureIgnoreCase) >= 0 && (value.Contains("<") || value.Contains(">"));
        }

        protected internal static string ConvertToUrlSafeValue(string value)
        {
            // 10<Price<50 becomes 10[Price[50.
            value = value.Replace("<", "[").Replace(">", "]");
            return value;
        }
    }
}
