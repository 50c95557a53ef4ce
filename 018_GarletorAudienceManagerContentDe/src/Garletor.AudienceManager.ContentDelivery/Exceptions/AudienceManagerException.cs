/*
 * Defines the typed errors of Audience Manager, all derived from AudienceManagerException so that
 * callers can catch them together or one by one. GetAudienceManagerException picks the type by the
 * leading word of the service's error text. ExceptionMessages looks through an exception and all
 * its inner exceptions for the error codes of the OAuth token service.
 */
using System;

namespace Garletor.AudienceManager.ContentDelivery.Exceptions
{
    /// <summary>
    /// Thrown when Audience Manager cannot handle a request.
    /// </summary>
    [Serializable]
    public class AudienceManagerException : Exception
    {
        public AudienceManagerException(string message)
            : base(message)
        {
        }

        public AudienceManagerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Maps the error text of the Audience Manager service (it starts with the error's name) to the typed exception;
        /// null when the text names none.
        /// </summary>
        public static AudienceManagerException GetAudienceManagerException(string message)
        {
            // Null or empty text names no error, so the caller gets null and has to keep its own
            // exception.
            if (string.IsNullOrEmpty(message))
            {
                return null;
            }
            // Prefixes are compared ordinally and case-sensitively, so "ContactDoesNotExist: id 5"
            // maps to ContactDoesNotExistException while "contactdoesnotexist" maps to nothing.
            if (message.StartsWith("ContactAlreadyExists", StringComparison.Ordinal))
            {
                return new ContactAlreadyExistsException(message);
            }
            if (message.StartsWith("ContactDoesNotExist", StringComparison.Ordinal))
            {
                return new ContactDoesNotExistException(message);
            }
            if (message.StartsWith("ContactNotIdentifiable", StringComparison.Ordinal))
            {
                return new ContactNotIdentifiableException(message);
            }
            if (message.StartsWith("InvalidContactData", StringComparison.Ordinal))
            {
                return new InvalidContactDataException(message);
            }
            if (message.StartsWith("SegmentDoesNotExist", StringComparison.Ordinal))
            {
                return new SegmentDoesNotExistException(message);
            }
            // Any other text, including a known name that is not at the start, yields null.
            return null;
        }
    }

    [Serializable]
    public class ContactAlreadyExistsException : AudienceManagerException
    {
        public ContactAlreadyExistsException(string message) : base(message) { }
    }

    [Serializable]
    public class ContactDoesNotExistException : AudienceManagerException
    {
        public ContactDoesNotExistException(string message) : base(message) { }
    }

    [Serializable]
    public class ContactNotIdentifiableException : AudienceManagerException
    {
        public ContactNotIdentifiableException(string message) : base(message) { }
    }

    [Serializable]
    public class InvalidContactDataException : AudienceManagerException
    {
        public InvalidContactDataException(string message) : base(message) { }

        public InvalidContactDataException(string message, Exception innerException) : base(message, innerException) { }
    }

    [Serializable]
    public class SegmentDoesNotExistException : AudienceManagerException
    {
        public SegmentDoesNotExistException(string message) : base(message) { }
    }

    /// <summary>
    /// Recognises the OAuth token service's errors in an exception chain.
    /// </summary>
    public static class ExceptionMessages
    {
        public static bool IsIncorrectCredentialsException(Exception exception)
        {
            return Contains(exception, "invalid_client");
        }

        /// <summary>
        /// Either code counts as a rejected grant.
        /// </summary>
        public static bool IsInvalidGrantException(Exception exception)
        {
            return Contains(exception, "invalid_grant") || Contains(exception, "unauthorized_client");
        }

        /// <summary>
        /// Walks from the outer exception down the InnerException chain and matches
        /// case-insensitively anywhere in each message; a null exception gives false.
        /// </summary>
        private static bool Contains(Exception exception, string text)
        {
            for (var e = exception; e != null; e = e.InnerException)
            {
                if (e.Message != null && e.Message.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
