using System.IO;
using System.Threading.Tasks;
using Tridion.ConnectorFramework.Contracts.Capabilities;

namespace Tridion.ConnectorFramework.Contracts.Content.Capabilities
{
    /// <summary>
    /// This service is provided by the connector manager. It takes height before width, and swapped
    /// int arguments still compile.
    /// </summary>
    public interface IResizeImageCapability: IConnectorManagerCapability
    {
        /// <summary>
        /// Resizes an image to the passed in height/width.
        /// </summary>
        /// <param name="image">Input image to be resized.</param>
        /// <param name="height">Height of resized image.</param>
        /// <param name="width">Width of resized image.</param>
        Task<Stream> ResizeImage(Stream image, int height, int width);
    }
}
