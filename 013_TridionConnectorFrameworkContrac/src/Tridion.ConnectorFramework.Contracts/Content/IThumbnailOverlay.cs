using System.IO;
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Contracts.Content
{
    /// <summary>
    /// Defines where the overlay image should be placed and the overlay image
    /// </summary>
    public interface IThumbnailOverlay : IValueObject
    {
        /// <summary>
        /// The x co-ordinate to position the overlay based on the left of the image being 0
        /// </summary>
        int X { get; }
        /// <summary>
        /// The y co-ordinate to position the overlay based on the top of the image being 0
        /// </summary>
        int Y { get; }
        /// <summary>
        /// The width in pixels of the overlay image
        /// </summary>
        int Width { get; }
        /// <summary>
        /// The height in pixels of the overlay image
        /// </summary>
        int Height { get; }
        /// <summary>
        /// The image of the overlay in stream format
        /// </summary>
        Stream Image { get; }
    }
}
