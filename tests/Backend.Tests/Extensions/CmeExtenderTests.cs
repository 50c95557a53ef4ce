// The CME data extender (001) on the CME model operations that web/ serves (Models/CME/Services/CmeModelService.svc, the
// model services' stand-in), through ASP.NET: DataExtenderBehavior runs the configured CMEExtender through the Pipeline
// on each call, over the CM stand-in's data (web/App_Data/ContentManager.json).
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Backend.Tests.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Tridion.ContentManager;
using Tridion.ContentManager.CoreService.Client;
using Tridion.Web.UI.Core.Extensibility;
using Xunit;

namespace Backend.Tests.Extensions
{
    /// <summary>
    /// Shares the serial Extensions collection with the CM session tests; these tests write icon
    /// files and change the web app's data.
    /// </summary>
    [Collection("Extensions")]
    public class CmeExtenderTests
    {
        private const string Service = "/Models/CME/Services/CmeModelService.svc/";
        private static readonly XNamespace T = "http://www.tridion.com/ContentManager/5.0";
        private static readonly XNamespace Xlink = "http://www.w3.org/1999/xlink";

        /// <summary>
        /// Sends the parameters as a JSON body. The answer is a JSON string holding XML, so it is
        /// parsed twice. For any status but 200, the status and body form the failure message.
        /// </summary>
        private static XElement Call(string operation, object parameters)
        {
            var response = WebApp.Call(Service + operation, JsonConvert.SerializeObject(parameters));
            Assert.True(response.Status == 200, response.Status + " " + response.Text);
            return XElement.Parse(JToken.Parse(response.Text).Value<string>());
        }

        /// <summary>
        /// Returns one value per child element in document order, with null where the attribute is
        /// absent.
        /// </summary>
        private static string[] Attributes(XElement list, string name)
        {
            return list.Elements().Select(i => (string)i.Attribute(name)).ToArray();
        }

        [Fact]
        public void GetListOfAPublicationPutsItsCategoriesUnderTheCategoriesAndKeywordsNode()
        {
            // Asks for item types 2 and 512 under the publication. The categories are not listed
            // directly but behind one added node.
            var list = Call("GetList", new { id = "tcm:0-1-1", filter = new { ItemTypes = new[] { "tcm:2", "tcm:512" } }, columns = 0 });

            Assert.Equal("2", (string)list.Attribute("Managed"));
            // The added node's ID is catman- followed by the publication id, and its Managed value
            // of 512 marks it as the holder of the categories.
            Assert.Equal(new[] { "tcm:1-2-2", "catman-tcm:0-1-1" }, Attributes(list, "ID"));
            Assert.Equal("Categories and Keywords", (string)list.Elements().Last().Attribute("Title"));
            Assert.Equal("512", (string)list.Elements().Last().Attribute("Managed"));

            // That added id can be listed like a real item, and its children are the publication's
            // category.
            var categories = Call("GetList", new { id = "catman-tcm:0-1-1", filter = (object)null, columns = 0 });
            Assert.Equal("catman-tcm:0-1-1", (string)categories.Attribute("ID"));
            Assert.Equal(new[] { "tcm:1-20-512" }, Attributes(categories, "ID"));
        }

        [Fact]
        public void FindItemGoesThroughTheCategoriesNode()
        {
            // The found path starts at fromId. From the added node it is the node then the
            // category; from the publication, the node is placed between the publication and the
            // category.
            Assert.Equal(new[] { "catman-tcm:0-1-1", "tcm:1-20-512" }, Attributes(Call("FindItem", new { id = "tcm:1-20-512", fromId = "catman-tcm:0-1-1" }), "ID"));
            Assert.Equal(new[] { "tcm:0-1-1", "catman-tcm:0-1-1", "tcm:1-20-512" }, Attributes(Call("FindItem", new { id = "tcm:1-20-512", fromId = "tcm:0-1-1" }), "ID"));
        }

        [Fact]
        public void GetItemGivesAPublicationItsRootsAndACategoryTheCategoriesNodeAsParent()
        {
            var publication = Call("GetItem", new { id = "tcm:0-1-1", openMode = 0 });
            var data = publication.Element(T + "Data");
            Assert.Equal("tcm:1-2-2", (string)data.Element(T + "RootFolder"));
            Assert.Equal("tcm:1-3-4", (string)data.Element(T + "RootStructureGroup"));
            // categories are made under the categories node: the publication's Managed flag loses the Category bit
            Assert.Equal("514", WebApp.Invoke(typeof(CmeExtenderTests), "PublicationListManaged"));
            Assert.Equal("2", (string)publication.Element(T + "Info").Element(T + "AllowedActions").Element(T + "Actions").Attribute("Managed"));

            // A category's organizational item is rewritten to the added node, with that node's ID
            // and title.
            var parent = Call("GetItem", new { id = "tcm:1-20-512", openMode = 0 }).Element(T + "Context").Element(T + "OrganizationalItem");
            Assert.Equal("catman-tcm:0-1-1", (string)parent.Attribute(Xlink + "href"));
            Assert.Equal("Categories and Keywords", (string)parent.Attribute(Xlink + "title"));
        }

        /// <summary>
        /// The uploaded icon's text is a path under the web app's Uploads folder; the test below
        /// reads Uploads/anonymous/sample.png for the same value.
        /// </summary>
        private static string MultimediaType(string uploadedIcon)
        {
            return JsonConvert.SerializeObject(new
            {
                id = "tcm:0-7-65544", doneEditing = true,
                xml = "<tcm:MultimediaType xmlns:tcm=\"" + T + "\" ID=\"tcm:0-7-65544\"><tcm:Data><tcm:UploadedIcons><Icon size=\"16\">" + uploadedIcon + "</Icon></tcm:UploadedIcons>" +
                      "<tcm:Title>PNG image</tcm:Title><tcm:MimeType>image/png</tcm:MimeType><tcm:FileExtensions><tcm:FileExtension>png</tcm:FileExtension></tcm:FileExtensions></tcm:Data></tcm:MultimediaType>"
            });
        }

        [Fact]
        public void SavingAMultimediaTypeWritesItsIconSetsFromTheUploadedIcon()
        {
            string icons = WebApp.File("Editors/CME/Themes/Default/Images/MMIcons/");
            // Removing earlier PNGs means every icon checked below was written by this save.
            foreach (string file in Directory.GetFiles(icons, "*.png")) File.Delete(file);
            var response = WebApp.Call(Service + "SaveItem", MultimediaType("anonymous/sample.png"));
            Assert.True(response.Status == 200, response.Text);

            var saved = XElement.Parse(JToken.Parse(response.Text).Value<string>()).Element(T + "Data");
            // The uploaded icon element is consumed and no longer appears in the saved item.
            Assert.Null(saved.Element(T + "UploadedIcons"));
            Assert.Equal("png", (string)saved.Element(T + "FileExtensions").Element(T + "FileExtension"));
            using (var uploaded = new Bitmap(WebApp.File("Uploads/anonymous/sample.png")))
            {
                // Each size has icons under two names, mt. plus the item id 7 and mm. plus the
                // extension png. Each comes in plain, gray and checked-out forms.
                foreach (int size in new[] { 16, 24, 32, 48 })
                {
                    foreach (string name in new[] { "mt.7", "mm.png" })
                    {
                        using (var plain = new Bitmap(icons + name + "." + size + "x" + size + ".png"))
                        using (var gray = new Bitmap(icons + name + "." + size + "x" + size + ".gray.png"))
                        using (var checkedOut = new Bitmap(icons + name + ".checked-out." + size + "x" + size + ".png"))
                        {
                            Assert.Equal(size, plain.Width);
                            // The centre of the plain icon keeps the colour at (8,8) of the
                            // upload, so the icon is scaled but not recoloured.
                            Assert.Equal(uploaded.GetPixel(8, 8).ToArgb(), plain.GetPixel(size / 2, size / 2).ToArgb());
                            var g = gray.GetPixel(size / 2, size / 2);
                            // Equal red, green and blue channels show that the gray form is
                            // desaturated.
                            Assert.True(g.R == g.G && g.G == g.B);
                            // The bottom-left pixel differs between the plain and checked-out
                            // forms, and that corner is where the checked-out form is marked.
                            Assert.NotEqual(plain.GetPixel(0, size - 1).ToArgb(), checkedOut.GetPixel(0, size - 1).ToArgb());
                        }
                    }
                }
            }
        }

        [Fact]
        public void SavingANewMultimediaTypeWithoutIconsCopiesTheThemesDefaultIcons()
        {
            string xml = "<tcm:MultimediaType xmlns:tcm=\"" + T + "\" ID=\"tcm:0-0-0\"><tcm:Data><tcm:Title>WebP image</tcm:Title><tcm:MimeType>image/webp</tcm:MimeType>" +
                         "<tcm:FileExtensions><tcm:FileExtension>webp</tcm:FileExtension></tcm:FileExtensions></tcm:Data></tcm:MultimediaType>";
            // An ID of tcm:0-0-0 saves as a new item, and the answer's ID attribute carries the
            // item id it was given.
            var id = new TcmUri((string)Call("SaveNewItem", new { itemType = "tcm:65544", orgItemId = "tcm:0", pubId = "tcm:0", xml, doneEditing = true }).Attribute("ID"));

            Assert.Equal(ItemType.MultimediaType, id.ItemType);
            // The id must be past 7, the id of the multimedia type already in the data.
            Assert.True(id.ItemId > 7, id.ToString());
            string icons = WebApp.File("Editors/CME/Themes/Default/Images/MMIcons/");
            foreach (string icon in Directory.GetFiles(WebApp.File("Editors/CME/Themes/Default/Images/Icons/"), "multimedia-type.*"))
            {
                // The part after multimedia-type is kept. A theme file multimedia-type.X is
                // therefore expected, with the same bytes, as both mt.<id>.X and mm.webp.X.
                string variant = Path.GetFileName(icon).Substring("multimedia-type".Length);
                Assert.Equal(File.ReadAllBytes(icon), File.ReadAllBytes(icons + "mt." + id.ItemId + variant));
                Assert.Equal(File.ReadAllBytes(icon), File.ReadAllBytes(icons + "mm.webp" + variant));
            }
        }

        [Fact]
        public void AnExtendersErrorIsTheAnswerAndTheBackEndGoesOnServing()
        {
            // An upload path the icon step cannot use makes the save answer 500 with the
            // extender's message, and a following GetItem still succeeds.
            var response = WebApp.Call(Service + "SaveItem", MultimediaType("anonymous/missing.png"));

            Assert.Equal(500, response.Status);
            Assert.Contains("Unable to create the icons of the Multimedia Type.", response.Text);
            Assert.Equal("tcm:0-7-65544", (string)Call("GetItem", new { id = "tcm:0-7-65544", openMode = 0 }).Attribute("ID"));
        }

        [Fact]
        public void UserSettingsCarryThePreferencesAndRightsAndAreStored()
        {
            // Before the save, the Cme element holds empty SearchMaxResults and ToolbarMode
            // elements.
            Assert.Equal("<Cme><SearchMaxResults /><ToolbarMode /></Cme>", Call("GetUserSettings", new { }).Element("Cme").ToString(SaveOptions.DisableFormatting));

            var saved = Call("SaveUserSettings", new { xml = "<Settings><Cme><SearchMaxResults>50</SearchMaxResults></Cme><Other/></Settings>" });
            Assert.Equal("50", (string)saved.Element("Cme").Element("SearchMaxResults"));

            var settings = Call("GetUserSettings", new { });
            Assert.Equal("50", (string)settings.Element("Cme").Element("SearchMaxResults"));
            // Elements outside Cme, such as Other, are stored as given.
            Assert.NotNull(settings.Element("Other"));
            // Runtime is added when settings are read and carries the user's rights and locale
            // formats rather than anything saved.
            var runtime = settings.Element("Runtime");
            Assert.Equal("1", (string)runtime.Element("HasPublishRights"));
            Assert.Null(runtime.Element("IsAdministrator"));
            Assert.NotNull(runtime.Element("LocaleInfo").Element("shortDateFormat"));
        }

        [Fact]
        public void GetVersionListMarksTheCurrentVersion()
        {
            var versions = Call("GetVersionList", new { id = "tcm:1-10", filter = (object)null, columns = 0 });

            // AltTitle is the title then the version. Only the last version gets isCurrent, and
            // the others lack the attribute.
            Assert.Equal(new[] { "Logo, 1.0", "Logo, 2.0" }, Attributes(versions, "AltTitle"));
            Assert.Equal(new[] { null, "true" }, Attributes(versions, "isCurrent"));
        }

        [Fact]
        public void GetListActivitiesGivesEachActivityItsItemsIconAndATitleWithItsDefinition()
        {
            var activities = Call("GetListActivities", new { processId = "tcm:1-60-131076", filter = (object)null, columns = 0 });

            // the first activity holds no item type: it takes the next one's
            Assert.Equal(new[] { "T16", "T16" }, Attributes(activities, "TCMItemIcon"));
            // Each AltTitle is the activity's title followed by its definition's title in
            // brackets.
            Assert.Equal(new[] { "Create [Upload the logo]", "Review [Approve the logo]" }, Attributes(activities, "AltTitle"));
        }

        // Runs inside the web application: the Managed flag of the CM stand-in's list XML of the publication.
        public static string PublicationListManaged()
        {
            // Goes to the CM data through the core service client, not the model service, so the
            // Managed value seen here is the one before the extender changes it.
            var client = new SessionAwareCoreServiceClient();
            client.Impersonate("");
            return (string)client.GetListXml("tcm:0-1-1", new OrganizationalItemItemsFilterData()).Attribute("Managed");
        }

        // Runs inside the web application: the configured data extenders of two pipelines.
        public static string Pipelines()
        {
            var first = new Pipeline().Extensions;
            // The == operator compares references here, so True means both pipelines hold the same
            // extender object rather than each building its own.
            return string.Join(",", first.Select(e => e.GetType().Name)) + "," + (first[0] == new Pipeline().Extensions[0]);
        }

        [Fact]
        public void DataExtendersAreBuiltOnceWhileTheConfigurationIsUnchanged()
        {
            Assert.Equal("CMEExtender,True", WebApp.Invoke(typeof(CmeExtenderTests), "Pipelines"));
        }
    }
}
