using System;

namespace Tridion.OutboundEmail.ContentDelivery
{
    /// <summary>
    /// Exception will be thrown if an error occurs during Audience Manager processing of requests.
    /// </summary>
    public class AudienceManagementException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AudienceManagementException"/> class. 
        /// </summary>
        /// <param name="message">The message.</param>
        public AudienceManagementException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AudienceManagementException"/> class. 
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="ex">The exception.</param>
        public AudienceManagementException(string message, Exception ex)
            : base(message, ex)
        {
        }
    }
}
