/*
 * Abstract base of the connector exception types. Its constructors are protected, so only a
 * subclass can create one; they forward message, cause and stack trace to ExceptionBase.
 */
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Contracts.Exception
{
    public abstract class ConnectorException : ExceptionBase
    {
        protected ConnectorException(string message) : base(message)
        {
        }

        protected ConnectorException(string message, System.Exception cause) : base(message, cause)
        {
        }

        protected ConnectorException(string message, string stackTrace, System.Exception cause) : base(message, stackTrace, cause)
        {
        }
    }
}
