using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Web.UI;
using Garletor.Web.Experience.Logging;
using Tridion.SmartTarget.Query;

namespace Tridion.SmartTarget.Web.UI
{
    /// <summary>
    /// The container control for Promotions, outputting/using the available promotions for a specified region.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix", Justification = "Promotion is an alternative name for this control, Promotions will be used instead.")]
    [Obsolete("Use Promotions instead.")]
    public class Promotion : Control
    {
        private List<Tridion.SmartTarget.Query.Promotion> _promotions;

        /// <summary>
        /// Key in Page.Items under which every promotion control on the page shares the URIs
        /// already output.
        /// </summary>
        internal const string PageContextItemsReturned = "SmartTarget-Items-Returned";

        /// <summary>
        /// Starts empty so a control that never receives results renders its fallback content.
        /// </summary>
        private bool _isEmpty = true;
        /// <summary>
        /// int.MaxValue means no limit; PromotionContent skips trimming for exactly this value.
        /// </summary>
        private int _maxItems = int.MaxValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="Promotion" /> class.
        /// </summary>
        public Promotion() 
        {
            // Duplicates across regions are allowed until SetResults sets otherwise.
            AllowDuplicatesFromOtherRegions = true;
            ItemsAlreadyReturnedByQuery = new List<string>();
        }

        /// <summary>
        /// An ID | Name describing the name of a region in the Ambient data.
        /// </summary>
        public string Region { get; set; }

        /// <summary>
        /// The maximum number of items to display for this promotion.
        /// </summary>
        public int MaxItems
        {
            get { return _maxItems; }
            set { _maxItems = value; }
        }

        /// <summary>
        /// Should the control output duplicate items (internal property)
        /// </summary>
        internal bool AllowDuplicatesFromOtherRegions { get; set; }

        /// <summary>
        /// List of items already output on the page.
        /// </summary>
        protected List<string> ItemsAlreadyReturnedOnPage
        {
            get
            {
                // Without a page a fresh list comes back on each access, so additions are lost and
                // cross-region checks find nothing.
                if (Page == null)
                {
                    return new List<string>();
                }

                // Created on first access, then shared by every promotion control on the same
                // page.
                if (!Page.Items.Contains(PageContextItemsReturned))
                {
                    Page.Items.Add(PageContextItemsReturned, new List<string>());
                }
                return (List<string>)Page.Items[PageContextItemsReturned];
            }
        }

        /// <summary>
        /// List of items that have been output by this query.
        /// </summary>
        protected List<string> ItemsAlreadyReturnedByQuery { get; set; }

        /// <summary>
        /// Gets the PromotionContent control that is a child of this control.
        /// </summary>
        private PromotionContent PromotionContent
        {
            get { return Controls.OfType<PromotionContent>().FirstOrDefault(); }
        }

        /// <summary>
        /// Gets the fallback content control.
        /// </summary>
        private FallbackContent FallbackContent
        {
            get { return Controls.OfType<FallbackContent>().FirstOrDefault(); }
        }

        /// <summary>
        /// Finds any promotions matching the provided region.
        /// </summary>
        /// <param name="resultset">The result set.</param>
        /// <param name="region">The region.</param>
        /// <returns>The promotion content</returns>
        private static List<Tridion.SmartTarget.Query.Promotion> FindPromotions(ResultSet resultset, string region)
        {
            // Region matching is exact and case-sensitive; a null Region matches only promotions
            // whose region is null.
            return resultset.Promotions.Where(promotion => promotion.Region == region).ToList();
        }

        /// <summary>
        /// Determines whether the specified item has already been output.
        /// </summary>
        /// <param name="itemUri">The itemUri.</param>
        /// <returns>
        /// True if the item is already known
        /// </returns>
        internal bool IsDuplicate(string itemUri)
        {
            Logger.Write(TraceEventType.Verbose, "Checking if '{0}' has already been output by this query.", itemUri);
            // Items this control already emitted count as duplicates whatever
            // AllowDuplicatesFromOtherRegions says.
            if (ItemsAlreadyReturnedByQuery.Contains(itemUri))
            {
                return true;
            }

            Logger.Write(TraceEventType.Verbose, "Checking if '{0}' has already been output by another promotion", itemUri);
            // The page-wide list also holds this control's own items, but those were already
            // caught above.
            return !AllowDuplicatesFromOtherRegions && ItemsAlreadyReturnedOnPage.Contains(itemUri);
        }

        /// <summary>
        /// Adds the item id to list of output items.
        /// </summary>
        /// <param name="itemUri">The itemUri.</param>
        internal void AddToDuplicatesList(string itemUri)
        {
            Logger.Write(TraceEventType.Verbose, "Adding '{0}' to the list of items already output.", itemUri);
            // Recorded in both lists: the page list serves other regions' checks, the query list
            // this control's own.
            ItemsAlreadyReturnedOnPage.Add(itemUri);
            ItemsAlreadyReturnedByQuery.Add(itemUri);
        }

        /// <summary>
        /// Clears the list of output items.
        /// </summary>
        internal void ClearDuplicatesList()
        {
            // Only the per-control list is cleared; the page-wide list keeps entries from other
            // regions.
            ItemsAlreadyReturnedByQuery.Clear();
        }

        /// <summary>
        /// Method internally used to put results into control.
        /// </summary>
        /// <param name="results">The results.</param>
        /// <param name="allowDuplicatesFromOtherRegions">if set to <c>true</c> [allow duplicates from other regions].</param>
        internal void SetResults(ResultSet results, bool allowDuplicatesFromOtherRegions)
        {
            // We Receive one result set that may contain multiple promotions.
            // Next to that, we may have multiple promotion controls on a single page, each represeting one region.
            // At this stage, we are processing one region.
            _isEmpty = results.IsEmpty;    //  Indication if the pageload / post had promotions at all
            AllowDuplicatesFromOtherRegions = allowDuplicatesFromOtherRegions;  // Indicating if we need to filter duplicates of region above.
            ClearDuplicatesList();      // Scopes duplicate tracking for Promotions

            // Read once. Without a PromotionContent no filtering runs, so nothing is added to the
            // page-wide list.
            PromotionContent promotionTarget = PromotionContent;

            // _isEmpty already reflects the results, so an empty result set renders the fallback
            // content.
            if (results.IsEmpty || promotionTarget == null)
            {
                return;
            }
            
            // Setup the current promotion items that we allow as output
            _promotions = FindPromotions(results, Region);
            if (_promotions.Count == 0)
            {
                Logger.Write(TraceEventType.Verbose, "No promotions were found for region '{0}'.", Region);
                _isEmpty = true;
                return;
            }

            // Create a list that we bind on with the Repeater that has no duplicates
            var bindSet = new List<Tridion.SmartTarget.Query.Item>();
            // Items follow promotion order, then item order, so an item in two promotions keeps
            // only its first place: A{x,y} and B{y,z} bind x, y, z.
            foreach (var promotionItem in _promotions.SelectMany(promotion => promotion.Items))
            {
                if (IsDuplicate(promotionItem.Id))
                {
                    Logger.Write(TraceEventType.Information, "Filtering out duplicate item ('{0}').", promotionItem.Id);
                    continue;
                }
                bindSet.Add(promotionItem);

                // duplicates lists are managed sub-promotion-item-by-promotion-item
                AddToDuplicatesList(promotionItem.Id);
            }

            // In case, we find that the list to bind is empty, we deal with it now
            if (bindSet.Count == 0)
            {
                Logger.Write(TraceEventType.Verbose, "There are no items in promotion for region '{0}'.", Region);
                _isEmpty = true;
                return;
            }

            // MaxItems trims after duplicate tracking, so items cut here still count as output:
            // with 5 unique items and MaxItems 3, all 5 are recorded but 3 show.
            PromotionContent.SetItems(bindSet, MaxItems);
            
            // if we get here, indicate that we're not empty
            _isEmpty = false;
        }

        /// <summary>
        /// Outputs the start SiteEdit tag for this promotion, including the Query Promotion meta-data.
        /// </summary>
        /// <param name="writer">The writer.</param>
        protected void OutputStartSiteEditTag(HtmlTextWriter writer)
        {
            // The tag is written only when the parent is a Query with a non-empty SiteEditTagName.
            var queryControl = Parent as Query;
            string siteEditTagName = queryControl != null ? queryControl.SiteEditTagName : null;

            if (!string.IsNullOrEmpty(siteEditTagName))
            {
                writer.WriteLine();
                writer.WriteLine("<{0}>", siteEditTagName);
                writer.WriteLine("<!-- Start Query: {");
                writer.WriteLine("\t\"RegionID\" : \"{0}\",", Region);
                // With no limit set this prints 2147483647, the value of int.MaxValue.
                writer.WriteLine("\t\"MaxItems\" : {0},", MaxItems);
                writer.WriteLine("\t\"Promotions\" : [");
                if (_promotions != null)
                {
                    for (int i = 0; i < _promotions.Count; i++)
                    {
                        Tridion.SmartTarget.Query.Promotion pr = _promotions[i];
                        writer.Write("\t\t\t{{\"PromotionID\": \"{0}\", \"PromotionTitle\" : \"{1}\"}}", pr.PromotionId, pr.Name);

                        // A comma follows every entry but the last, so the list stays valid JSON.
                        if (i < _promotions.Count - 1)
                        {
                            writer.Write(",");
                        }
                        writer.WriteLine();
                    }
                }
                writer.WriteLine("\t]");
                writer.WriteLine("}");
                writer.WriteLine("-->");
            }
        }

        /// <summary>
        /// Outputs the end SiteEdit tag.
        /// </summary>
        /// <param name="writer">The writer.</param>
        protected void OutputEndSiteEditTag(HtmlTextWriter writer)
        {
            var queryControl = Parent as Query;
            string siteEditTagName = queryControl != null ? queryControl.SiteEditTagName : null;

            if (!string.IsNullOrEmpty(siteEditTagName))
            {
                writer.WriteLine();
                writer.WriteLine("<!-- End Query: -->");
                writer.WriteLine("</{0}>", siteEditTagName);
            }
        }

        /// <summary>
        /// Renders the promotion content, the fallback content or the control and its children.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            PromotionContent promotionTarget = PromotionContent;
            FallbackContent fallback = FallbackContent;
            // With neither child control, results are ignored and the control renders as an
            // ordinary Control.
            if (promotionTarget == null && fallback == null)
            {
                Logger.Write(TraceEventType.Verbose, "Neither a PromotionContent nor a FallbackContent control was found, reverting to default behavior (render control and its children)");
                base.Render(writer);
                return;
            }

            // An empty result renders only the fallback, never the promotion content, inside the
            // same SiteEdit tags.
            if(_isEmpty)
            {
                if (fallback != null)
                {
                    Logger.Write(TraceEventType.Verbose, "Rendering fallback content.");
                    OutputStartSiteEditTag(writer);
                    fallback.RenderControl(writer);
                    OutputEndSiteEditTag(writer);
                }
                else
                {
                    Logger.Write(TraceEventType.Verbose, "No promotion found, but no FallbackContentControl was found!");
                }
                return;
            }

            if (promotionTarget != null)
            {
                Logger.Write(TraceEventType.Verbose, "Rendering promotion content.");
                OutputStartSiteEditTag(writer);
                promotionTarget.RenderControl(writer);
                OutputEndSiteEditTag(writer);
            }
            else
            {
                Logger.Write(TraceEventType.Verbose, "Promotion found, but no PromotionContentControl was found!");
            }
        }
    }
}
