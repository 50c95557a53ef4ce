using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Tridion.ConnectorFramework.Contracts.Capabilities;

namespace Tridion.ConnectorFramework.Contracts.Content.Capabilities
{
    /// <summary>
    /// This service is offered by the connector manager, and connectors get it through the list
    /// passed to IConnector.Initialize. It takes width before height, the reverse of ResizeImage.
    /// </summary>
    public interface ICreateThumbnailCapability : IConnectorManagerCapability
    {
        /// <summary>
        /// Returns a resized image of the image passed in, of the desired width/height. It optionally crops and overlays images.
        /// </summary>
        /// <param name="width">Desired width of the resized image, in pixels.</param>
        /// <param name="height">Desired height of the resized image, in pixels.</param>
        /// <param name="image">Input image.</param>
        /// <param name="thumbnailOverlays">Regions of the image to overlay a new image.</param>
        /// <returns>Image stream.</returns>
        Task<Stream> CreateThumbnailImage(int width, int height, Stream image, IEnumerable<IThumbnailOverlay> thumbnailOverlays = null);
    }
}
