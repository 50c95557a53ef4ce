/*
 * Connector exception for an entity that cannot be found. Message, cause and stack trace go
 * unchanged to the ConnectorException constructors; it holds nothing else.
 */
namespace Tridion.ConnectorFramework.Contracts.Exception
{
    public class EntityNotFoundException : ConnectorException
    {
        public EntityNotFoundException(string message) : base(message)
        {
        }

        public EntityNotFoundException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public EntityNotFoundException(string message, string stackTrace, System.Exception cause) : base(message,
            stackTrace, cause)
        {
        }
    }
}
