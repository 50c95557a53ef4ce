/*
 * Connector exception for binary downloads. It adds no state; every constructor forwards its
 * message, cause and stack trace to ConnectorException unchanged.
 */
namespace Tridion.ConnectorFramework.Contracts.Exception
{
    public class DownloadBinaryException : ConnectorException
    {
        public DownloadBinaryException(string message) : base(message)
        {
        }

        public DownloadBinaryException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public DownloadBinaryException(string message, string stackTrace, System.Exception cause) : base(message,
            stackTrace, cause)
        {
        }
    }
}
