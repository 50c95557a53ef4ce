using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Web.UI.WebControls;
using Garletor.Web.Experience.Logging;
using Tridion.SmartTarget.Query;

namespace Tridion.SmartTarget.Web.UI
{
    /// <summary>
    /// Lists the items in a query result set (query_results/items/item)
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix", Justification = "ItemContent is an alternative name for this control, Items would be redundant.")]
    [Obsolete("Use Items instead.")]
    public class ItemContent : Repeater
    {
        /// <summary>
        /// Where to start in the set of items.
        /// </summary>
        public int Start { get; set; }

        /// <summary>
        /// The amount of items for paging from the start.
        /// </summary>
        public int MaxItems { get; set; }

        /// <summary>
        /// The total amount of returned items.
        /// </summary>
        public int ItemsTotalCount { get; set; }

        /// <summary>
        /// Gets or sets the search alternatives.
        /// </summary>
        /// <value>The alternatives.</value>
        public List<string> SearchAlternatives { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ItemContent" /> class.
        /// </summary>
        public ItemContent()
        {
            // -1 marks Start and MaxItems as not set, which a real index or count of zero could
            // not.
            Start = -1;
            MaxItems = -1;
        }

        /// <summary>
        /// Internal method, hides actual DataSource from the outside world.
        /// </summary>
        /// <param name="items">Item list</param>
        /// <param name="totalCount">Total amount of items</param>
        /// <param name="searchAlternatives">Search alternatives, for implicit filtering based on results</param>
        internal void SetData(List<Tridion.SmartTarget.Query.Item> items, int totalCount, List<string> searchAlternatives)
        {
            // A null list is rejected before any state changes; an empty list still binds, just
            // with no items.
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            // Count and alternatives are set before DataBind so item templates can read them while
            // binding.
            ItemsTotalCount = totalCount;
            SearchAlternatives = searchAlternatives;
            // ToList copies the list, so later changes to the caller's list do not alter the bound
            // data.
            DataSource = items.ToList();
            DataBind();
        }
    }
}
