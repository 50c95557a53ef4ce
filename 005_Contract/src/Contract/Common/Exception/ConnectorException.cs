using System;
using System.Runtime.Serialization;

namespace Garletor.Connectors.Common.Contract.Exception
{
    /// <summary>
    /// General exception for connectors.
    /// </summary>
    [Serializable]
    public class ConnectorException : System.Exception
    {
        /// <summary>
        /// Used only by the traceId constructor. Message "x" with traceId "t" becomes "message=x
        /// traceId=t", and a null traceId leaves the value empty. The other constructors pass the
        /// message through unchanged.
        /// </summary>
        private const string ExceptionMsgFormat = "message={0} traceId={1}";

        /// <summary>
        /// Constructor
        /// </summary>
        public ConnectorException() 
        {

        }
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">message</param>
        public ConnectorException(string message) : base(message)
        {

        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">message</param>
        /// <param name="inner">inner</param>
        public ConnectorException(string message, System.Exception inner) : base(message, inner)
        {

        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">message</param>
        /// <param name="traceId">traceId</param>
        /// <param name="inner">inner</param>
        public ConnectorException(string message, string traceId, System.Exception inner) : base(string.Format(ExceptionMsgFormat, message, traceId), inner)
        {

        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="info">info</param>
        /// <param name="context">context</param>
        protected ConnectorException(SerializationInfo info, StreamingContext context) : base(info, context)
        {

        }
    }
}
