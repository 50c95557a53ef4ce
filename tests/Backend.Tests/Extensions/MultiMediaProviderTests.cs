// MultiMediaProvider (registered in web/web.config) serving an item of the CM stand-in (web/App_Data) through
// ASP.NET over web/: the binary, a thumbnail (made, then served from the thumbnail directory), a padded thumbnail.
using System.Drawing;
using System.IO;
using Backend.Tests.Web;
using Xunit;

namespace Backend.Tests.Extensions
{
    /// <summary>
    /// The three Extensions test classes share this collection, so xUnit runs them one after
    /// another rather than in parallel; all of them drive the same web application and its data.
    /// </summary>
    [Collection("Extensions")]
    public class MultiMediaProviderTests
    {
        public MultiMediaProviderTests()
        {
            // xUnit makes a new instance for every test, so each test starts with no thumbnail
            // directory and its first thumbnail request has to make the file instead of finding
            // one left by another test.
            string thumbnails = Path.Combine(WebApp.Dir, "Thumbnails");
            if (Directory.Exists(thumbnails)) Directory.Delete(thumbnails, true);
        }

        /// <summary>
        /// Fails unless the response is a 200 with a PNG content type, then decodes the body; the
        /// caller disposes the Bitmap, and a body that is not a readable image makes the Bitmap
        /// constructor throw.
        /// </summary>
        private static Bitmap Image(Servers.WebResponseData response)
        {
            Assert.Equal(200, response.Status);
            Assert.StartsWith("image/png", response.Header("Content-Type"));
            return new Bitmap(new MemoryStream(response.Body));
        }

        [Fact]
        public void ServesAComponentsBinary()
        {
            var response = WebApp.Get("/MultimediaProvider.axd?uri=tcm:1-10&target=download");

            Assert.Equal(File.ReadAllBytes(Path.Combine(WebApp.Dir, "App_Data", "ContentManager", "logo.png")), response.Body);
            Assert.Contains("logo.png", response.Header("Content-Disposition"));
            // Decoding the body shows the download is a readable PNG; the empty block only
            // disposes it.
            using (Image(response)) { }
        }

        [Fact]
        public void ServesAThumbnailAndKeepsItInTheThumbnailDirectory()
        {
            using (var thumbnail = Image(WebApp.Get("/MultimediaProvider.axd?uri=tcm:1-10&mode=thumb&maxwidth=20&maxheight=20&modified=20240102T030405&state=P1")))
            {
                // The source is 40 by 24 (the size served below), so fitting it into a 20 by 20
                // box halves both sides to 20 by 12 and keeps the aspect ratio instead of
                // stretching it to a square.
                Assert.Equal(new Size(20, 12), thumbnail.Size);
            }
            // The expected name carries the escaped uri, the modified value rewritten as
            // 2024-01-02T03:04:05 and state P1 written as Published.
            string cached = Path.Combine(WebApp.Dir, "Thumbnails", "tcm%3A1-10.2024-01-02T03%3A04%3A05.Published.png");
            Assert.True(File.Exists(cached));

            // Overwriting the cached thumbnail with the full-size logo shows that the repeated
            // request serves the cached file: it comes back at 40 by 24, not as a fresh 20 by 12
            // thumbnail.
            File.WriteAllBytes(cached, File.ReadAllBytes(Path.Combine(WebApp.Dir, "App_Data", "ContentManager", "logo.png")));
            using (var again = Image(WebApp.Get("/MultimediaProvider.axd?uri=tcm:1-10&mode=thumb&maxwidth=20&maxheight=20&modified=20240102T030405&state=P1")))
            {
                Assert.Equal(new Size(40, 24), again.Size);
            }
        }

        [Fact]
        public void PadsAThumbnailOfASmallerImage()
        {
            using (var thumbnail = Image(WebApp.Get("/MultimediaProvider.axd?uri=tcm:1-10&mode=thumb&maxwidth=80&maxheight=80&modified=20240102T030406")))
            {
                // The 40 by 24 source is smaller than the 80 by 80 box, yet the result has the
                // full box size, and the pixel at (2,2) has alpha 0, so the added area is
                // transparent padding.
                Assert.Equal(new Size(80, 80), thumbnail.Size);
                Assert.Equal(0, thumbnail.GetPixel(2, 2).A);
            }
        }
    }
}
