// DataExtenderBehavior on a WCF operation hosted in the tests' web application (WebServiceHost on 127.0.0.1):
// the configured EchoExtender changes the request XML before the operation and the XML result after it.
using System.Net.Http;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Backend.Tests.Extensions
{
    [Collection("Extensions")]
    public class DataExtenderBehaviorTests
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheConfiguredExtenderChangesRequestAndResponse(bool behaviourOnTheServiceClass)
        {
            string url = ExtensionsHost.Model().StartEchoService(behaviourOnTheServiceClass) + "Echo";
            using (var http = new HttpClient())
            {
                var response = http.PostAsync(url, new StringContent("\"<in a=\\\"1\\\"/>\"", Encoding.UTF8, "application/json")).Result;
                string body = response.Content.ReadAsStringAsync().Result;
                Assert.True(response.IsSuccessStatusCode && body.Length > 0, response + body);

                var echo = XElement.Parse(JToken.Parse(body).Value<string>());
                Assert.Equal("response", (string)echo.Attribute("extended"));
                Assert.Equal("request", (string)echo.Element("in").Attribute("extended"));
                Assert.Equal("1", (string)echo.Element("in").Attribute("a"));
            }
        }
    }
}
