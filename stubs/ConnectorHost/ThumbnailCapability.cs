// Stands in for the Connector Framework host's ICreateThumbnailCapability (the image resizer the host hands to
// connectors): scales the image to fit width x height, keeping its aspect ratio, then draws the overlays.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Threading.Tasks;
using Tridion.ConnectorFramework.Contracts.Content;
using Tridion.ConnectorFramework.Contracts.Content.Capabilities;

namespace ConnectorHost
{
    public class ThumbnailCapability : ICreateThumbnailCapability
    {
        public Task<Stream> CreateThumbnailImage(int width, int height, Stream image, IEnumerable<IThumbnailOverlay> thumbnailOverlays = null)
        {
            using (var source = Image.FromStream(image))
            {
                var scale = System.Math.Min((double)width / source.Width, (double)height / source.Height);
                var w = System.Math.Max(1, (int)System.Math.Round(source.Width * scale));
                var h = System.Math.Max(1, (int)System.Math.Round(source.Height * scale));
                using (var target = new Bitmap(w, h))
                {
                    using (var graphics = Graphics.FromImage(target))
                    {
                        graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        graphics.DrawImage(source, 0, 0, w, h);
                        foreach (var overlay in thumbnailOverlays ?? new IThumbnailOverlay[0])
                        {
                            using (var overlayImage = Image.FromStream(overlay.Image))
                            {
                                graphics.DrawImage(overlayImage, overlay.X, overlay.Y, overlay.Width, overlay.Height);
                            }
                        }
                    }
                    var result = new MemoryStream();
                    target.Save(result, source.RawFormat.Guid == System.Drawing.Imaging.ImageFormat.Jpeg.Guid ? System.Drawing.Imaging.ImageFormat.Jpeg : System.Drawing.Imaging.ImageFormat.Png);
                    result.Position = 0;
                    return Task.FromResult<Stream>(result);
                }
            }
        }
    }
}
