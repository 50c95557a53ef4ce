/*
 * Connector exception for validation failures. It adds no members; its constructors pass message,
 * cause and stack trace through to ConnectorException.
 */
namespace Tridion.ConnectorFramework.Contracts.Exception
{
    public class ValidationException : ConnectorException
    {
        public ValidationException(string message) : base(message)
        {
        }

        public ValidationException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public ValidationException(string message, string stackTrace, System.Exception cause) : base(message,
            stackTrace, cause)
        {
        }
    }
}
