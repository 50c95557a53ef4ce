/*
 * Inside this namespace the simple name SystemException binds to this class rather than
 * System.SystemException, and SystemUnavailableException derives from it.
 */
namespace Tridion.ConnectorFramework.Contracts.Exception
{
    public class SystemException : ConnectorException
    {
        public SystemException(string message) : base(message)
        {
        }

        public SystemException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public SystemException(string message, string stackTrace, System.Exception cause) : base(message, stackTrace, cause)
        {
        }
    }
}
