using System.Collections.Generic;
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Contracts.Content
{
    /// <summary>
    /// Model of a multimedia content.
    /// </summary>
    public interface IMultimedia : IContent
    {
        /// <summary>
        /// Optional. Content type as defined by RFC 2045
        /// </summary>
        string ContentType { get; }

        /// <summary>
        /// Pixel width. Should be 0 if items are not images.
        /// </summary>
        int Width { get; }

        /// <summary>
        /// Pixel height. Should be 0 if items are not images.
        /// </summary>
        int Height { get; }

        /// <summary>
        /// Filename is the name of the source file used to create the entity. This may be available
        /// if the CMS has the ability to save the original file name. If the CMS has no notion of 
        /// a filename or it does not save it, a constructed filename should be returned that will 
        /// be provided by the system when the user requests a download
        /// </summary>
        string Filename { get; }

        /// <summary>
        /// The internal identifier of the binary in the CMS.
        /// </summary>
        IBinaryReference BinaryReference { get; }

        /// <summary>
        /// A list of variants for the multimedia.
        /// </summary>
        IList<IMultimediaVariant> Variants { get; }
    }
    
    /// <summary>
    /// Optional options for multimedia downloads.
    /// </summary>
    public interface IMultimediaDownloadOptions: IBinaryDownloadOptions
    {
        /// <summary>
        /// Requests an image to be dynamically resized; returns an error if this is not supported.
        /// </summary>
        int MaxWidth { get;  }
    
        /// <summary>
        /// Requests an image to be dynamically resized; returns an error if this is not supported.
        /// </summary>
        int MaxHeight { get; }
    }

    /// <summary>
    /// Metadata of an image variant.
    /// </summary>
    public interface IMultimediaVariant : IMultimedia
    {
        /// <summary>
        /// Variant type of the item.
        /// </summary>
        string VariantType { get; }
    }
}
