/*
 * Exception that Contact.Save throws when the wrapped Save reports that the contact already
 * exists. Its constructors are internal, so only this assembly creates it.
 */
using System;

namespace Tridion.OutboundEmail.ContentDelivery.Profile
{
    [Serializable]
    public sealed class ContactAlreadyExistsException : Exception
    {
        internal ContactAlreadyExistsException(string message)
            : base(message)
        {

        }

        internal ContactAlreadyExistsException(string message, Exception innerException)
            : base(message, innerException)
        {

        }
    }
}
