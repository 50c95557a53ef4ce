/*
 * Tests QueryBuilder in both directions and against the Experience server. Parse turns a query
 * string into location, parameter and search criteria, and ToString writes added criteria in a
 * form that Parse reads back into equal criteria; AddCriteria and some criteria constructors
 * refuse values they cannot hold. Execute sends the criteria, publication and regions to the
 * server ExperienceHost starts on first use and reads back promotions and items; each executing
 * test reads ExperienceHost.Server first so the server exists and is registered before the builder
 * runs. Ambient data claims become triggers through AmbientDataHelper, and an experiment comes
 * back under a Finnish culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Tridion.ContentDelivery.AmbientData;
using Tridion.SmartTarget.Query;
using Tridion.SmartTarget.Query.Builder;
using Tridion.SmartTarget.Utils;
using ClaimValueScope = Garletor.Web.Delivery.ServicesCore.ClaimStore.ClaimValueScope;
using Xunit;

namespace Backend.Tests.SmartTarget
{
    /// <summary>The query builder's Parse and criteria, analytics and experiments, run against the Experience stand-in.</summary>
    public class QueryBuilderTests
    {
        [Fact]
        public void ParseReadsTheFredhopperAndSmartTargetParameters()
        {
            var builder = new QueryBuilder("catalog01", "en_US");
            // After the catalog and locale, each path segment is one criterion: {red;blue} becomes
            // Any of both colours, size<10 becomes LessThan, the leading ! on brand becomes a
            // negated AllExclusive, 5<price<20 becomes Between, and $s=wool becomes the search
            // term.
            builder.Parse("fh_location=//catalog01/en_US/color%3e%7bred;blue%7d/size<10/!brand%3d%7ba,b%7d/5<price<20/categories<{cat_tcm_0_5_1_12}/categories<{summer}/$s=wool"
                          + "&fh_pageview=lister&fh_secondid=tcm_5_1_tcm_5_2&fh_view_size=5&st_region=Top&st_publication=tcm:0-5-1&campaign=a=b", true);

            // The three kinds of criteria are joined into one list so each assert can find its
            // criterion whatever kind it is.
            var criteria = builder.GetLocationCriteria().Cast<ICriteria>().Concat(builder.GetParameterCriteria()).Concat(builder.GetSearchCriteria()).ToList();
            Assert.Contains(new AttributeCriteria("color", new object[] { "red", "blue" }, MultiValueOperator.Any, false), criteria);
            Assert.Contains(new AttributeCriteria("size", "10", SingleValueOperator.LessThan, false), criteria);
            Assert.Contains(new AttributeCriteria("brand", new object[] { "a", "b" }, MultiValueOperator.AllExclusive, true), criteria);
            Assert.Contains(new AttributeCriteria("price", "5", "20", RangeOperator.Between, false), criteria);
            Assert.Contains(new SearchTermCriteria("wool"), criteria);
            // cat_tcm_0_5_1_12 becomes a hierarchical location under publication tcm:0-5-1 with
            // category id 12.
            Assert.Contains(new HierarchicalLocationCriteria(new TcmUri("tcm:0-5-1"), "12", LocationOperator.Contains), criteria);
            // The summer category does not have the cat_tcm form, so it becomes the only custom
            // location criterion.
            Assert.Equal(new CustomLocationCriteria("summer", LocationOperator.Contains, false), Assert.Single(criteria.OfType<CustomLocationCriteria>()));
            Assert.Contains(new PageviewCriteria(PageViewOperator.Lister), criteria);
            Assert.Contains(new SecondIdCriteria("tcm_5_1_tcm_5_2"), criteria);
            Assert.Contains(new RegionCriteria("Top"), criteria);
            Assert.Contains(new PublicationCriteria(new TcmUri("tcm:0-5-1")), criteria);
            Assert.Contains(new CustomParameterCriteria("campaign", "a=b"), criteria);
            // fh_view_size=5 sets MaxItems, and campaign=a=b keeps its second '=' in the value.
            Assert.Equal(5, builder.MaxItems);
        }

        [Fact]
        public void TheBuiltQueryStringParsesBackIntoTheSameCriteria()
        {
            var built = new QueryBuilder("u", "l");
            // The same attribute appears with two different operators, so the round trip has to
            // keep both criteria, not merge them.
            var criteria = new ICriteria[]
            {
                new AttributeCriteria("color", new object[] { "red", "blue" }, MultiValueOperator.AllExclusive, false),
                new AttributeCriteria("color", new object[] { "red", "blue" }, MultiValueOperator.Any, false),
                new AttributeCriteria("size", "10", SingleValueOperator.GreaterThanOrEquals, true),
                new CustomLocationCriteria("winter", LocationOperator.Contains, true),
                new PageviewCriteria(PageViewOperator.Detail),
                new CustomParameterCriteria("campaign", "a=b")
            };
            foreach (var c in criteria) built.AddCriteria(c);

            var parsed = new QueryBuilder("u", "l");
            parsed.Parse(built.ToString(), true);
            var all = parsed.GetLocationCriteria().Cast<ICriteria>().Concat(parsed.GetParameterCriteria()).ToList();
            // Contains compares with Equals, so each added criterion must come back as an equal
            // parsed one.
            foreach (var c in criteria) Assert.Contains(c, all);
        }

        [Fact]
        public void CriteriaRuleOutWhatTheyCannotHold()
        {
            var builder = new QueryBuilder();
            // A second Equals criteria on the same attribute size is refused.
            builder.AddCriteria(new AttributeCriteria("size", "10", SingleValueOperator.Equals, false));
            Assert.Throws<SmartTargetException>(() => builder.AddCriteria(new AttributeCriteria("size", "12", SingleValueOperator.Equals, false)));
            builder.AddCriteria(new SearchTermCriteria("a"));
            // Only one search term is accepted.
            Assert.Throws<SmartTargetException>(() => builder.AddCriteria(new SearchTermCriteria("b")));
            Assert.Throws<SmartTargetException>(() => new PageCriteria(new TcmUri("tcm:5-10")));
            // Two uris that both carry a third part are refused; with the first uri plain, the
            // value joins both with underscores, so tcm:5-1 and tcm:5-2-32 give
            // tcm_5_1_tcm_5_2_32.
            Assert.Throws<ArgumentException>(() => new SecondIdCriteria(new TcmUri("tcm:5-1-32"), new TcmUri("tcm:5-2-32")));
            Assert.Equal("tcm_5_1_tcm_5_2_32", new SecondIdCriteria(new TcmUri("tcm:5-1"), new TcmUri("tcm:5-2-32")).Value);
            // KeywordCriteria refuses tcm:5-7-512 but accepts tcm:5-7-1024, which it turns into an
            // EQUALS operation.
            Assert.Throws<SmartTargetException>(() => new KeywordCriteria(new TcmUri("tcm:5-7-512")));
            Assert.Equal(Garletor.Web.Experience.Client.Proxies.Query.Operation.EQUALS, new KeywordCriteria(new TcmUri("tcm:5-7-1024")).Operation);
        }

        [Fact]
        public void ExecuteSendsTheCriteriaAndReadsTheMatchingPromotionsAndItems()
        {
            // Touching Server starts the server and registers it with discovery before Execute
            // looks it up; the variable itself is not read.
            var server = ExperienceHost.Server;
            var builder = new QueryBuilder(new TcmUri("tcm:0-5-1"), new[] { "Top" });
            builder.AddCriteria(new AttributeCriteria("price", "10", SingleValueOperator.GreaterThanOrEquals, false));
            // With MaxItems 1, Items holds a single entry while ItemsTotalCount still reports all
            // 3 matches.
            builder.MaxItems = 1;
            ResultSet result = builder.Execute();

            Assert.Equal(new[] { "winter-sale" }, result.Promotions.Select(p => p.PromotionId));
            // A promotion's items are listed separately from the result's own Items.
            Assert.Equal(new[] { "tcm:5-101", "tcm:5-102" }, result.Promotions[0].Items.Select(i => i.ComponentUriAsString));
            Assert.Equal(3, result.ItemsTotalCount);
            Assert.Equal("tcm:5-301", Assert.Single(result.Items).ComponentUriAsString);
            Assert.Equal("Red scarf", result.Items[0].Attributes["title"].Values[0].Content);
        }

        [Fact]
        public void AmbientDataClaimsBecomeTriggersThatSelectPromotions()
        {
            var server = ExperienceHost.Server;
            // Three request-scope claims go into the store; only the segments claim yields a
            // trigger, and the request uri and unknown claim are left out.
            var store = AmbientDataContext.CurrentClaimStore;
            store.Put(new Uri("taf:claim:audiencemanager:contact:segments"),
                "<am:Segments xmlns:am=\"http://www.tridion.com/AudienceManager/2015\"><am:Segment><am:Id>gold</am:Id></am:Segment></am:Segments>", ClaimValueScope.Request);
            store.Put(new Uri("taf:request:uri"), "/index.aspx", ClaimValueScope.Request);
            store.Put(new Uri("taf:claim:unknown:thing"), "x", ClaimValueScope.Request);

            // The trigger values are the Id texts of the segments XML, here just gold.
            IDictionary<string, List<string>> triggers = AmbientDataHelper.GetTriggers();
            Assert.Equal("am_segments", Assert.Single(triggers.Keys));
            Assert.Equal(new[] { "gold" }, triggers["am_segments"]);

            var builder = new QueryBuilder(new TcmUri("tcm:0-5-1"), new[] { "Top" });
            // Each trigger becomes a CustomParameterCriteria with its key and values, which
            // selects the gold-members promotion.
            foreach (var trigger in triggers) builder.AddCriteria(new CustomParameterCriteria(trigger.Key, trigger.Value));
            Assert.Contains("gold-members", builder.Execute().Promotions.Select(p => p.PromotionId));
        }
   
        [Fact]
        public void ExperimentsRunWhateverTheCultureOfTheRequest()
        {
            var server = ExperienceHost.Server;
            // The thread's culture is saved and restored in finally, so the Finnish setting does
            // not leak into other tests run on the same thread.
            var culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // fi-FI writes numbers with a comma as decimal separator, unlike the invariant
                // culture.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("fi-FI");
                var builder = new QueryBuilder(new TcmUri("tcm:0-5-1"), new[] { "Sidebar" });
                // The Sidebar region returns the banner-test promotion as an Experiment.
                Assert.Contains(builder.Execute().Promotions, p => p is Experiment && p.PromotionId == "banner-test");
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
