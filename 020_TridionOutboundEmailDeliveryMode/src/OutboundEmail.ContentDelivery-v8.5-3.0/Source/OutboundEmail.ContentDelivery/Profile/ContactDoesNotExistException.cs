/*
 * Exception that Contact's three lookups throw when the wrapped lookup finds no contact. The
 * message names the value that was searched for.
 */
using System;

namespace Tridion.OutboundEmail.ContentDelivery.Profile
{
    public class ContactDoesNotExistException : Exception
    {
        public ContactDoesNotExistException(string message) : base(message)
        {
            
        }

        public ContactDoesNotExistException(string message, Exception innerException) : base(message, innerException)
        {
            
        }
    }
}
