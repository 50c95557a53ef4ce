/*
 * Wraps a contact's Garletor extended details as a keyed, fixed-size collection of ExtendedDetail
 * wrappers. Lookups go by field name, and each GetEnumerator call hands out a new
 * ExtendedDetailsEnumerator. IdentificationFields gives the subset of fields that identify a
 * contact. Add, Clear and Remove always throw, so the set of fields never changes through this
 * type; only the values of existing details can change. Two static members work on the Garletor
 * cache of the detail structure rather than on one contact.
 */
using System;
using Tridion.OutboundEmail.ContentDelivery.Converters;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Garletor.AudienceManager.ContentDelivery.Logging;

namespace Tridion.OutboundEmail.ContentDelivery.Profile
{
    public class ExtendedDetails
    {
        /// <summary>
        /// The wrapped details of one contact; every instance member reads it.
        /// </summary>
        private readonly Garletor.AudienceManager.ContentDelivery.Profile.ExtendedDetails _wrappedDetails;
        private IdentificationFields _identificationFields;
        private ExtendedDetailsEnumerator _extendedDetalEnumerator;

        internal ExtendedDetails(Garletor.AudienceManager.ContentDelivery.Profile.ExtendedDetails garletorDetails)
        {
            _wrappedDetails = garletorDetails;
            _extendedDetalEnumerator = new ExtendedDetailsEnumerator(garletorDetails);
        }

        public string EmailAddressKey
        {
            get
            {
                // Single requires exactly one detail with IsEmail set. With none, or more than
                // one, LINQ throws InvalidOperationException, which is neither caught nor logged
                // here.
                return _wrappedDetails.Single(detail => detail.IsEmail).FieldName;
            }
        }

        public String[] GetFieldNames()
        {
            try
            {
                // ToArray copies the names at call time, in the wrapped collection's order.
                return _wrappedDetails.Select(detail => detail.FieldName).ToArray();
            }
            catch (Exception ex)
            {
                Garletor.AudienceManager.ContentDelivery.Logging.Logger.LogException(new InvalidOperationException("Unable to get the extended details field names", ex));
                throw;
            }
        }

        public static bool IsFieldMandatory(String fieldName)
        {
            try
            {
                // Reads the cached structure rather than a contact, so it needs no contact
                // instance. Any failure of the lookup is logged with the field name and rethrown.
                return !Garletor.AudienceManager.ContentDelivery.Profile.ExtendedDetails.GetExtendedDetailsFromCache()[fieldName].Nullable;
            }
            catch (Exception ex)
            {
                Garletor.AudienceManager.ContentDelivery.Logging.Logger.LogException(new InvalidOperationException(string.Format("Unable to get the mandatory property for extended detail '{0}'",fieldName), ex));
                throw;
            }
        }

        public ExtendedDetail this[String key]
        {
            get
            {
                try
                {
                    // Builds a new wrapper on each call. A failure for an unknown key comes from
                    // the wrapped indexer and is logged with the key.
                    return new ExtendedDetail(_wrappedDetails[key]);
                  }
                catch (Exception ex)
                {
                    Garletor.AudienceManager.ContentDelivery.Logging.Logger.LogException(new InvalidOperationException(string.Format("Unable to get the extended detail with name '{0}'", key), ex));
                    throw;
                }
            }
        }

        public Int32 Add(Object value)
        {
            try
            {
                // Always throws, so callers never get a return value. The catch logs the refusal
                // inside an InvalidOperationException and rethrows the plain Exception. Clear and
                // Remove work the same way.
                throw new Exception("It is not allowed to add or remove extended details. Please refer to the correct detail and change its value.");
            }
            catch (Exception ex)
            {
                Garletor.AudienceManager.ContentDelivery.Logging.Logger.LogException(new InvalidOperationException("Unable to Add an extended detail", ex));
                throw;
            }
        }

        public void Clear()
        {
            try
            {
                throw new Exception("It is not allowed to add or remove extended details. Please refer to the correct detail and change its value.");
            }
            catch (Exception ex)
            {
                Garletor.AudienceManager.ContentDelivery.Logging.Logger.LogException(new InvalidOperationException("Unable to get the clear the extended details collection", ex));
                throw;
            }
        }

        public bool Contains(Object key)
        {
            try
            {
                // A null key is not a string either, so null also ends in an ArgumentException,
                // which the catch logs and rethrows.
                if (!(key is string))
                {
                    throw new ArgumentException("The key parameter must be a string containing the field name of the Extended detail.", "key");
                }

                return _wrappedDetails.HasExtendedDetail((string)key);
            }
            catch (Exception ex)
            {
                Garletor.AudienceManager.ContentDelivery.Logging.Logger.LogException(new InvalidOperationException(string.Format("Unable to test if extended detail with name '{0}' exists.",key), ex));
                throw;
            }
        }

        public bool IsFixedSize
        {
            get 
            {
                // Combined with IsReadOnly returning false, this means the set of fields is fixed
                // but detail values may still change.
                return true;
            }
        }

        public bool IsReadOnly
        {
            get 
            {
                return false;
            }
        }

        public void Remove(Object key)
        {
            try
            {
                throw new Exception("It is not allowed to add or remove extended details. Please refer to the correct detail and change its value.");
            }
            catch (Exception ex)
            {
                Garletor.AudienceManager.ContentDelivery.Logging.Logger.LogException(new InvalidOperationException("Unable to get remove an extended detail.", ex));
                throw;
            }
        }

        public Object this[Object key]
        {
            get
            {
                try
                {
                    if (!(key is string))
                    {
                        throw new ArgumentException("Please use the field name to reference an extended detail.", "key");
                    }

                    // Delegates to the string indexer, whose catch logs a failure first. This
                    // catch then logs the same failure a second time before rethrowing.
                    return this[(string)key];
                }
                catch (Exception ex)
                {
                    Garletor.AudienceManager.ContentDelivery.Logging.Logger.LogException(new InvalidOperationException(string.Format("Unable to test if extended detail with name '{0}' exists.", key), ex));
                    throw;
                }
            }
        }

        public int Count
        {
            get 
            { 
                return _wrappedDetails.Count; 
            }
        }

        public IdentificationFields IdentificationFields
        {
            get
            {
               // ToList builds a list of the identification fields as they are at this call, so
               // later changes to the wrapped set are not seen by the returned object.
               return new IdentificationFields(_wrappedDetails.IdentificationFields.ToList());
            }
        }

        public IEnumerator GetEnumerator()
        {
            // Returns a new enumerator on each call, so separate loops keep separate positions.
            // foreach works on this class through this public method, and each element it yields
            // is an ExtendedDetail wrapper.
            return new ExtendedDetailsEnumerator(_wrappedDetails);
        }

        public string UniqueIndexName
        {
            get
            {
                return _wrappedDetails.UniqueIndexName;
            }
        }

        public static void UnloadCache()
        {
            try
            {
                // Drops the Garletor structure cache that IsFieldMandatory reads from.
                Garletor.AudienceManager.ContentDelivery.Profile.ExtendedDetails.UnloadExtendedDetailStructureCache();
            }
            catch (Exception ex)
            {
                Garletor.AudienceManager.ContentDelivery.Logging.Logger.LogException(new InvalidOperationException("Unable to unload the extended detail cache", ex));
                throw;
            }
        }
    }
}
