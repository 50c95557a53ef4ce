using System.Threading.Tasks;

namespace Tridion.ConnectorFramework.Contracts.Capabilities
{
    /// <summary>
    /// Defines an API to upload binaries.
    /// </summary>
    public interface IUploadBinaryCapability : IConnectorCapability
    {
        /// <summary>
        /// Uploads a binary to the CMS, returning the result of that upload.
        /// </summary>
        /// <param name="binary">The binary contents and metadata to upload.</param>
        /// <param name="context">Call context.</param>
        /// <returns>The binary reference created during the upload</returns>        
        Task<IBinaryReference> UploadBinary(IBinary binary, IConnectorContext context = null);
    }
}
