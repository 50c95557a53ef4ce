// The CME data extender (001) as the Web UI configuration joins it: each call goes through the Pipeline in an ASP.NET
// request of a signed-in CM user (ExtensionsHost.CmeModel), over the CM stand-in.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Backend.Tests.Extensions
{
    [Collection("Extensions")]
    public class CmeExtenderTests
    {
        private const string Tcm = "http://www.tridion.com/ContentManager/5.0";
        private const string Ns = "xmlns:tcm=\"" + Tcm + "\" xmlns:xlink=\"http://www.w3.org/1999/xlink\"";
        private static readonly XNamespace T = Tcm;
        private static readonly XNamespace Xlink = "http://www.w3.org/1999/xlink";

        private static string Param(string[] result, string name)
        {
            return result.Skip(1).Where(p => p.StartsWith(name + "=")).Select(p => p.Substring(name.Length + 1)).Single();
        }

        [Fact]
        public void GetListOfPublicationHidesCategoriesAndAddsTheCategoriesAndKeywordsNode()
        {
            var result = ExtensionsHost.Model().GetList("tcm:0-1-1", new[] { "tcm:2", "tcm:512" },
                "<tcm:ListItems " + Ns + " ID=\"tcm:0-1-1\" Managed=\"2562\"><tcm:Item ID=\"tcm:1-2-2\" Title=\"Building Blocks\" Type=\"2\"/><tcm:Item ID=\"tcm:1-20-512\" Title=\"Colours\" Type=\"512\"/></tcm:ListItems>");
            var list = XElement.Parse(result[0]);

            Assert.Equal("tcm:2", Param(result, "filter"));
            Assert.Equal("2050", (string)list.Attribute("Managed"));
            var items = list.Elements(T + "Item").ToList();
            Assert.Equal(new[] { "tcm:1-2-2", "catman-tcm:0-1-1" }, items.Select(i => (string)i.Attribute("ID")));
            Assert.Equal("Categories and Keywords", (string)items[1].Attribute("Title"));
            Assert.Equal("512", (string)items[1].Attribute("Managed"));
        }

        [Fact]
        public void GetListOfTheCategoriesNodeListsThePublicationsCategories()
        {
            var result = ExtensionsHost.Model().GetList("catman-tcm:0-1-1", null,
                "<tcm:ListItems " + Ns + " ID=\"tcm:0-1-1\" Managed=\"2562\"><tcm:Item ID=\"tcm:1-20-512\" Title=\"Colours\"/></tcm:ListItems>");
            var list = XElement.Parse(result[0]);

            Assert.Equal("tcm:0-1-1", Param(result, "id"));
            Assert.Equal("tcm:512", Param(result, "filter"));
            Assert.Equal("catman-tcm:0-1-1", (string)list.Attribute("ID"));
            Assert.Equal("512", (string)list.Attribute("Managed"));
            Assert.Equal("tcm:1-20-512", (string)list.Element(T + "Item").Attribute("ID"));
        }

        [Fact]
        public void FindItemPutsTheCategoriesNodeBetweenPublicationAndCategory()
        {
            var result = ExtensionsHost.Model().FindItem("tcm:1-21-1024", "tcm:0-1-1", "<ListItems><Item ID=\"tcm:0-1-1\"/><Item ID=\"tcm:1-20-512\"/><Item ID=\"tcm:1-21-1024\"/></ListItems>");

            Assert.Equal(new[] { "tcm:0-1-1", "catman-tcm:0-1-1", "tcm:1-20-512", "tcm:1-21-1024" }, XElement.Parse(result[0]).Elements("Item").Select(i => (string)i.Attribute("ID")));
        }

        [Fact]
        public void FindItemFromTheCategoriesNodeSearchesThePublication()
        {
            var result = ExtensionsHost.Model().FindItem("tcm:1-20-512", "catman-tcm:0-1-1", "<ListItems><Item ID=\"tcm:0-1-1\"/><Item ID=\"tcm:1-20-512\"/></ListItems>");

            Assert.Equal("tcm:0-1-1", Param(result, "fromId"));
            Assert.Equal(new[] { "catman-tcm:0-1-1", "tcm:1-20-512" }, XElement.Parse(result[0]).Elements("Item").Select(i => (string)i.Attribute("ID")));
        }

        [Fact]
        public void GetItemOfPublicationGivesItsRootsAndDropsTheCategoryManagedFlag()
        {
            var result = ExtensionsHost.Model().GetItem("tcm:0-1-1",
                "<tcm:Publication " + Ns + " ID=\"tcm:0-1-1\"><tcm:Info><tcm:AllowedActions><tcm:Actions Managed=\"1536\" xlink:title=\"Site\"/></tcm:AllowedActions></tcm:Info><tcm:Data><tcm:Title>Site</tcm:Title></tcm:Data></tcm:Publication>");
            var item = XElement.Parse(result[0]);

            var actions = item.Element(T + "Info").Element(T + "AllowedActions").Element(T + "Actions");
            Assert.Equal("1024", (string)actions.Attribute("Managed"));
            Assert.Equal("Site", (string)actions.Attribute(Xlink + "title"));
            var data = item.Element(T + "Data");
            Assert.Equal("tcm:1-2-2", (string)data.Element(T + "RootFolder"));
            Assert.Equal("tcm:1-3-4", (string)data.Element(T + "RootStructureGroup"));
            Assert.Equal("Site", (string)data.Element(T + "Title"));
        }

        [Fact]
        public void GetItemOfCategoryGivesTheCategoriesNodeAsParent()
        {
            var result = ExtensionsHost.Model().GetItem("tcm:1-20-512",
                "<tcm:Category " + Ns + " ID=\"tcm:1-20-512\"><tcm:Context><tcm:OrganizationalItem xlink:href=\"tcm:0-1-1\" xlink:title=\"Site\" xlink:type=\"simple\"/></tcm:Context></tcm:Category>");
            var parent = XElement.Parse(result[0]).Element(T + "Context").Element(T + "OrganizationalItem");

            Assert.Equal("catman-tcm:0-1-1", (string)parent.Attribute(Xlink + "href"));
            Assert.Equal("Categories and Keywords", (string)parent.Attribute(Xlink + "title"));
            Assert.Equal("simple", (string)parent.Attribute(Xlink + "type"));
        }

        [Fact]
        public void MultimediaTypeListGivesEachTypeItsIcon()
        {
            var result = ExtensionsHost.Model().GetList("tcm:0", new[] { "tcm:65544" }, "<tcm:ListItems " + Ns + "><tcm:Item ID=\"tcm:0-7-65544\" Title=\"PNG\" Icon=\"T65544\"/></tcm:ListItems>");

            Assert.Equal("T65544M7", (string)XElement.Parse(result[0]).Element(T + "Item").Attribute("Icon"));
        }

        [Fact]
        public void UserSettingsAreStoredAndReadWithRightsAndLocale()
        {
            var model = ExtensionsHost.Model();
            model.SetAllowedActions("tcm:0-1-1", 128);
            var before = XElement.Parse(model.GetUserSettings()[0]);
            Assert.Equal("<Cme><SearchMaxResults /><ToolbarMode /></Cme>", before.Element("Cme").ToString(SaveOptions.DisableFormatting));

            Assert.Equal("<Settings><Other /></Settings>", model.SaveUserSettings("<Settings><Cme><SearchMaxResults>50</SearchMaxResults></Cme><Other/></Settings>")[0]);

            var after = XElement.Parse(model.GetUserSettings()[0]);
            Assert.Equal("50", (string)after.Element("Cme").Element("SearchMaxResults"));
            var runtime = after.Element("Runtime");
            Assert.Equal("1", (string)runtime.Element("HasPublishRights"));
            Assert.Null(runtime.Element("IsAdministrator"));
            Assert.NotNull(runtime.Element("LocaleInfo").Element("shortDateFormat"));

            model.SignIn("DOMAIN\\admin");
            var admin = XElement.Parse(model.GetUserSettings()[0]);
            Assert.Equal("1", (string)admin.Element("Runtime").Element("IsAdministrator"));
            Assert.Equal("<Cme><SearchMaxResults /><ToolbarMode /></Cme>", admin.Element("Cme").ToString(SaveOptions.DisableFormatting));
        }

        private static string SaveMultimediaType(CmeModel model, int id, string uploaded)
        {
            string data = "<tcm:FileExtensions><tcm:FileExtension>x" + id + "</tcm:FileExtension></tcm:FileExtensions>";
            string upload = "<tcm:UploadedIcons><Icon size=\"16\">" + uploaded + "</Icon></tcm:UploadedIcons>";
            string xml = "<tcm:MultimediaType " + Ns + " ID=\"tcm:0-" + id + "-65544\"><tcm:Data>{0}</tcm:Data></tcm:MultimediaType>";
            model.SaveItem("tcm:0-" + id + "-65544", string.Format(xml, upload + data), string.Format(xml, data));
            return "Editors/CME/Themes/Default/Images/MMIcons/";
        }

        [Fact]
        public void SavingAMultimediaTypeWritesItsIconSetFromTheUploadedIcon()
        {
            var model = ExtensionsHost.Model();
            using (var icon = new Bitmap(16, 16))
            using (var stream = new MemoryStream())
            {
                using (var g = Graphics.FromImage(icon)) g.Clear(Color.Red);
                icon.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                model.WriteFile("Uploads/red16.png", stream.ToArray());
            }
            string icons = SaveMultimediaType(model, 41, "red16.png");

            foreach (int size in new[] { 16, 24, 32, 48 })
            {
                foreach (string name in new[] { "mt.41", "mm.x41" })
                {
                    using (var plain = new Bitmap(new MemoryStream(model.ReadFile(icons + name + "." + size + "x" + size + ".png"))))
                    using (var gray = new Bitmap(new MemoryStream(model.ReadFile(icons + name + "." + size + "x" + size + ".gray.png"))))
                    using (var checkedOut = new Bitmap(new MemoryStream(model.ReadFile(icons + name + ".checked-out." + size + "x" + size + ".png"))))
                    {
                        Assert.Equal(size, plain.Width);
                        Assert.Equal(Color.Red.ToArgb(), plain.GetPixel(size / 2, size / 2).ToArgb());
                        var g = gray.GetPixel(size / 2, size / 2);
                        Assert.True(g.R == g.G && g.G == g.B);
                        Assert.NotEqual(plain.GetPixel(0, size - 1).ToArgb(), checkedOut.GetPixel(0, size - 1).ToArgb());
                    }
                }
            }
        }

        [Fact]
        public void AnUnreadableUploadedIconReportsItsCause()
        {
            var model = ExtensionsHost.Model();
            model.WriteFile("Uploads/broken.png", new byte[] { 1, 2, 3 });
            var e = Assert.ThrowsAny<Exception>(() => SaveMultimediaType(model, 42, "broken.png"));

            Assert.StartsWith("Unable to create the icons of the Multimedia Type.", e.Message);
            Assert.NotNull(e.InnerException);
        }

        [Fact]
        public void DataExtendersAreBuiltOnceWhileTheConfigurationIsUnchanged()
        {
            var extenders = ExtensionsHost.Model().Pipelines();

            Assert.Equal("CMEExtender,EchoExtender", extenders[2]);
            Assert.Equal(extenders[0], extenders[1]);
        }
    }
}
