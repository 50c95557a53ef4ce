using System.IO;
using System.Web;
using Tridion.ConnectorFramework.Contracts.Content;
using Tridion.Remoting.Contracts;

namespace Garletor.Connectors.Tridion.BrightcoveConnector.Entities
{
    /// <summary>
    /// The ThumbnailOverlay entity.
    /// </summary>
    public class BrightcoveThumbnailOverlay : IThumbnailOverlay, IValueObject
    {
        /// <summary>
        /// Gets and sets the X.
        /// </summary>
        public virtual int X { get; set; }

        /// <summary>
        /// Gets and sets the Y.
        /// </summary>
        public virtual int Y { get; set; }

        /// <summary>
        /// Gets and sets the Width.
        /// </summary>
        public virtual int Width { get; set; }

        /// <summary>
        /// Gets and sets the Height.
        /// </summary>
        public virtual int Height { get; set; }

        /// <summary>
        /// Gets and sets the image.
        /// </summary>
        public virtual Stream Image { get; set; }

    }
}
