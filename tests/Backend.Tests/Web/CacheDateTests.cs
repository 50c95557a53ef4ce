/*
 * Tests the Last-Modified dates and 304 answers of the web app through real requests. Each test
 * changes the write times of files in the served copy, waits one monitor period so the change is
 * noticed, and then sends If-Modified-Since dates to see whether the server answers 200 or 304. A
 * 200 for If-Modified-Since set to now means the resource's date is later than the current time.
 */
using System;
using System.IO;
using System.Threading;
using Xunit;

namespace Backend.Tests.Web
{
    // The dates behind Last-Modified and 304 answers: a bundle or file is as new as the newest thing it is made of.
    // The configuration's file monitor checks every second (PT1S), so each test waits just over that after touching files.
    public class CacheDateTests
    {
        /// <summary>
        /// Used after every change to file times, before the request that must see the change.
        /// </summary>
        private static readonly TimeSpan Monitor = TimeSpan.FromMilliseconds(1200);

        private static string Now()
        {
            // HTTP dates use the RFC 1123 form in UTC, which is what "R" produces.
            return DateTime.UtcNow.ToString("R");
        }

        [Theory]
        [InlineData("js")]
        [InlineData("css")]
        public void PageBundleIsNewerThanItsChangedPage(string mode)
        {
            string url = "/Editors/Sample/Views/Default.aspx?mode=" + mode;
            Assert.Equal(200, WebApp.Get(url).Status);
            // Moving the page 5 seconds into the future makes the bundle newer than "now", so the
            // conditional request must return 200 and not 304.
            File.SetLastWriteTime(WebApp.File("Editors/Sample/Views/Default.aspx"), DateTime.Now.AddSeconds(5));
            Thread.Sleep(Monitor);
            Assert.Equal(200, WebApp.Get(url, "If-Modified-Since: " + Now()).Status);
        }

        [Fact]
        public void ListXmlIsNewerThanItsFileWhenTheConfigurationIs()
        {
            var old = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Local);
            File.SetLastWriteTime(WebApp.File("Editors/Sample/Lists/Items.xml"), old);
            Thread.Sleep(Monitor);
            string url = "/Editors/Sample/Lists/Items.xml?forView=Dashboard";
            // Only the name=value part of the cookie is sent back; the attributes after the first
            // ';' are dropped.
            string cookie = WebApp.Get(url).Header("Set-Cookie").Split(';')[0];
            // A date equal to the file's 2020 time still gets 200 and the full list, so the list's
            // date comes from something newer than the file.
            var again = WebApp.Get(url, "Cookie: " + cookie, "If-Modified-Since: " + old.ToUniversalTime().ToString("R"));
            Assert.Equal(200, again.Status);
            Assert.Contains("id=\"Size\"", again.Text);
            // With a date of now, nothing is newer, so the server answers 304.
            Assert.Equal(304, WebApp.Get(url, "Cookie: " + cookie, "If-Modified-Since: " + Now()).Status);
        }

        [Fact]
        public void XsltKeepsTheTimeOfItsNewestFile()
        {
            var newest = new DateTime(2022, 1, 1, 0, 0, 0, DateTimeKind.Local);
            File.SetLastWriteTime(WebApp.File("Editors/Sample/Xslt/Item.xslt"), newest);
            // The two other stylesheets are two years older, so the expected Last-Modified is the
            // date of Item.xslt. All three dates fall on whole seconds, so the HTTP date loses
            // nothing.
            File.SetLastWriteTime(WebApp.File("Editors/Sample/Xslt/Title.xslt"), newest.AddYears(-2));
            File.SetLastWriteTime(WebApp.File("Editors/SampleExtensions/Xslt/Footer.xslt"), newest.AddYears(-2));
            Thread.Sleep(Monitor);
            WebApp.Get("/Editors/Sample/Xslt/Item.xslt");
            Thread.Sleep(Monitor);
            var r = WebApp.Get("/Editors/Sample/Xslt/Item.xslt");
            Assert.Equal(newest.ToUniversalTime(), DateTime.Parse(r.Header("Last-Modified")).ToUniversalTime());
        }
    }
}
