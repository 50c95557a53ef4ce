// The R5 legacy converter (024): CM items to R5 XML and back, and a failed call's error as R5 XML, for a session's Core Service client.
using System;
using System.ServiceModel;
using System.Xml;
using Tridion.ContentManager;
using Tridion.ContentManager.CoreService.Client;
using Tridion.Web.UI.Models.R5LegacyConverter;
using Xunit;

namespace Backend.Tests.Extensions
{
    /// <summary>
    /// Each test builds its own store from ExtensionsHost and makes it current through Client
    /// before any converter call.
    /// </summary>
    public class XmlConverterTests
    {
        /// <summary>
        /// Sets ContentManagerStore.Current before the client is created, so the client works
        /// against this store; the string argument selects an endpoint configuration by name.
        /// </summary>
        private static SessionAwareCoreServiceClient Client(ContentManagerStore store, string user)
        {
            ContentManagerStore.Current = store;
            var client = new SessionAwareCoreServiceClient("netSamlTcp_201501");
            // With a null user the session is left unimpersonated, which the second test relies on
            // to make a call fail.
            if (user != null) client.Impersonate(user);
            return client;
        }

        [Fact]
        public void AnItemGoesToR5XmlAndBack()
        {
            var store = ExtensionsHost.NewStore();
            store.Items["tcm:1-10"] = new ComponentData
            {
                Id = "tcm:1-10", Title = "Logo", Content = "<Content/>",
                LocationInfo = new LocationInfo { ContextRepository = new LinkToPublicationData { IdRef = "tcm:0-1-1", Title = "Site" } },
                BinaryContent = new BinaryContentData { Filename = "logo.png", FileSize = 68, MultimediaType = new LinkToMultimediaTypeData { IdRef = "tcm:0-7-65544" } }
            };
            // 1043 is the same value as the editor's LanguageId and LocaleId in ExtensionsHost.
            var converter = XMLConverter.GetInstance(Client(store, "DOMAIN\\editor"), 1043);

            // The section flags are combined, so both the Context and the Data sections are
            // written; the asserts below read one value from each.
            XmlElement xml = converter.GetR5ItemXML(new TcmUri("tcm:1-10"), XMLSections.Context | XMLSections.Data, null);
            // XPath over the result needs the tcm and xlink prefixes bound to their namespaces,
            // otherwise SelectSingleNode cannot resolve them.
            var ns = new XmlNamespaceManager(xml.OwnerDocument.NameTable);
            ns.AddNamespace("tcm", "http://www.tridion.com/ContentManager/5.0");
            ns.AddNamespace("xlink", "http://www.w3.org/1999/xlink");
            Assert.Equal("Component", xml.LocalName);
            Assert.Equal("tcm:0-1-1", xml.SelectSingleNode("tcm:Context/tcm:Publication/@xlink:href", ns).Value);
            Assert.Equal("logo.png", xml.SelectSingleNode("tcm:Data/tcm:BinaryContent/tcm:Filename", ns).InnerText);

            // Converting the XML back restores values from both sections, including the context
            // publication, which only the Context section carries.
            var back = (ComponentData)converter.GetObjectFromR5XML(xml.OuterXml);
            Assert.Equal("tcm:1-10", back.Id);
            Assert.Equal("Logo", back.Title);
            Assert.Equal("<Content/>", back.Content);
            Assert.Equal(68, back.BinaryContent.FileSize);
            Assert.Equal("tcm:0-7-65544", back.BinaryContent.MultimediaType.IdRef);
            Assert.Equal("tcm:0-1-1", back.LocationInfo.ContextRepository.IdRef);
        }

        [Fact]
        public void EachCallerKeepsItsOwnSession()
        {
            var store = ExtensionsHost.NewStore();
            var editors = XMLConverter.GetInstance(Client(store, "DOMAIN\\editor"), 1043);
            // The two converters come from GetInstance with different clients; the unimpersonated
            // one failing while the editor's succeeds shows that each keeps its own client's
            // session.
            var notSignedIn = XMLConverter.GetInstance(Client(store, null), 1033);

            Assert.Equal("tcm:0-1-1", editors.GetR5ItemXML(new TcmUri("tcm:0-1-1"), XMLSections.Data, null).GetAttribute("ID"));
            // The failed call surfaces as a FaultException, and ConvertR5ErrorXML turns it into R5
            // XML whose text begins with the fault's message.
            var error = Assert.Throws<FaultException>(() => notSignedIn.GetR5ItemXML(new TcmUri("tcm:0-1-1"), XMLSections.Data, null));
            Assert.StartsWith("The session is not impersonated.", notSignedIn.ConvertR5ErrorXML(error).InnerText);
        }
    }
}
