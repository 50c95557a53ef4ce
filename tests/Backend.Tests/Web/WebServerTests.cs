using System.Net.Http;
using Xunit;

namespace Backend.Tests.Web
{
    public class WebServerTests
    {
        [Fact]
        public void PageGetsQueryAndPostedFormThroughTheRuntime()
        {
            var r = WebApp.Send("POST", "/ping.aspx?q=a", "f=b", "Content-Type: application/x-www-form-urlencoded", "Cookie: c=d");
            Assert.Equal(200, r.Status);
            Assert.Contains("pong a b d", r.Text);
        }

        [Fact]
        public void ListenerServesStaticFile()
        {
            using (var client = new HttpClient())
            {
                Assert.Equal("hello", client.GetStringAsync(WebApp.BaseUrl + "ping.txt").Result.Trim());
            }
        }
    }
}
