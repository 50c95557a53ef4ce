/*
 * Sends requests through the web app to the handlers for configuration and resources and checks
 * their output. The config, core and models bundles are fetched from Resources.axd, selected by
 * the cnt parameter. Other tests cover script and stylesheet serving, list XML and XSLT merging,
 * localized strings, conditional GETs, uploaded files and text downloads. Most tests use the
 * shared app through WebApp.Get. One test runs against a fresh copy through WithChangedCopy so
 * that earlier requests cannot affect what it sees.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

namespace Backend.Tests.Web
{
    // The configuration and the resource handlers of 022, through ASP.NET over web/.
    public class HandlerTests
    {
        [Fact]
        public void ConfigBundleExposesPathsVersionAndMergedEditorsAndModels()
        {
            var r = WebApp.Get("/Core/Resources.axd?cnt=config");
            Assert.Equal(200, r.Status);
            Assert.Contains("$config.CorePath = \"/Core/\";", r.Text);
            Assert.Contains("$config.Version = \"8.1.0\";", r.Text);
            Assert.Contains("theme: \"/Editors/Sample/Themes/Default/\"", r.Text);
            Assert.Contains("edittypes:{\"tcm:16\":{url:\"Views/Item.aspx\"", r.Text);
            Assert.Contains("\"Sample\": {\nvdir: \"/Models/Sample/\"", r.Text);
            Assert.Contains("$config.DefaultEditor = \"Sample\";", r.Text);
        }

        [Fact]
        public void CoreAndModelBundlesJoinTheGroupsFiles()
        {
            var core = WebApp.Get("/Core/Resources.axd?cnt=core").Text;
            // The type registration must come before the $config declaration within the joined
            // core bundle.
            Assert.True(core.IndexOf("Tridion.Type = ") < core.IndexOf("var $config"));
            Assert.DoesNotContain("Tridion.Standalone", core);
            // sav=1 asks for the standalone form, which adds the Standalone flag and still
            // includes $config.
            var standalone = WebApp.Get("/Core/Resources.axd?cnt=core&sav=1").Text;
            Assert.Contains("Tridion.Standalone = true;", standalone);
            Assert.Contains("var $config", standalone);
            var models = WebApp.Get("/Core/Resources.axd?cnt=models");
            Assert.Equal("text/javascript", models.Header("Content-Type").Split(';')[0]);
            Assert.Contains("$config.registerItemTypes(\"^tcm:\", \"Sample.Model.ItemFactory\"", models.Text);
        }

        [Fact]
        public void JsAndCssFilesAreServedCssUrlsMadeAbsolute()
        {
            var js = WebApp.Get("/Core/Scripts/Core.js");
            Assert.Equal(200, js.Status);
            Assert.StartsWith("text/javascript", js.Header("Content-Type"));
            Assert.Contains("var $commands", js.Text);
            var css = WebApp.Get("/Editors/Sample/Themes/Default/Styles/Editor.css");
            Assert.StartsWith("text/css", css.Header("Content-Type"));
            // A relative url() in the stylesheet is rewritten to an absolute path under the theme
            // folder.
            Assert.Contains("url(/Editors/Sample/Themes/Default/Icons/folder_16.png)", css.Text);
        }

        [Fact]
        public void AServedScriptLeavesThePageBundleAsItWas()
        {
            // on a fresh back end: a core script served first, then the editor page's bundle, which carries editor scripts only
            string bundle = WebApp.WithChangedCopy(dir => { }, client =>
            {
                client.GetAsync("/Core/Scripts/Core.js").Result.EnsureSuccessStatusCode();
                return client.GetStringAsync("/Editors/Sample/Views/Default.aspx?mode=js").Result;
            });
            Assert.Contains("$config.CurrentView", bundle);
            // Serving Core.js first must not cause core scripts to leak into the editor page
            // bundle.
            Assert.DoesNotContain("var $commands", bundle);
        }

        [Fact]
        public void ListXmlGetsTheExtensionColumnsOfItsView()
        {
            var plain = WebApp.Get("/Editors/Sample/Lists/Items.xml").Text;
            Assert.Contains("id=\"Type\"", plain);
            Assert.DoesNotContain("id=\"Size\"", plain);
            var extended = WebApp.Get("/Editors/Sample/Lists/Items.xml?forView=Dashboard");
            Assert.Equal("application/xml", extended.Header("Content-Type").Split(';')[0]);
            // For the Dashboard view the Type column is removed and Size is inserted before
            // Modified.
            Assert.DoesNotContain("id=\"Type\"", extended.Text);
            Assert.Contains("id=\"Size\" type=\"data\" title=\"View\"", extended.Text);
            Assert.True(extended.Text.IndexOf("id=\"Size\"") < extended.Text.IndexOf("id=\"Modified\""));
        }

        [Fact]
        public void XsltInlinesIncludesAndAppendsStylesheetExtensions()
        {
            var r = WebApp.Get("/Editors/Sample/Xslt/Item.xslt").Text;
            Assert.DoesNotContain("xsl:include", r);
            // The included template is inlined ahead of the main template, and the footer template
            // is appended after it.
            Assert.True(r.IndexOf("match=\"*[@Title]\"") < r.IndexOf("match=\"/\""));
            Assert.True(r.IndexOf("match=\"/\"") < r.IndexOf("name=\"footer\""));
            Assert.Contains("<div class=\"footer\">Refresh</div>", r);
        }

        [Fact]
        public void LocalizedStringsFollowTheBrowserLanguage()
        {
            var en = WebApp.Get("/Editors/Sample/stringresources.js");
            Assert.Contains("Tridion.LocalizedStrings[\"CoreStrings\"]", en.Text);
            Assert.Contains("\"Refresh\":\t\"Refresh\"", en.Text);
            Assert.Contains("\"tcm:16\":\"View\"", en.Text);
            var nl = WebApp.Get("/Editors/Sample/stringresources.js", "Accept-Language: nl");
            // With Accept-Language nl the translated string is returned in place of the English
            // one.
            Assert.Contains("\"Refresh\":\t\"Vernieuwen\"", nl.Text);
            Assert.Contains("\"Of\":\t\"of\"", nl.Text);
        }

        [Fact]
        public void StaticFileAnswers304WhenNotModified()
        {
            var first = WebApp.Get("/Core/Images/logo.png");
            Assert.Equal(200, first.Status);
            Assert.Equal(File.ReadAllBytes(WebApp.File("Core/Images/logo.png")), first.Body);
            // Sending back the first response's Last-Modified value as If-Modified-Since must give
            // 304 with an empty body.
            var again = WebApp.Get("/Core/Images/logo.png", "If-Modified-Since: " + first.Header("Last-Modified"));
            Assert.Equal(304, again.Status);
            Assert.Empty(again.Body);
        }

        [Fact]
        public void UploadedFileComesFromTheUsersUploadFolderOnly()
        {
            var r = WebApp.Get("/UploadedFile.axd?fileName=sample.png");
            Assert.Equal("image/png", r.Header("Content-Type").Split(';')[0]);
            Assert.Equal(File.ReadAllBytes(WebApp.File("Uploads/anonymous/sample.png")), r.Body);
            // A file name that climbs out of the upload folder gets an empty body and no file
            // content.
            Assert.Empty(WebApp.Get("/UploadedFile.axd?fileName=../../web.config").Body);
        }

        [Fact]
        public void DownloadTextSendsUnicodeContentAsAnAttachment()
        {
            var r = WebApp.Send("POST", "/DownloadText.axd", "fileName=my%20notes.txt&content=h%C3%A9&isUnicode=1", "Content-Type: application/x-www-form-urlencoded");
            // The space in the file name becomes a hyphen in the attachment name.
            Assert.Equal("attachment; filename=my-notes.txt", r.Header("Content-Disposition"));
            // isUnicode=1 encodes the content as UTF-16 little-endian via Encoding.Unicode, with
            // no byte order mark, since GetBytes adds none.
            Assert.Equal(Encoding.Unicode.GetBytes("hé"), r.Body);
            var utf8 = WebApp.Get("/DownloadText.axd?fileName=a.txt&content=h%C3%A9");
            Assert.Equal(Encoding.UTF8.GetBytes("hé"), utf8.Body);
            // A .bat name gets .txt appended, so the download is saved as a text file.
            Assert.Equal("attachment; filename=setup.bat.txt", WebApp.Get("/DownloadText.axd?fileName=setup.bat&content=x").Header("Content-Disposition"));
        }
    }
}
