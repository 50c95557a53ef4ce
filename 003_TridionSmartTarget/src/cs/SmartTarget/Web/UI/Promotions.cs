/*
 * Renders one region's promotions from a query result, or a fallback template when none remain.
 * Query calls SetResults, which filters the result through ResultSet.FilterPromotions. The filter
 * uses duplicate lists kept per query and per page, plus the enclosing Query's experiment cookies.
 * SetResults records a view when an experiment applies, then binds clones of the visible
 * promotions with their hidden items removed. When the parent Query sets a tag name, rendering
 * wraps the output in a site-edit tag with markup built from the unfiltered promotions. When an
 * experiment id is present, the output is passed through link tracking.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Tridion.SmartTarget.Analytics;
using Tridion.SmartTarget.Query;
using Tridion.SmartTarget.Utils;
using IHttpContext = Tridion.ContentDelivery.AmbientData.IHttpContext;
using Logger = Garletor.Web.Experience.Logging.Logger;
namespace Tridion.SmartTarget.Web.UI
{
    public class Promotions : Repeater
    {
        /// <summary>
        /// Stays true until SetResults finds at least one visible promotion.
        /// </summary>
        private bool                    _isEmpty = true;
        private List<Promotion>         _visiblePromotions;
        /// <summary>
        /// Unfiltered input of the last SetResults call; GetExperienceManagerMarkup reads it, so
        /// filtering must run first.
        /// </summary>
        private List<Promotion>         _allPromotions;
        private string                  _xpmMarkup;
        /// <summary>
        /// Holds int.MaxValue when MaxItems is not set; the value is passed to
        /// ResultSet.FilterPromotions and GetExperienceManagerMarkup.
        /// </summary>
        private int                     _maxItems = int.MaxValue;
        private AnalyticsManager        _analyticsManager;
        private ExperimentDimensions    _experimentDimensions;

        /// <summary>
        /// Key in Page.Items under which all Promotions controls on one page share the list of
        /// items already returned.
        /// </summary>
        internal const string PageContextItemsReturned = "SmartTarget-Items-Returned";

        public Promotions()
        {
            AllowDuplicatesFromOtherRegions = true;
            ItemsAlreadyReturnedByQuery = new List<string>();
        }

        public string Region { get; set; }

        public int MaxItems {
            get
            {
                return _maxItems;
            }
            set
            {
                _maxItems = value;
            }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ITemplate FallbackContent { get; set; }

        internal bool AllowDuplicatesFromOtherRegions { get; set; }

        protected List<string> ItemsAlreadyReturnedOnPage
        {
            // Creates the page-wide list on first access, so later regions see what earlier ones
            // returned; with no Page, a fresh, unshared list is returned each time.
            get
            {
                if (Page == null)
                {
                    return new List<string>();
                }
                if (!Page.Items.Contains(PageContextItemsReturned))
                {
                    Page.Items.Add(PageContextItemsReturned, new List<string>());
                }
                return (List<string>)Page.Items[PageContextItemsReturned];
            }
        }
       
        /// <summary>
        /// Per-query duplicate list, emptied by SetResults before each filtering pass.
        /// </summary>
        protected List<string> ItemsAlreadyReturnedByQuery { get; set; }

        internal void ClearDuplicatesList()
        {
            ItemsAlreadyReturnedByQuery.Clear();
        }

        protected List<Promotion> FilterPromotionsAndItems(List<Promotion> input)
        {
            // Walks all ancestors, not just the direct parent, so the Promotions may sit inside
            // other controls within the Query.
            Query query = BaseSmartTargetControl.GetParentQuery(this);
            if (query == null)
            {
                throw new SmartTargetException("A Promotions control must be embedded in a Query control.");
            }

            var filteredPromotions = new List<Promotion>();            
            
            _allPromotions = input;

            if (_allPromotions != null)
            {
                ExperimentDimensions expDimensions;

                // The experiment cookie fields are passed by ref, so the call may replace them;
                // Query loads the existing cookies before binding and saves NewExperimentCookies
                // after rendering.
                ResultSet.FilterPromotions(_allPromotions, Region, MaxItems, AllowDuplicatesFromOtherRegions,
                    ItemsAlreadyReturnedByQuery, ItemsAlreadyReturnedOnPage, 
                    ref query.ExistingExperimentCookies, ref query.NewExperimentCookies, out expDimensions);

                // Cleared first, so a pass without experiment dimensions leaves RenderContent on
                // the plain path.
                _experimentDimensions = null;
                if (expDimensions != null)
                {
                    InitializeAnalyticsManager();

                    // Tags the view with its publication, page and region before tracking it.
                    expDimensions.PublicationId = query.Publication;
                    expDimensions.PageId        = query.PageId;
                    expDimensions.Region        = Region;

                    _experimentDimensions = expDimensions;

                    AnalyticsMetaData metaData = AnalyticsMetaData.FromRequest(Page.Request, Page.Session);
                    _analyticsManager.TrackView(_experimentDimensions, metaData);
                }

                // take the visible promotions only
                // and clone because we want to keep our data safe
                var visiblePromotions = _allPromotions.Where(promotion => promotion.Visible)
                                                      .Select(promotion => (Promotion)promotion.Clone());

                foreach (Promotion promotion in visiblePromotions)
                {
                    // remove invisible items
                    promotion.Items.RemoveAll(item => !item.Visible);
                    
                    filteredPromotions.Add(promotion);
                }
            }
            // A null input yields an empty list, which SetResults treats as having no promotions.
            return filteredPromotions;
        }

        internal void SetResults(ResultSet results, bool allowDuplicatesFromOtherRegions)
        {
            // Resets state from any earlier call, so a control bound again starts clean.
            AllowDuplicatesFromOtherRegions = allowDuplicatesFromOtherRegions;
            ClearDuplicatesList();
            _xpmMarkup = string.Empty;
            _visiblePromotions = new List<Promotion>();
            _visiblePromotions = FilterPromotionsAndItems(results.Promotions);
            // Must follow filtering, which sets _allPromotions; the markup is built from all
            // promotions, not just the visible ones.
            _xpmMarkup = ResultSet.GetExperienceManagerMarkup(Region, MaxItems, _allPromotions);
            _isEmpty = _visiblePromotions.Count == 0;
            if (_isEmpty)
            {
                Logger.Write(TraceEventType.Verbose, "There are no promotional items for region '{0}'.", Region);
                if (FallbackContent != null)
                {
                    Logger.Write(TraceEventType.Verbose, "Rendering fallback content.");
                    // The template is instantiated as child controls and no DataBind happens, so
                    // the repeater renders only the fallback.
                    FallbackContent.InstantiateIn(this);
                }
                else
                {
                    Logger.Write(TraceEventType.Verbose, "No promotions returned, but no FallbackContent control was found either.");

                }
                return;
            }
            Logger.Write(TraceEventType.Verbose, "Rendering promotional items.");
            DataSource = _visiblePromotions;
            DataBind();
        }

        protected void OutputStartSiteEditTag(HtmlTextWriter writer)
        {
            // Only the direct parent is checked here, unlike GetParentQuery; a Promotions nested
            // deeper inside its Query writes no site-edit tag.
            Query parent = Parent as Query;
            string siteEditTagName = parent != null ? parent.SiteEditTagName : null;
            if (!string.IsNullOrEmpty(siteEditTagName))
            {
                writer.WriteLine();
                writer.WriteLine("<{0}>", siteEditTagName);
                writer.Write(_xpmMarkup);
            }
        }

        protected void OutputEndSiteEditTag(HtmlTextWriter writer)
        {
            Query parent = Parent as Query;

            string siteEditTagName = parent != null ? parent.SiteEditTagName : null;
            if (!string.IsNullOrEmpty(siteEditTagName))
            {
                writer.WriteLine();
                writer.WriteLine("<!-- End Query: -->");
                writer.WriteLine("</{0}>", siteEditTagName);
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Order matters: the opening tag and markup come first, then the content, then the
            // closing tag, so the content sits inside the tag.
            OutputStartSiteEditTag(writer);
            RenderContent(writer);
            OutputEndSiteEditTag(writer);
        }

        protected void RenderContent(HtmlTextWriter writer)
        {
            // Without an experiment id, the repeater renders straight to the writer with no link
            // tracking.
            if (_experimentDimensions == null || _experimentDimensions.ExperimentId == null)
            {
                base.Render(writer);
                return;
            }

            TextWriter tw = new StringWriter();
            HtmlTextWriter htw = new HtmlTextWriter(tw);

            // The output is buffered so that AddTrackingToLinks can rewrite the complete markup
            // before anything is written.
            base.Render(htw);

            // Ensures a manager exists even when filtering did not create one.
            InitializeAnalyticsManager();

            writer.Write(_analyticsManager.AddTrackingToLinks(tw.ToString(), _experimentDimensions, new AnalyticsMetaData()));
        }

        private void InitializeAnalyticsManager()
        {
            if (_analyticsManager == null)
            {
                _analyticsManager = new AnalyticsManager();
            }
        }
    }
}
