/*
 * Connector exception for a result that is too large. Like its siblings, it only forwards the
 * message, cause and stack trace to ConnectorException.
 */
namespace Tridion.ConnectorFramework.Contracts.Exception
{
    public class ResultTooLargeException : ConnectorException
    {
        public ResultTooLargeException(string message) : base(message)
        {
        }

        public ResultTooLargeException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public ResultTooLargeException(string message, string stackTrace, System.Exception cause) : base(message,
            stackTrace, cause)
        {
        }
    }
}
