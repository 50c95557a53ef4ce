/*
 * Sends a query string, a search term and a trigger string through ExperienceOptimizationClient to
 * the Experience server that ExperienceHost starts on first use, and checks the promotions, total
 * item count and items it returns.
 */
using System.Linq;
using Garletor.Web.Experience.Client;
using Garletor.Web.Experience.Client.Proxies;
using Xunit;

namespace Backend.Tests.SmartTarget
{
    /// <summary>The Experience Optimization client's query string form (its tracking calls run through the page tests).</summary>
    public class ExperienceClientTests
    {
        [Fact]
        public void ExecuteQueryReadsParametersSearchAndTriggers()
        {
            // Reading Server starts the server and registers it with discovery before the client
            // looks it up.
            var server = ExperienceHost.Server;
            var client = new ExperienceOptimizationClient();
            // fh_view_size=1 limits the items to one, while ItemsTotalCount still reports 2.
            ResultSet result = client.ExecuteQuery("st_publication=tcm%3A0-5-1&st_region=Top&fh_view_size=1", "scarf", "am_segments=gold", null);

            Assert.Equal(new[] { "winter-sale", "gold-members" }, result.Promotions.Select(p => p.PromotionId));
            Assert.Equal(2, result.ItemsTotalCount);
            Assert.Equal("tcm:5-301", Assert.Single(result.Items).ComponentUriAsString);
        }
    }
}
