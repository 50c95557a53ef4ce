// The publication mappings service (019) as web/ hosts it (TopologyMappingsService.svc under the data extenders'
// behaviour), over the Topology Manager and CM stand-ins' data in web/App_Data.
using System;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Web;
using System.Web.Hosting;
using System.Xml;
using GARLETOR.Web.UI.PublicationMappings.Model.Extensions;
using GARLETOR.Web.UI.PublicationMappings.Model.Services.Implementation;
using Tridion.TopologyManager.Client;
using Tridion.Web.CMUtils;
using System.Xml.Linq;
using Backend.Tests.Web;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Backend.Tests.Extensions
{
    /// <summary>
    /// Shares the Extensions collection so these tests do not run in parallel with the other tests
    /// against the same web application.
    /// </summary>
    [Collection("Extensions")]
    public class PublicationMappingsTests
    {
        /// <summary>
        /// Each operation name is appended to this path, and WebApp.Call posts the JSON body to the
        /// result.
        /// </summary>
        private const string Service = "/Models/PublicationMappings/Services/TopologyMappingsService.svc/";
        /// <summary>
        /// Namespace of the elements returned by GetWebApplications and GetTopologies; the
        /// GetMappings tests read their children with Elements() and need no namespace.
        /// </summary>
        private static readonly XNamespace M = "http://www.sdltridion.com/2015/PublicationMappings";

        /// <summary>
        /// The service returns its XML wrapped as a single JSON string, so the text is parsed as
        /// JSON, its string value is taken out and that string is parsed as XML; a non-200 status
        /// fails with the status and body in the message.
        /// </summary>
        private static XElement Post(string operation, string json)
        {
            var response = WebApp.Call(Service + operation, json);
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
            // An unknown publication is not an error: the mappings still count as accessible and
            // the list is simply empty.
            var mappings = Post("GetMappings", "{\"publicationId\":\"tcm:0-99-1\"}");

            Assert.Equal("true", (string)mappings.Attribute("areMappingsAccessible"));
            Assert.Empty(mappings.Elements());
        }
        [Fact]
        public void GetWebApplicationsGivesTheEnvironmentsApplicationsWithTheirUrls()
        {
            var applications = Post("GetWebApplications", "{\"environmentIds\":[\"CdEnvironment2\"],\"purpose\":\"Staging\"}");

            Assert.Equal("WebApp2", (string)applications.Element(M + "WebApplication").Attribute("Id"));
            Assert.Equal("http://127.0.0.1/staging", (string)applications.Element(M + "WebApplication"));
            Assert.Single(applications.Elements());
            // The same environment asked for with purpose Live returns nothing, so the purpose
            // filters the applications as well as the environment ids.
            Assert.Empty(Post("GetWebApplications", "{\"environmentIds\":[\"CdEnvironment2\"],\"purpose\":\"Live\"}").Elements());
        }

        [Fact]
        public void GetTopologiesGivesTheTopologiesOfTheWebApplications()
        {
            var topologies = Post("GetTopologies", "{\"topologyTypeId\":\"TopologyType1\",\"webApplicationIds\":[\"WebApp1\"]}");

            Assert.Equal("Topology1", (string)topologies.Element(M + "CdTopology").Attribute("Id"));
            Assert.Equal(new[] { "CdEnvironment1", "CdEnvironment2" }, topologies.Element(M + "CdTopology").Elements(M + "CdEnvironment").Select(e => (string)e.Attribute("Id")));
            // A topology type that matches nothing gives an empty result, even though
            // webApplicationIds is left out of the request.
            Assert.Empty(Post("GetTopologies", "{\"topologyTypeId\":\"Other\"}").Elements());
        }

        /// <summary>
        /// Gives HttpContext.Current a request whose output is discarded and sets the user to
        /// DOMAIN\editor; the in-process methods below call it first so the code they run has a
        /// current request and user.
        /// </summary>
        private static void Request()
        {
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("default.aspx", "", TextWriter.Null));
            HttpContext.Current.User = new GenericPrincipal(new GenericIdentity("DOMAIN\\editor"), new string[0]);
        }

        // Runs inside the web application: one request that adds, changes and deletes mappings of the Archive publication.
        public static string UpdateArchiveMappings()
        {
            Request();
            var document = new XmlDocument();
            // One mapping without an Id is added for WebApp2, Mapping4 gets a new RelativeUrl and
            // WebApp1, and Mapping5 is marked ToRemove.
            document.LoadXml("<pm:Mappings xmlns:pm=\"http://www.sdltridion.com/2015/PublicationMappings\">" +
                "<pm:Mapping RelativeUrl=\"/new\" WebApplicationId=\"WebApp2\" PublicationId=\"tcm:0-5-1\"/>" +
                "<pm:Mapping Id=\"Mapping4\" RelativeUrl=\"/archive2\" WebApplicationId=\"WebApp1\"/>" +
                "<pm:Mapping Id=\"Mapping5\" ToRemove=\"true\"/></pm:Mappings>");
            new TopologyMappings().UpdateMappings(document);
            return null;
        }

        [Fact]
        public void UpdateMappingsAddsChangesAndDeletes()
        {
            // WebApp.Invoke runs the static method inside the web application by name; the outcome
            // is then read back through the service like any other client would.
            WebApp.Invoke(typeof(PublicationMappingsTests), "UpdateArchiveMappings");
            var mappings = Post("GetMappings", "{\"publicationId\":\"tcm:0-5-1\"}").Elements().ToList();

            Assert.Equal(new[] { "Mapping4", "Mapping6" }, mappings.Select(m => (string)m.Attribute("Id")));
            Assert.Equal(new[] { "/archive2", "/new" }, mappings.Select(m => (string)m.Attribute("RelativeUrl")));
            Assert.Equal(new[] { "http://127.0.0.1", "http://127.0.0.1/staging" }, mappings.Select(m => (string)m.Attribute("BaseMappedUrl")));
            Assert.Equal(new[] { "Live", "Staging" }, mappings.Select(m => (string)m.Attribute("EnvironmentPurpose")));
            // Unlike the Site publication's mappings, none of the Archive publication's mappings
            // have published items.
            Assert.All(mappings, m => Assert.Equal("false", (string)m.Attribute("HasPublishedItems")));
        }

        // Runs inside the web application: what the mappings give while the Topology Manager cannot be reached.
        public static string MappingsWithoutTopologyManager()
        {
            Request();
            var store = TopologyStore.Current;
            // Clearing the current topology store makes the Topology Manager unreachable for the
            // calls below; the saved store is put back in finally.
            TopologyStore.Current = null;
            try
            {
                var mappings = new TopologyMappings();
                // GetMappingsXml does not throw here; its result is kept so the test can check
                // that it marks the mappings as inaccessible.
                string xml = mappings.GetMappingsXml("tcm:0-1-1").ToString();
                try
                {
                    // Listing the mappings is expected to fail; returning "no error" lets the test
                    // report that case instead of passing silently.
                    mappings.GetMappings();
                    return xml + "|no error";
                }
                catch (InvalidOperationException e)
                {
                    // Reports whether the InvalidOperationException wraps an inner exception
                    // ("parsed") or not ("raw"); the test expects the wrapped form.
                    return xml + "|" + (e.InnerException != null ? "parsed" : "raw");
                }
            }
            finally
            {
                // Restoring the store in finally keeps later tests in the same web application
                // working even when a call above throws.
                TopologyStore.Current = store;
            }
        }

        [Fact]
        public void WithoutTheTopologyManagerTheMappingsAreMarkedInaccessibleAndListingThemFails()
        {
            // The in-process method joins the mappings XML and the outcome of GetMappings with
            // '|', so the parts are split apart again here.
            var result = ((string)WebApp.Invoke(typeof(PublicationMappingsTests), "MappingsWithoutTopologyManager")).Split('|');

            Assert.Equal("false", (string)XElement.Parse(result[0]).Attribute("areMappingsAccessible"));
            Assert.Equal("parsed", result[1]);
        }

        // Runs inside the web application: the editor's rights on the Site publication, as the CM session gives them.
        public static string EditorRights()
        {
            Request();
            var session = CMSession.GetInstance();
            // Three booleans joined with commas: mappings editable on Site, HasBptManagmentRights
            // on Site, mappings editable on Other; bool.ToString gives the capitalised True and
            // False checked by the test.
            return session.AreMappingsEditable("tcm:0-1-1") + "," + session.HasBptManagmentRights("tcm:0-1-1") + "," + session.AreMappingsEditable("tcm:0-5-1");
        }

        [Fact]
        public void MappingsAreEditableWithModifyRights()
        {
            // The editor can edit the Site publication's mappings but not Other's, and lacks the
            // rights that HasBptManagmentRights checks on Site.
            Assert.Equal("True,False,False", WebApp.Invoke(typeof(PublicationMappingsTests), "EditorRights"));
        }
    }
}
