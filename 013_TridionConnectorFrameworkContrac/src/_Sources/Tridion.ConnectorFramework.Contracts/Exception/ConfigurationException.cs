/*
 * Connector exception for configuration problems. Its three constructors pass the message, an
 * optional cause and an optional stack trace string unchanged to ConnectorException.
 */
namespace Tridion.ConnectorFramework.Contracts.Exception
{
    public class ConfigurationException : ConnectorException
    {
        public ConfigurationException(string message) : base(message)
        {
        }

        public ConfigurationException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public ConfigurationException(string message, string stackTrace, System.Exception cause) : base(message,
            stackTrace, cause)
        {
        }
    }
}
