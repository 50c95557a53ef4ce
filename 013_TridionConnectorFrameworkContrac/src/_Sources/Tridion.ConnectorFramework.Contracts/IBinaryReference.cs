using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Contracts
{
    /// <summary>
    /// Returned by UploadBinary and passed back to DownloadBinary. Namespace, type and id together
    /// locate the binary.
    /// </summary>
    public interface IBinaryReference : IValueObject
    {
        /// <summary>
        /// Unique identifier of the source system that originally uploaded the binary.
        /// </summary>
        string NamespaceId { get; }
        /// <summary>
        /// The entity type returned from upload call
        /// </summary>
        string Type { get; }
        /// <summary>
        /// The entity id returned from upload call
        /// </summary>
        string Id { get; }
    }
}
