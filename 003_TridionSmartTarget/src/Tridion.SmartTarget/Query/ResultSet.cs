using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Garletor.Web.Experience;
using Garletor.Web.Experience.Client.Proxies;
using Tridion.SmartTarget.Utils;
using Tridion.ContentDelivery.AmbientData;
using Garletor.Web.Experience.Logging;
using Tridion.SmartTarget.Analytics;
using ExperimentDimensions = Tridion.SmartTarget.Analytics.ExperimentDimensions;
using TcmUri = Tridion.SmartTarget.Utils.TcmUri;

namespace Tridion.SmartTarget.Query
{
    /// <summary>
    ///     Represents a set of <see cref="Promotion" />s and <see cref="Item" />s that have been matched by a <see cref="Query" />.
    /// </summary>
    public class ResultSet : IResultSet
    {
        /// <summary>
        ///     Returns an empty <see cref="ResultSet" />.
        /// </summary>
        internal static ResultSet Empty { get { return new ResultSet("Empty", 0, null, null); } }

        /// <summary>
        ///     Instantiates a new <see cref="ResultSet" />.
        /// </summary>
        /// <param name="name">The name of the <see cref="ResultSet"/>.</param>
        /// <param name="itemsTotalCount">The total number of Items matched by the <see cref="Query" />. Can be used for paging.</param>
        /// <param name="items">A collection of <see cref="Item" />s that were matched.</param>
        /// <param name="promotions">A collection of <see cref="Promotion" />s (or <see cref="Experiment" />s).</param>
        internal ResultSet(string name, int itemsTotalCount, IEnumerable<Item> items, IEnumerable<Promotion> promotions)
        {
            Name = name;
            ItemsTotalCount = itemsTotalCount;
            // The elements are copied into fresh lists, so later changes to the caller's sequences
            // do not show here. A null sequence gives an empty list.
            Items = new List<Item>();
            if (items != null) Items.AddRange(items);

            Promotions = new List<Promotion>();
            if (promotions != null) Promotions.AddRange(promotions);
        }

        /// <inheritdoc />
        public bool IsEmpty { get { return Promotions.Count == 0; } }

        /// <summary>
        ///     An ordered list of all <see cref="Promotion" />s or <see cref="Experiment" />s.
        /// </summary>
        public List<Promotion> Promotions { get; protected set; }

        /// <summary>
        ///     An unordered list of all <see cref="Item" />s. This property can be used for paging.
        /// </summary>
        public List<Item> Items { get; protected set; }

        /// <summary>
        ///     The total number of <see cref="Item" />s. This property can be used for paging.
        /// </summary>
        public int ItemsTotalCount { get; protected set; }

        /// <summary>
        ///     The name of the the <see cref="ResultSet"/>.
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        ///     Switches <see cref="Promotion.Visible" /> and the <see cref="Promotion.Items" /> visibility to true for
        ///     all promotions. This method also takes <see cref="Experiment"/>s into account and selects one
        ///     variant per Experiment.
        /// </summary>
        /// <param name="promotions">
        ///     A collection of <see cref="Promotion" />s or <see cref="Experiment" />s.
        /// </param>
        /// <param name="region">
        ///     The Tridion Region for which the <see cref="Promotion" />s and <see cref="Item" />s are for.
        /// </param>
        /// <param name="maximumItems">
        ///     The maximum number of items to output for <see cref="Promotion" />s and <see cref="Experiment" />s.
        /// </param>
        /// <param name="allowDuplicates">
        ///     A boolean that is true to allow duplicates or false when duplicates should be removed.
        /// </param>
        /// <param name="itemsOutputInRegion">A list of IDs of items already set visible on this particular Region in SmartTarget.</param>
        /// <param name="itemsAlreadyOnPage">A list of IDs of items already being output on the entire page outside of SmartTarget.</param>
        /// <param name="existingExperimentCookies">A dictionary of previously created <see cref="ExperimentCookie"/>s </param>
        /// <param name="newExperimentCookies">Receives the <see cref="ExperimentCookie"/>s for newly chosen Experiment variants.</param>
        /// <param name="experimentDimensions">
        ///     The details of a newly selected Experiment variant that needs to be reported to analytics.
        /// </param>
        public static void FilterPromotions(List<Promotion> promotions, string region, int maximumItems, bool allowDuplicates,
                                            List<string> itemsOutputInRegion, List<string> itemsAlreadyOnPage,
                                            ref ExperimentCookies existingExperimentCookies, ref ExperimentCookies newExperimentCookies,
                                            out ExperimentDimensions experimentDimensions)
        {
            // Don't exceed maximum number of items for this Region 
            int itemsCounter = 0;

            // Reset visibility for all Promotions and their contained Items
            // This cannot use newExperimentCookies by design.
            ResetVisibility(promotions);

            // Flag to indicate that an Experiment is running (and chosen).
            bool experimentIsRunning = false;

            // Experiment details for reporting the selected variant to analytics.
            experimentDimensions = null;

            // Process Promotions and Experiments. Removed already processed Items, set the visibility, etc.
            foreach (Promotion promotion in promotions.Where(promotion => promotion != null))
            {
                // Skip all Promotions that have no triggers for this Region
                if (!promotion.SupportsRegion(region))
                {
                    Logger.Write(TraceEventType.Verbose, "Filtering out Promotion '{0}' ({1}) as it does not trigger in region '{2}'.",
                        promotion.Name, promotion.PromotionId, region);
                    continue;
                }

                // Hide all further Promotions once an Experiment is running
                if (experimentIsRunning)
                {
                    // Only Promotions after the Experiment reach this point. Promotions processed
                    // earlier keep the items they already showed.
                    Logger.Write(TraceEventType.Verbose, "Hiding Promotion '{0}' as there is an Experiment running.", promotion.Name);
                    continue;
                }

                // Only the first Experiment that supports the Region runs, and every later entry
                // is then hidden. FromProxy puts Experiments at the front, so an Experiment there
                // normally hides all plain Promotions.
                experimentIsRunning = promotion is Experiment;
                // -1 stands for no variant chosen.
                var chosenVariant = -1;
                if (experimentIsRunning)
                {
                    var experiment = (Experiment) promotion;
                    ExperimentCookie existingExperimentCookie;
                    // A stored cookie keeps the visitor on the same variant, and no new cookie is
                    // created for it.
                    if (existingExperimentCookies.ContainsKey(experiment.PromotionId))
                    {
                        existingExperimentCookie = existingExperimentCookies[experiment.PromotionId];
                        chosenVariant = existingExperimentCookie.ChosenVariant;
                        Logger.Write(TraceEventType.Verbose, "Loaded variant #{0} from cookie for Experiment '{1}'.",
                            chosenVariant, experiment.PromotionId);
                    }
                    else
                    {
                        chosenVariant = experiment.ChooseVariant();
                        // A negative result skips the Experiment and clears the flag, so the
                        // Promotions after it are still evaluated.
                        if (chosenVariant < 0)
                        {
                            Logger.Write(TraceEventType.Warning,
                                "Failed to choose a variant for Experiment '{0}'. Skipping it.", experiment.PromotionId);
                            experimentIsRunning = false;
                            continue;
                        }
                        var experimentCookie = new ExperimentCookie {ExperimentId = experiment.PromotionId, ChosenVariant = chosenVariant};
                        // The cookie expires two days after the Experiment's EndDate.
                        experimentCookie.ExpirationDate = experiment.EndDate.AddDays(2);
                        Logger.Write(TraceEventType.Verbose, "Creating cookie for variant #{0} of Experiment '{1}' (the cookie has not been saved yet).",
                            chosenVariant, experiment.PromotionId);
                        // The cookie is only collected here; saving it is left to the caller.
                        newExperimentCookies.Add(experimentCookie.ExperimentId, experimentCookie);
                    }
                    // Filled both for a cookie variant and for a fresh choice. The URIs of the
                    // shown item are added in the loop below.
                    experimentDimensions = new ExperimentDimensions { ExperimentId = experiment.PromotionId, InstanceId = experiment.InstanceId, ChosenVariant = chosenVariant};
                }
                // itemIndex counts every item, so chosenVariant is a zero-based position in
                // promotion.Items: variant 1 shows the second item. A variant past the end shows
                // nothing.
                var itemIndex = 0;
                foreach (Item item in promotion.Items)
                {
                    // Skip all items except the one(s) that the Experiment engine have chosen
                    if (experimentIsRunning)
                    {
                        // The engine ought to always chose a variant for this Experiment that actually exists
                        if (itemIndex++ != chosenVariant)
                        {
                            continue;
                        }
                        // Don't evaluate max items and duplicates as there is only ever one selected variant output
                    }
                    else
                    {
                        // Only plain Promotions go through the item limit and the duplicate
                        // checks.
                        if (SkipItem(region, maximumItems, itemsAlreadyOnPage, itemsOutputInRegion, allowDuplicates, promotion, item, itemsCounter))
                            continue;
                    }

                    Logger.Write(TraceEventType.Verbose, "Showing item '{0}' as part of {1} '{2}'.", item.Id,
                                 experimentIsRunning ? "Experiment" : "Promotion", promotion.Name);

                    item.PromotionId = promotion.PromotionId;
                    item.Region = region;
                    item.Visible = true;
                    promotion.Visible = true;
                    // Both caller lists grow here, so later Regions or later calls on the same
                    // page see these items as already output.
                    itemsAlreadyOnPage.Add(item.Id);
                    itemsOutputInRegion.Add(item.Id);
                    // One count is shared by all Promotions in this call, so maximumItems limits
                    // the Region, not each Promotion.
                    itemsCounter++;
                    // Non-null only once an Experiment has been chosen. Every later Promotion is
                    // then skipped, so only the variant item's URIs are recorded.
                    if (experimentDimensions != null)
                    {
                        experimentDimensions.ComponentId = item.ComponentUriAsString;
                        experimentDimensions.ComponentTemplateId = item.TemplateUriAsString;
                    }
                }
            }
        }

        /// <summary>
        /// Runs first so that visibility left by an earlier call does not carry over. Promotions
        /// skipped later stay hidden.
        /// </summary>
        private static void ResetVisibility(IEnumerable<Promotion> promotions)
        {
            if (promotions == null) return;

            foreach (Promotion promotion in promotions.Where(promotion => promotion != null))
            {
                promotion.Visible = false;
                foreach (Item item in promotion.Items)
                {
                    item.Visible = false;
                }
            }
        }

        /// <summary>
        /// The order of checks matters. The item limit comes first, then duplicates in the Region,
        /// which block even when allowDuplicates is true, then duplicates on the page, checked only
        /// when it is false. With maximumItems at 0 nothing is shown.
        /// </summary>
        private static bool SkipItem(string region, int maximumItems, List<string> duplicatesOnPage, List<string> duplicatesInRegion,
            bool allowDuplicates, Promotion promotion, Item item, int numberOfItemsAdded)
        {
            // Stop adding new Items after maximum number of Items have been pagesAdded for the Region
            if (numberOfItemsAdded >= maximumItems)
            {
                Logger.Write(TraceEventType.Information,
                             "Skipping Item '{0}' for Promotion '{1}'. The maximum number of items defined on the Promotions tag have been reached.",
                             item.Id, promotion.Name);
                return true;
            }

            // Don't allow duplicates for Items that have already been added to this Region, even when "allowDuplicates" is specified
            if (duplicatesInRegion.Contains(item.Id))
            {
                Logger.Write(TraceEventType.Information, "Skipping Item '{0}' for Promotion '{1}'. The item has already been added for Region '{2}'.",
                                item.Id, promotion.Name, region);
                return true;
            }

            // When duplicates are allowed, skip the following check
            if (allowDuplicates) return false;

            // Don't allow duplicates for Items output on this page (only when allowDuplicates is false)
            if (duplicatesOnPage.Contains(item.Id))
            {
                Logger.Write(TraceEventType.Information, "Skipping Item '{0}' for Promotion '{1}'. The item is already output on this Page.",
                             item.Id, promotion.Name);
                return true;
            }

            // OK to add this Item
            return false;
        }

        /// <summary>
        ///     Returns a query tag containing information for the experience manager to identify what is being rendered where.
        /// </summary>
        /// <param name="region">The Region the markup is output for.</param>
        /// <param name="maxItems">The maximum number of items for the Region.</param>
        /// <param name="promotionsAndExperiments">The Promotions and Experiments to describe.</param>
        /// <returns>The markup, written as an HTML comment.</returns>
        public static string GetExperienceManagerMarkup(string region, int maxItems, List<Promotion> promotionsAndExperiments)
        {
            // Returns an empty string, not a half-written comment, when the list is null.
            if (promotionsAndExperiments == null)
            {
                Logger.Write(TraceEventType.Warning, "Unable to output Experience Manager markup for region '{0}'. The list of Promotions and Experiments is null.", region);
                return "";
            }

            // The Region and Promotion names are escaped because they land inside JSON strings.
            var escapedRegion = EscapeJsonValue(region);
            var output = new StringBuilder();
            output.Append("<!-- Start Query: {\n");
            output.Append("\t\"RegionID\" : \"" + escapedRegion + "\",\n");
            output.Append("\t\"MaxItems\" : " + maxItems + ",\n");
            // Experiments are written first with a trailing comma and Promotions last without one,
            // so the object ends with no dangling comma.
            OutputMarkupForCollection(promotionsAndExperiments, output, region, true, true);
            OutputMarkupForCollection(promotionsAndExperiments, output, region, false, false);
            output.Append("}\n");
            output.Append("-->\n");
            return output.ToString();
        }

        /// <summary>
        /// Escape double quotes (") and backslashes (\)
        /// </summary>
        /// <param name="value">The value to escape.</param>
        private static string EscapeJsonValue(string value)
        {
            // Backslashes must be doubled before quotes are escaped, or the backslash added for
            // each quote would be doubled too: a"b\ becomes a\"b\\. A null value stays null.
            if (value == null) return null;
            return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        // ReSharper disable once FunctionComplexityOverflow
        private static void OutputMarkupForCollection(IEnumerable<Promotion> collection, StringBuilder output, string region, bool asExperiments,
                                                      bool includeCommaAtEnd)
        {
            if (collection == null)
            {
                Logger.Write(TraceEventType.Warning, "Unable to output Experience Manager markup for region '{0}'. The collection is null.", region);
                return;
            }
            var collectionName = asExperiments ? "Experiments" : "Promotions";

            output.Append("\t\"" + collectionName + "\" : [\n");

            // Keeps only entries of the requested kind that support the Region. Separators are
            // placed from this filtered count, so the last entry gets no comma.
            var promotions =
                collection.Select(p => new { p, isExperiment = p is Experiment })
                                                  .Where(c => asExperiments == c.isExperiment)
                                                  .Where(c => c.p.SupportsRegion(region))
                                                  .Select(c => c.p)
                                                  .ToList();

            // With nothing to list, an empty array is still written.
            if (promotions.Count > 0)
            {
                for (var p = 0; p < promotions.Count; p++)
                {
                    var promotion = promotions[p];
                    var idAttributeName = asExperiments ? "ExperimentID" : "PromotionID";
                    var nameAttributeName = asExperiments ? "ExperimentTitle" : "PromotionTitle";
                    var escapedPromotionName = EscapeJsonValue(promotion.Name);
                    var items = promotion.Items;
                    var numberOfItems = items.Count;

                    output.Append("\t\t{\n");

                    output.Append("\t\t\t\"" + idAttributeName + "\": \"" + promotion.PromotionId + "\",\n");
                    output.Append("\t\t\t\"" + nameAttributeName + "\": \"" + escapedPromotionName + "\",\n");
                    // Reflects Visible as left by the most recent FilterPromotions call.
                    output.Append("\t\t\t\"IncludedInPage\": " + ToJsBoolean(promotion.Visible) + ",\n");

                    output.Append("\t\t\t\"Items\" : [\n");
                    for (var i = 0; i < numberOfItems; i++)
                    {
                        var item = items[i];
                        output.Append("\t\t\t\t{ \"ComponentID\": \"" + item.ComponentUriAsString + "\", \"ComponentTemplateID\": \"" +
                                      item.TemplateUriAsString + "\", \"IncludedInPage\": " + ToJsBoolean(item.Visible) + " }");
                        if (i < numberOfItems - 1)
                        {
                            output.Append(",");
                        }
                        output.Append("\n");
                    }
                    output.Append("\t\t\t]\n");

                    output.Append("\t\t}");
                    if (p < promotions.Count - 1)
                    {
                        output.Append(",");
                    }
                    output.Append("\n");
                }
            }
            output.Append(includeCommaAtEnd ? "\t],\n" : "\t]\n");
        }

        /// <summary>
        /// JSON needs lower-case literals, whereas bool.ToString gives "True" and "False".
        /// </summary>
        private static string ToJsBoolean(bool condition)
        {
            return condition ? "true" : "false";
        }

        /// <summary>
        /// Converts the proxy result. The name is empty and every Promotion starts hidden.
        /// </summary>
        internal static ResultSet FromProxy(Garletor.Web.Experience.Client.Proxies.ResultSet r)
        {
            IEnumerable<Item> items = LoadItems(r.Items);

            // load promotions or experiments (which inherit from promotions)
            var promotions = new List<Promotion>();
            foreach (Garletor.Web.Experience.Client.Proxies.Promotion p in r.Promotions)
            {
                IEnumerable<Item> promotionItems = LoadItems(p.Items);
                var experiment = p as Garletor.Web.Experience.Client.Proxies.Experiment;
                if (experiment != null)
                {
                    DateTime startDate = experiment.StartDate.Value.DateTime;
                    DateTime endDate = experiment.EndDate.Value.DateTime;
                    // Each Experiment is inserted at the front, before earlier ones. Experiments
                    // therefore come out in reverse order ahead of all plain Promotions, which
                    // keep their order.
                    promotions.Insert(0, new Experiment(experiment.PromotionId, experiment.InstanceId, experiment.Name, experiment.Title,
                                                        experiment.Slogan, experiment.Regions, startDate, endDate, false, promotionItems));
                }
                else
                    promotions.Add(new Promotion(p.PromotionId, p.InstanceId, p.Name, p.Title, p.Slogan, p.Regions, false, promotionItems));
            }

            return new ResultSet("", r.ItemsTotalCount, items, promotions);
        }


        /// <summary>
        /// Copies each item with its attributes. Attribute values are carried over as plain string
        /// content.
        /// </summary>
        protected static IEnumerable<Item> LoadItems(IEnumerable<Garletor.Web.Experience.Client.Proxies.Item> proxyItems)
        {
            var items = new List<Item>();
            foreach (Garletor.Web.Experience.Client.Proxies.Item i in proxyItems)
            {
                var item = new Item(i.Id, i.PromotionID, i.Region, new TcmUri(i.ComponentUriAsString), new TcmUri(i.TemplateUriAsString), null, null);

                foreach (Garletor.Web.Experience.Client.Proxies.Attribute a in i.Attributes.Values)
                {
                    var attribute = new Attribute();
                    foreach (AttributeValue v in a.Values)
                        attribute.Values.Add(new Value(v.Content));

                    item.Attributes.Add(a.Name, attribute);
                }
                items.Add(item);
            }
            return items;
        }
    }
}
