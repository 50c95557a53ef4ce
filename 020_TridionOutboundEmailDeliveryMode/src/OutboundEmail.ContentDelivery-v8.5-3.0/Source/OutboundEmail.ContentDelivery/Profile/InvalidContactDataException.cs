using System;

namespace Tridion.OutboundEmail.ContentDelivery.Profile
{
    /// <summary>
    /// Thrown by Contact.Save, carrying Garletor's validation message unchanged.
    /// </summary>
    public class InvalidContactDataException : Exception
    {
        public InvalidContactDataException(string message) : base(message)
        {
            
        }

        public InvalidContactDataException(string message, Exception innerException) : base(message, innerException)
        {
            
        }
    }
}
