using System;

namespace Garletor.Connectors.Common.Contract.Exception
{
    /// <summary>
    /// General authentication exception for connectors.
    /// </summary>
    [Serializable]
    [CLSCompliant(true)]
    public class ConnectorAuthenticationException : ConnectorException
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ConnectorAuthenticationException()
        {

        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">message</param>
        public ConnectorAuthenticationException(string message) : base(message)
        {

        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">message</param>
        /// <param name="inner">inner</param>
        public ConnectorAuthenticationException(string message, System.Exception inner) : base(message, inner)
        {

        }
    }
}
