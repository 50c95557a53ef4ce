using System.Threading.Tasks;

namespace Tridion.ConnectorFramework.Contracts.Capabilities
{
    /// <summary>
    /// Defines an API to download binaries.
    /// </summary>
    public interface IDownloadBinaryCapability : IConnectorCapability
    {
        /// <summary>
        /// Downloads an entity from the CMS.
        /// </summary>
        /// <param name="binaryReference">An internal identifier that's passed to the caller in the binary's metadata.</param>
        /// <param name="options">Options for session downloads (copies).</param>
        /// <param name="context">Call context.</param>
        /// <returns>The binary content and metadata.</returns>
        Task<IBinary> DownloadBinary(IBinaryReference binaryReference, IBinaryDownloadOptions options = null, IConnectorContext  context = null);
    }
}
