/*
 * Exception that Contact's lookups and Save throw when the contact cannot be identified. Every
 * throw site in Contact uses the same fixed message.
 */
using System;

namespace Tridion.OutboundEmail.ContentDelivery.Profile
{
    public class ContactNotIdentifiableException : Exception
    {
        public ContactNotIdentifiableException(string message)
            : base(message)
        {

        }

        public ContactNotIdentifiableException(string message, Exception innerException)
            : base(message, innerException)
        {

        }
    }
}
