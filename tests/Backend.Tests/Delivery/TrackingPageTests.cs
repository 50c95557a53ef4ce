/*
 * Requests the tracking page through the hosted web app and checks where each answer redirects. An
 * open (a=O) gets a 302 to the open image and records action 0 for contact 1, and a link (a=L)
 * goes to its target URL. An unknown action, or a missing p, goes to the error page.
 */
using System.Linq;
using Backend.Tests.Web;
using Xunit;

namespace Backend.Tests.Delivery
{
    /// <summary>020's Tracking.Handler as the web back end's tracking page, through ASP.NET over web/.</summary>
    [Collection("AudienceManager")]
    public class TrackingPageTests
    {
        [Fact]
        public void TrackingPageRecordsAnOpenAndRedirects()
        {
            var server = AudienceManagerHost.Server;
            var response = WebApp.Get("/Tracking.aspx?a=O&p=1.7");
            Assert.Equal(302, response.Status);
            Assert.Equal("/images/open.gif", response.Header("Location"));
            lock (server.TrackedActions) Assert.Contains(server.TrackedActions, a => a.Action == 0 && a.ContactId == 1);

            Assert.Equal("http://shop.example.org/offer", WebApp.Get("/Tracking.aspx?a=L&p=1.7.1").Header("Location"));
            Assert.Equal("/error/tracking.html", WebApp.Get("/Tracking.aspx?a=X&p=1.7.1").Header("Location"));
            Assert.Equal("/error/tracking.html", WebApp.Get("/Tracking.aspx?a=O").Header("Location"));
        }
    }
}
