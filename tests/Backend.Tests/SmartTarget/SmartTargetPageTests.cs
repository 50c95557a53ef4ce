/*
 * Drives the promotions page through the web app and checks what each region renders, using Region
 * to cut one region's markup out of the page and ExperimentCookies to pick the experiment cookies
 * out of the response headers. Requests that send a st_experiment_banner-test cookie fix the
 * experiment variant, so their output is predictable. Tests that inspect tracking read the
 * server's recorded events while holding a lock on that list. The tests cover region filtering,
 * keeping the variant across visits, conversion tracking through the redirect handler, and item
 * search and paging.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Backend.Tests.Web;
using Servers;
using Xunit;

namespace Backend.Tests.SmartTarget
{
    /// <summary>The SmartTarget page (web/smarttarget.aspx) through ASP.NET against the Experience stand-in.</summary>
    public class SmartTargetPageTests
    {
        private static string Region(string html, string region)
        {
            // The region marker is looked up first, and the end marker only after it, so the slice
            // stops at this region's end and not an earlier one. If the region is absent, start is
            // -1 and the second IndexOf throws ArgumentOutOfRangeException.
            int start = html.IndexOf("\"RegionID\" : \"" + region + "\"", StringComparison.Ordinal);
            int end = html.IndexOf("<!-- End Query: -->", start, StringComparison.Ordinal);
            return html.Substring(start, end - start);
        }

        private static string[] ExperimentCookies(WebResponseData response)
        {
            // Only Set-Cookie headers for experiment cookies count, so other cookies set by the
            // page do not affect the Single and Empty checks.
            return response.Headers.Where(h => h.Key == "Set-Cookie" && h.Value.StartsWith("st_experiment_")).Select(h => h.Value).ToArray();
        }

        [Fact]
        public void PageRendersThePromotionsOfEachRegionAndTheFallbackWhereNothingMatches()
        {
            var server = ExperienceHost.Server;
            // Variant 0 is pinned by the cookie so the sidebar content is fixed for this test.
            var r = WebApp.Get("/smarttarget.aspx", "Cookie: st_experiment_banner-test=0");
            Assert.Equal(200, r.Status);

            string top = Region(r.Text, "Top");
            Assert.Contains("<h2>Winter sale</h2>", top);
            Assert.Contains(">tcm:5-101</a>", top);
            Assert.Contains(">tcm:5-102</a>", top);
            Assert.DoesNotContain("tcm:6-601", top);          // other publication
            Assert.DoesNotContain(">tcm:5-103</a>", top);     // needs the gold segment
            Assert.DoesNotContain("class=\"fallback\"", top);

            string sidebar = Region(r.Text, "Sidebar");
            Assert.Contains("\"ExperimentID\": \"banner-test\"", sidebar);
            Assert.Contains(">tcm:5-111</a>", sidebar);
            Assert.DoesNotContain("class=\"fallback\"", sidebar);

            // The footer has no matching promotion, so the page shows its fallback text there.
            Assert.Contains("Nothing promoted in the footer.", Region(r.Text, "Footer"));   // promotion of another page
        }

        [Fact]
        public void VisitorKeepsTheExperimentVariantOfItsCookie()
        {
            var server = ExperienceHost.Server;
            // No cookie is sent, so the server picks a variant and must set exactly one experiment
            // cookie.
            var first = WebApp.Get("/smarttarget.aspx");
            string cookie = Assert.Single(ExperimentCookies(first));
            int variant = int.Parse(Regex.Match(cookie, "^st_experiment_banner-test=(\\d)").Groups[1].Value);
            // The variant's digit picks the link: variant 0 shows tcm:5-111 and variant 1 shows
            // tcm:5-112.
            string shown = "tcm:5-11" + (variant + 1);
            Assert.Contains(">" + shown + "</a>", Region(first.Text, "Sidebar"));
            lock (server.Events)
            {
                // The view event must name the same experiment and the same variant that the
                // cookie carries.
                Assert.Contains(server.Events, e => (string)e["eventType"] == "View" && (string)e["experimentDimensions"]["experimentId"] == "banner-test"
                                                    && (int)e["experimentDimensions"]["chosenVariant"] == variant);
            }

            // Two repeat visits with the cookie must show the same link and must not issue a new
            // cookie.
            for (int i = 0; i < 2; i++)
            {
                var again = WebApp.Get("/smarttarget.aspx", "Cookie: st_experiment_banner-test=" + variant);
                Assert.Contains(">" + shown + "</a>", Region(again.Text, "Sidebar"));
                Assert.Empty(ExperimentCookies(again));
            }
            var other = WebApp.Get("/smarttarget.aspx", "Cookie: st_experiment_banner-test=" + (1 - variant));
            // Sending the other variant switches the link: with variant 0 the cookie is 1, and 2 -
            // 0 gives tcm:5-112.
            Assert.Contains(">tcm:5-11" + (2 - variant) + "</a>", Region(other.Text, "Sidebar"));
        }

        [Fact]
        public void TrackingRedirectRecordsTheConversionAndRedirects()
        {
            var server = ExperienceHost.Server;
            var page = WebApp.Get("/smarttarget.aspx", "Cookie: st_experiment_banner-test=1");
            // the experiment's links go through the redirect handler configured in smarttarget_conf.xml
            string href = HttpUtility.HtmlDecode(Regex.Match(Region(page.Text, "Sidebar"), "href=\"(/redirect\\.ashx\\?[^\"]+)\"").Groups[1].Value);
            Assert.NotEqual("", href);

            var r = WebApp.Get(href);
            Assert.Equal(302, r.Status);
            // Cookie variant 1 means the sidebar link is tcm:5-112, which is the article the
            // redirect targets.
            Assert.Equal("/article.aspx?id=tcm:5-112", r.Header("Location"));
            // an untracked link to another site is not followed
            Assert.Null(WebApp.Get("/redirect.ashx?url=http%3a%2f%2fother.example%2flogin").Header("Location"));
            lock (server.Events)
            {
                // Last picks the newest conversion, which is the one this request recorded even if
                // earlier tests added others.
                var conversion = server.Events.Last(e => (string)e["eventType"] == "Conversion");
                var dimensions = conversion["experimentDimensions"];
                Assert.Equal("banner-test", (string)dimensions["experimentId"]);
                Assert.Equal("tcm:0-5-1", (string)dimensions["publicationId"]);
                Assert.Equal("tcm:5-10-64", (string)dimensions["pageId"]);
                Assert.Equal("Sidebar", (string)dimensions["region"]);
                Assert.Equal("tcm:5-112", (string)dimensions["componentId"]);
                Assert.Equal(1, (int)dimensions["chosenVariant"]);
            }
        }

        [Fact]
        public void ItemsFollowTheAttributeSearchAndPagingOfTheQuery()
        {
            var server = ExperienceHost.Server;
            var all = WebApp.Get("/smarttarget.aspx", "Cookie: st_experiment_banner-test=0");
            // data-total counts every match while only two items are listed, so the list is paged:
            // three matches, page of two.
            Assert.Contains("<ul class=\"items\" data-total=\"3\"><li>tcm:5-301</li><li>tcm:5-302</li></ul>", all.Text);

            var searched = WebApp.Get("/smarttarget.aspx?q=scarf", "Cookie: st_experiment_banner-test=0");
            Assert.Contains("<ul class=\"items\" data-total=\"1\"><li>tcm:5-301</li></ul>", searched.Text);

            // terms sets search terms on the query directly, which gives a different match set
            // from the q parameter.
            var set = WebApp.Get("/smarttarget.aspx?terms=hat", "Cookie: st_experiment_banner-test=0");   // Query.SetSearchTerms
            Assert.Contains("<ul class=\"items\" data-total=\"2\"><li>tcm:5-302</li><li>tcm:5-304</li></ul>", set.Text);
        }
    }
}
