/*
 * Connector exception for an entity that already exists. Its constructors only forward the
 * message, the inner cause and the stack trace string to ConnectorException.
 */
namespace Tridion.ConnectorFramework.Contracts.Exception
{
    public class EntityAlreadyExistsException : ConnectorException
    {
        public EntityAlreadyExistsException(string message) : base(message)
        {
        }

        public EntityAlreadyExistsException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public EntityAlreadyExistsException(string message, string stackTrace, System.Exception cause) : base(message,
            stackTrace, cause)
        {
        }
    }
}
