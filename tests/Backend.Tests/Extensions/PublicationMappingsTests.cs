// The publication mappings service (019) as web/ hosts it (TopologyMappingsService.svc under the data extenders'
// behaviour), over the Topology Manager and CM stand-ins' data in web/App_Data.
using System.Linq;
using System.Xml.Linq;
using Backend.Tests.Web;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Backend.Tests.Extensions
{
    [Collection("Extensions")]
    public class PublicationMappingsTests
    {
        private const string Service = "/Models/PublicationMappings/Services/TopologyMappingsService.svc/";
        private static readonly XNamespace M = "http://www.sdltridion.com/ContentManager/PublicationMappings";

        private static XElement Post(string operation, string json)
        {
            string token = WebApp.Send("POST", Service + operation, json).Header("Set-Cookie").Split(';')[0].Split('=')[1];
            var response = WebApp.Send("POST", Service + operation, json, "Content-Type: application/json", "Cookie: X-Tridion-Token=" + token, "X-Tridion-Token: " + token);
            Assert.True(response.Status == 200, response.Status + " " + response.Text);
            return XElement.Parse(JToken.Parse(response.Text).Value<string>());
        }

        [Fact]
        public void GetMappingsGivesThePublicationsMappingsOfThisCm()
        {
            var mappings = Post("GetMappings", "{\"publicationId\":\"tcm:0-1-1\"}");

            Assert.Equal("true", (string)mappings.Attribute("areMappingsAccessible"));
            var list = mappings.Elements().ToList();
            Assert.Equal(new[] { "Mapping1", "Mapping2" }, list.Select(m => (string)m.Attribute("Id")));
            Assert.Equal(new[] { "http://127.0.0.1", "http://127.0.0.1/staging" }, list.Select(m => (string)m.Attribute("BaseMappedUrl")));
            Assert.Equal(new[] { "CdEnvironment1", "CdEnvironment2" }, list.Select(m => (string)m.Attribute("CdEnvironmentId")));
            Assert.All(list, m => Assert.Equal("true", (string)m.Attribute("HasPublishedItems")));
        }

        [Fact]
        public void AnUnknownPublicationHasNoMappings()
        {
            var mappings = Post("GetMappings", "{\"publicationId\":\"tcm:0-99-1\"}");

            Assert.Equal("true", (string)mappings.Attribute("areMappingsAccessible"));
            Assert.Empty(mappings.Elements());
        }
    }
}
