using System.IO;
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Contracts
{
    /// <summary>
    /// Binaries are streams of bytes.
    /// </summary>
    public interface IBinary : IValueObject
    {
        /// <summary>
        /// Contents stream
        /// </summary>
        Stream Stream { get; }

        /// <summary>
        /// Size of the binary content, in bytes
        /// </summary>
        int ContentLength { get; }

        /// <summary>
        /// MIME content type of the binary content
        /// </summary>
        string ContentType { get; }
    }
}
