/*
 * Binds the deduplicated items that Promotion.SetResults passes in, keeping only the first
 * maxItems entries; int.MaxValue, the Promotion default, means no limit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Web.UI.WebControls;
using Garletor.Web.Experience.Logging;
using Tridion.SmartTarget.Query;

namespace Tridion.SmartTarget.Web.UI
{
    /// <summary>
    /// Control to contain all promotions items that have been promoted to a Promotion Control
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix", Justification = "PromotionContent is an alternative name for this control, PromotionalItems will be used instead.")]
    [Obsolete("Use PromotionalItems instead.")]
    public class PromotionContent : Repeater
    {
        /// <summary>
        /// Sets the items.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <param name="maxItems">The max items.</param>
        internal void SetItems(List<Tridion.SmartTarget.Query.Item> items, int maxItems)
        {
            // A null or empty list returns before DataBind, so nothing new is bound and any
            // earlier data source stays.
            if (items == null || items.Count == 0)
            {
                return;
            }

            Logger.Write(TraceEventType.Verbose, "Binding PromotionControl to {0} Items", items.Count);
            // Apply MaxItems filter
            if (maxItems != int.MaxValue && maxItems < items.Count)
            {
                Logger.Write(TraceEventType.Verbose, "Promotion contains {0} items while the MaxItems was set to {1}; filtering to {1} items", items.Count, maxItems);
                // Example: 8 items with maxItems 3 binds items 0 to 2; a maxItems of 0 or below
                // binds an empty list.
                var tempItems = new List<Tridion.SmartTarget.Query.Item>();
                for (var itemcounter = 0; itemcounter < maxItems; itemcounter++)
                {
                    if(itemcounter>= items.Count)
                    {
                        break;
                    }
                    tempItems.Add(items[itemcounter]);
                }
                DataSource = tempItems;
            }
            else
            {
                // When maxItems is at least the count, the list is bound as passed, without
                // copying.
                DataSource = items;
            }
            // DataBind creates the repeater items from whichever source was chosen above.
            DataBind();
        }
    }
}
