/*
 * Specialises this namespace's SystemException rather than the .NET one, so a catch of that
 * SystemException also catches this exception.
 */
namespace Tridion.ConnectorFramework.Contracts.Exception
{
    public class SystemUnavailableException : SystemException
    {
        public SystemUnavailableException(string message) : base(message)
        {
        }

        public SystemUnavailableException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public SystemUnavailableException(string message, string stackTrace, System.Exception cause) : base(message,
            stackTrace, cause)
        {
        }
    }
}
