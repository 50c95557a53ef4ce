/*
 * Wraps a Garletor Contact behind a public Profile API that uses Tridion-side types. Static
 * lookups find a contact by email query string, identification keys or internal TcmUri. They log
 * the Garletor not-found and not-identifiable exceptions and translate them into this namespace's
 * own types. Properties forward to the wrapped contact, casting enums by numeric value and
 * converting TcmUri values through TcmUriConverters. Most properties log a failure wrapped in an
 * InvalidOperationException, then rethrow the original. Edits made through the setters go to the
 * wrapped object, and Save passes them on to that object's Save.
 */
using System;
using Tridion.OutboundEmail.ContentDelivery.Converters;
using Tridion.OutboundEmail.ContentDelivery.Utilities;
using Garletor.AudienceManager.ContentDelivery.Logging;

namespace Tridion.OutboundEmail.ContentDelivery.Profile
{
    public class Contact : IDisposable
    {
        /// <summary>
        /// The Garletor contact that every member reads and writes. A constructor assigns it once
        /// and it is never replaced.
        /// </summary>
        private readonly Garletor.AudienceManager.ContentDelivery.Profile.Contact _wrappedContact;
        /// <summary>
        /// Only Dispose(bool) sets this flag and no other member reads it, so the wrapper keeps
        /// working after Dispose.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Creates a wrapper around a newly constructed Garletor contact. Its values are set
        /// through the properties and passed on with Save.
        /// </summary>
        public Contact()
        {
            try
            {
                _wrappedContact = new Garletor.AudienceManager.ContentDelivery.Profile.Contact();
            }
            catch (Exception ex)
            {
                Garletor.AudienceManager.ContentDelivery.Logging.Logger.LogException(new InvalidOperationException(string.Format("Unable to instantiate a new Contact object"), ex));
                // A bare throw rethrows the original exception with its stack trace. Callers
                // therefore see the Garletor exception type, not the InvalidOperationException
                // that was only logged.
                throw;
            }
        }

        /// <summary>
        /// The static lookups use this to wrap a contact the Garletor side has already found. There
        /// is no null check, so a null argument fails only when a member first uses the wrapped
        /// contact.
        /// </summary>
        internal Contact(Garletor.AudienceManager.ContentDelivery.Profile.Contact garletorContact)
        {
            _wrappedContact= garletorContact;
        }

        /// <summary>
        /// Resolves a contact from an email query string parameter. The two specific catches must
        /// stay ahead of catch (Exception), because C# rejects a catch for a derived type after one
        /// for its base. The replacement exceptions carry only a message, not the Garletor
        /// exception as inner exception.
        /// </summary>
        public static Contact GetFromQueryParameter(string queryParameter)
        {
            try
            {
                return new Contact(Garletor.AudienceManager.ContentDelivery.Profile.Contact.FromEmailQueryString(queryParameter));
            }
            catch (Garletor.AudienceManager.ContentDelivery.Exceptions.ContactDoesNotExistException)
            {
                // The raw parameter goes into the message. For example, parameter 'abc' gives
                // "Contact identified with query string parameter 'abc' does not exist."
                var message = string.Format("Contact identified with query string parameter '{0}' does not exist.", queryParameter);
                Logger.Write(System.Diagnostics.TraceEventType.Error, message);
                throw new ContactDoesNotExistException(message);
            }
            catch (Garletor.AudienceManager.ContentDelivery.Exceptions.ContactNotIdentifiableException)
            {
                Logger.Write(System.Diagnostics.TraceEventType.Error, "The contact could not be identified. Make sure all identification fields have been filled in.");
                throw new ContactNotIdentifiableException("The contact could not be identified. Make sure all identification fields have been filled in.");
            }
            catch (Exception ex)
            {
                // Any failure other than the two mapped ones is logged inside an
                // InvalidOperationException, and the original exception is rethrown unchanged.
                Garletor.AudienceManager.ContentDelivery.Logging.Logger.LogException(new InvalidOperationException(string.Format("Unable to instantiate a Contact from a query string parameter."), ex));
                throw;
            }
        }

        /// <summary>
        /// Uses the same exception mapping as GetFromQueryParameter. The lookup goes through
        /// GetContactFromIdentificationKeys, which Exists also uses.
        /// </summary>
        public static Contact GetFromContactIdentificatonKeys(params string[] identificationKeys)
        {
            try
            {
                return GetContactFromIdentificationKeys(identificationKeys);
            }
            catch (Garletor.AudienceManager.ContentDelivery.Exceptions.ContactDoesNotExistException)
            {
                // The keys are joined with commas, so keys "k1" and "k2" give "Contact identified
                // with identification keys 'k1,k2' does not exist."
                var message = string.Format("Contact identified with identification keys '{0}' does not exist.", string.Join(",", identificationKeys));
                Logger.Write(System.Diagnostics.TraceEventType.Error, message);
                throw new ContactDoesNotExistException(message);
            }
            catch (Garletor.AudienceManager.ContentDelivery.Exceptions.ContactNotIdentifiableException)
            {
                Logger.Write(System.Diagnostics.TraceEventType.Error, "The contact could not be identified. Make sure all identification fields have been filled in.");
                throw new ContactNotIdentifiableException("The contact could not be identified. Make sure all identification fields have been filled in.");
            }
            catch (Exception ex)
            {
                Garletor.AudienceManager.ContentDelivery.Logging.Logger.LogException(new InvalidOperationException(string.Format("Unable to instantiate a Contact from its identification keys."), ex));
                throw;
            }
        }

        public static Contact GetFromInternalContactId(TcmUri internalContactId)
        {
            try
            {
                // TcmUriConverters.TridionToGarletor copies PublicationId and ItemId and casts
                // ItemType to an int. A null internalContactId throws NullReferenceException
                // there; that reaches the general catch, where it is logged and rethrown.
                return new Contact(Garletor.AudienceManager.ContentDelivery.Profile.Contact.FromInternalId(TcmUriConverters.TridionToGarletor(internalContactId)));
            }
            catch (Garletor.AudienceManager.ContentDelivery.Exceptions.ContactDoesNotExistException)
            {
                var message = string.Format("Contact identified with internal id '{0}' does not exist.", internalContactId);
                Logger.Write(System.Diagnostics.TraceEventType.Error, message);
                throw new ContactDoesNotExistException(message);
            }
            catch (Garletor.AudienceManager.ContentDelivery.Exceptions.ContactNotIdentifiableException)
            {
                Logger.Write(System.Diagnostics.TraceEventType.Error, "The contact could not be identified. Make sure all identification fields have been filled in.");
                throw new ContactNotIdentifiableException("The contact could not be identified. Make sure all identification fields have been filled in.");
            }
            catch (Exception ex)
            {
                Garletor.AudienceManager.ContentDelivery.Logging.Logger.LogException(new InvalidOperationException(string.Format("Unable to instantiate a Contact from its internal contact id: {0}", internalContactId), ex));
                throw;
            }
        }

        /// <summary>
        /// Returns true when the key lookup completes and false for any exception. A missing
        /// contact, an unidentifiable one and any other failure all give false, and nothing is
        /// logged on this path.
        /// </summary>
        public static bool Exists(params string[] identificationKeys)
        {
            try
            {
                GetContactFromIdentificationKeys(identificationKeys);
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Has no exception handling of its own, so each caller decides how lookup failures are
        /// reported.
        /// </summary>
        private static Contact GetContactFromIdentificationKeys(params string[] identificationKeys)
        {
            return new Contact(Garletor.AudienceManager.ContentDelivery.Profile.Contact.FromIdentificationKeys(identificationKeys));
        }

        /// <summary>
        /// Unlike MailingUri, the internal id is not null-checked. A null InternalId makes the
        /// conversion throw NullReferenceException, which is logged and rethrown.
        /// </summary>
        public TcmUri Id
        {
            get
            {
                try
                {
                    return TcmUriConverters.GarletorToTridion(_wrappedContact.InternalId);
                }
                catch (System.Exception ex)
                {
                    Garletor.AudienceManager.ContentDelivery.Logging.Logger.LogException(new InvalidOperationException(string.Format("Unable to get the internal contact Id of the current Contact."), ex));
                    throw;
                }
            }
        }
        
        /// <summary>
        /// Passes a null email confirmation identifier to the wrapped Save.
        /// </summary>
        public void Save()
        {
            Save(null);
        }

        /// <summary>
        /// Forwards to the wrapped Save and maps its already-exists, not-identifiable and
        /// invalid-data exceptions to this namespace's types. Other failures are logged and
        /// rethrown as they are.
        /// </summary>
        public void Save(string emailConfirmationIdentifier)
        {
            try
            {
                _wrappedContact.Save(emailConfirmationIdentifier);
            }
            catch (Garletor.AudienceManager.ContentDelivery.Exceptions.ContactAlreadyExistsException)
            {
                // The message lists the current identification field values, read through
                // ExtendedDetails. For example, values "a" and "b" give "Contact with
                // Identification keys: a,b already exists." If reading those values throws, that
                // exception escapes instead.
                var message = string.Format("Contact with Identification keys: {0} already exists.",
                    string.Join(",", ExtendedDetails.IdentificationFields.GetIdentificationFieldStrings()));
                Logger.Write(System.Diagnostics.TraceEventType.Error, message);
                throw new ContactAlreadyExistsException(message);
            }
            catch (Garletor.AudienceManager.ContentDelivery.Exceptions.ContactNotIdentifiableException)
            {
                Logger.Write(System.Diagnostics.TraceEventType.Error, "The contact could not be identified. Make sure all identification fields have been filled in.");
                throw new ContactNotIdentifiableException("The contact could not be identified. Make sure all identification fields have been filled in.");
            }
            catch (Garletor.AudienceManager.ContentDelivery.Exceptions.InvalidContactDataException ex)
            {
                Logger.Write(System.Diagnostics.TraceEventType.Error, ex.Message);
                // Only the Garletor message is kept; the original exception and its stack trace
                // are dropped.
                throw new InvalidContactDataException(ex.Message);
            }
            catch (Exception ex)
            {
                Garletor.AudienceManager.ContentDelivery.Logging.Logger.LogException(new InvalidOperationException(string.Format("Unable to get save Contact."), ex));
                throw;
            }
        }

        /// <summary>
        /// Gets and sets the wrapped contact's address book id directly, with no range checks in
        /// this wrapper.
        /// </summary>
        public int AddressBookId 
        {
            get
            {
                try
                {
                    return _wrappedContact.AddressBookId;
                }
                catch (System.Exception ex)
                {
                    Garletor.AudienceManager.ContentDelivery.Logging.Logger.LogException(new InvalidOperationException(string.Format("Unable to get the AddressBook property on a Contact."), ex));
                    throw;
                }
            }
            set
            {
                try
                {
                    _wrappedContact.AddressBookId = value;
                }
                catch (System.Exception ex)
                {
                    Garletor.AudienceManager.ContentDelivery.Logging.Logger.LogException(new InvalidOperationException(string.Format("Unable to get the AddressBook property on a Contact."), ex));
                    throw;
                }
            }
        }
        
        /// <summary>
        /// Enums are cast by their underlying number, so both BounceStatus types must keep matching
        /// values. The cast never fails: a number with no match becomes an unnamed value of the
        /// target enum.
        /// </summary>
        public BounceStatus BounceStatus
        {
            get
            {
                try
                {
                    return (global::Tridion.OutboundEmail.ContentDelivery.BounceStatus)_wrappedContact.BounceStatus;
                }
                catch (System.Exception ex)
                {
                    Garletor.AudienceManager.ContentDelivery.Logging.Logger.LogException(new InvalidOperationException(string.Format("Unable to get the BounceStatus property on a Contact."), ex));
                    throw;
                }
            }
            set
            {
                try
                {
                    _wrappedContact.BounceStatus= (global::Garletor.AudienceManager.ContentDelivery.Profile.BounceStatus)value;
                }
                catch (System.Exception ex)
                {
                    Garletor.AudienceManager.ContentDelivery.Logging.Logger.LogException(new InvalidOperationException(string.Format("Unable to set the BounceStatus property on a Contact."), ex));
                    throw;
                }
            }
        }

        /// <summary>
        /// Read-only; the value comes from the wrapped contact as it is.
        /// </summary>
        public DateTime CreationDate
        {
            get
            {
                try
                {
                    return _wrappedContact.CreationDate;
                }
                catch (System.Exception ex)
                {
                    Garletor.AudienceManager.ContentDelivery.Logging.Logger.LogException(new InvalidOperationException(string.Format("Unable to get the CreationDate property on a Contact."), ex));
                    throw;
                }
            }
        }

        /// <summary>
        /// Reads and writes the EmailAddress of the wrapped contact's extended details, not a field
        /// of the contact itself.
        /// </summary>
        public string EmailAddress
        {
            get
            {
                try
                {
                    return _wrappedContact.ExtendedDetails.EmailAddress;
                }
                catch (System.Exception ex)
                {
                    Garletor.AudienceManager.ContentDelivery.Logging.Logger.LogException(new InvalidOperationException(string.Format("Unable to get the EmailAddress property on a Contact."), ex));
                    throw;
                }
            }
            set
            {
                try
                {
                    _wrappedContact.ExtendedDetails.EmailAddress = value;
                }
                catch (System.Exception ex)
                {
                    Garletor.AudienceManager.ContentDelivery.Logging.Logger.LogException(new InvalidOperationException(string.Format("Unable to set the EmailAddress property on a Contact."), ex));
                    throw;
                }
            }
        }

        /// <summary>
        /// Maps between the Tridion EmailTypes and the wrapped EmailType by numeric cast, in the
        /// same way as BounceStatus.
        /// </summary>
        public EmailTypes EmailTypes
        {
            get
            {
                try
                {
                    return (global::Tridion.OutboundEmail.ContentDelivery.EmailTypes)_wrappedContact.EmailType;
                }
                catch (System.Exception ex)
                {
                    Garletor.AudienceManager.ContentDelivery.Logging.Logger.LogException(new InvalidOperationException(string.Format("Unable to get the EmailTypes property on a Contact."), ex));
                    throw;
                }
            }
            set
            {
                try
                {
                    _wrappedContact.EmailType = (global::Garletor.AudienceManager.ContentDelivery.Profile.EmailType)value;
                }
                catch (System.Exception ex)
                {
                    Garletor.AudienceManager.ContentDelivery.Logging.Logger.LogException(new InvalidOperationException(string.Format("Unable to set the EmailTypes property on a Contact."), ex));
                    throw;
                }
            }
        }

        /// <summary>
        /// Builds a new ExtendedDetails wrapper around the wrapped contact's details on each read.
        /// Unlike most properties, it has no logging wrapper.
        /// </summary>
        public ExtendedDetails ExtendedDetails
        {
            get
            {
                return new ExtendedDetails(_wrappedContact.ExtendedDetails);
            }
        }

        /// <summary>
        /// Maps to the wrapped contact's Enabled flag.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                try
                {
                    return _wrappedContact.Enabled;
                }
                catch (System.Exception ex)
                {
                    Garletor.AudienceManager.ContentDelivery.Logging.Logger.LogException(new InvalidOperationException(string.Format("Unable to get the IsEnabled property on a Contact."), ex));
                    throw;
                }
            }
            set
            {
                try
                {
                    _wrappedContact.Enabled= value;
                }
                catch (System.Exception ex)
                {
                    Garletor.AudienceManager.ContentDelivery.Logging.Logger.LogException(new InvalidOperationException(string.Format("Unable to set the IsEnabled property on a Contact."), ex));
                    throw;
                }
            }
        }

        /// <summary>
        /// Each read constructs a new HashSet from the wrapped contact's Keywords, with no logging.
        /// </summary>
        public HashSet Keywords
        {
            get 
            {
                return new HashSet(_wrappedContact.Keywords);
            }
        }

        /// <summary>
        /// Maps to the wrapped SubscribeStatus by numeric cast, so the two enums must keep matching
        /// values.
        /// </summary>
        public SubscriptionStatus SubscriptionStatus
        {
            get
            {
                try
                {
                    return (global::Tridion.OutboundEmail.ContentDelivery.SubscriptionStatus)_wrappedContact.SubscribeStatus;
                }
                catch (System.Exception ex)
                {
                    Garletor.AudienceManager.ContentDelivery.Logging.Logger.LogException(new InvalidOperationException(string.Format("Unable to get the SubscriptionStatus property on a Contact."), ex));
                    throw;
                }
            }
            set
            {
                try
                {
                    _wrappedContact.SubscribeStatus = (global::Garletor.AudienceManager.ContentDelivery.Profile.SubscribeStatus)value;
                }
                catch (System.Exception ex)
                {
                    Garletor.AudienceManager.ContentDelivery.Logging.Logger.LogException(new InvalidOperationException(string.Format("Unable to set the SubscriptionStatus property on a Contact."), ex));
                    throw;
                }
            }
        }

        public TcmUri MailingUri
        {
            get 
            {
                // Returns null when the wrapped contact has no mailing uri, rather than passing
                // null to the converter.
                return _wrappedContact.MailingUri == null ? null : TcmUriConverters.GarletorToTridion(_wrappedContact.MailingUri);
            }
        }

        /// <summary>
        /// The getter is null-safe like MailingUri, but the setter converts value directly, so
        /// assigning null throws NullReferenceException inside TcmUriConverters.
        /// </summary>
        internal TcmUri ManagementSystemContactId
        {
            get
            {
                return _wrappedContact.ManagementSystemContactId == null ? null : TcmUriConverters.GarletorToTridion(_wrappedContact.ManagementSystemContactId);
            }
            set
            {
                _wrappedContact.ManagementSystemContactId= TcmUriConverters.TridionToGarletor(value);
            }
        }

        /// <summary>
        /// Forwards to the wrapped contact with no logging or exception mapping.
        /// </summary>
        public void IdentifyAsCurrentVisitor()
        {
            _wrappedContact.IdentifyAsCurrentVisitor();
        }

        /// <summary>
        /// Gives other types in this assembly the underlying Garletor contact, for calls that need
        /// the Garletor type.
        /// </summary>
        internal Garletor.AudienceManager.ContentDelivery.Profile.Contact WrappedContact
        {
            get { return _wrappedContact; }
        }

        /// <summary>
        /// Only records, once, that disposal happened; it releases nothing. Subclasses can override
        /// it to free their own resources.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && !_disposed)
            {
                _disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Tells the runtime not to run a finalizer for this object, which matters only if a
            // subclass adds one.
            System.GC.SuppressFinalize(this);
        }
    }
}
