using System.IO;
using Tridion.ConnectorFramework.Contracts;

namespace Tridion.ConnectorFramework.Connector.SDK
{
    /// <summary>
    /// Represents a binary that can be downloaded from a connector. The binary consists of a <see cref="Stream">stream</see>, <see cref="ContentType">content type</see> and <see cref="ContentLength">content length</see>.
    /// </summary>
    /// <remarks>
    /// The following snippet assumes a connector has an <see cref="IContentCapability"/>. It illustrates how to access a binary's contents.
    /// <code>
    ///  var binary = await contentCapability.GetBinary(userContext, new EntityIdentityWithVersion { Id = "42:my-media:4242", VersionId = "1"});
    ///  using (var fileStream = File.OpenWrite(@"C:\Temp\out\image.jpg"))
    ///  {
    ///     await binary.Stream.CopyToAsync(fileStream);
    ///  }
    /// </code>
    /// </remarks>
    public class Binary : IBinary
    {
        /// <summary>
        /// Gets or sets the stream over the binary's contents.
        /// It is your responsibility to dispose the stream when you're done with it.
        /// </summary>
        public Stream Stream { get; set; }

        /// <summary>
        /// Gets or sets the length of the content in bytes.
        /// </summary>
        public int ContentLength { get; set; }

        /// <summary>
        /// Gets or sets the content type of the binary.
        /// </summary>
        public string ContentType { get; set; }
    }
}
