/*
 * Holds a contact's identification fields as a list of Garletor details. It offers
 * case-insensitive lookup by field name, a count, the field values as strings, and enumeration as
 * ExtendedDetail wrappers.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using Tridion.OutboundEmail.ContentDelivery.Converters;
using Garletor.AudienceManager.ContentDelivery.Logging;

namespace Tridion.OutboundEmail.ContentDelivery.Profile
{
    public class IdentificationFields : IEnumerable
    {
        private readonly List<Garletor.AudienceManager.ContentDelivery.Profile.ExtendedDetail> _wrappedIdentificationFields;
        private readonly ExtendedDetailsEnumerator _extendedDetailsEnumerator;

         internal IdentificationFields(List<Garletor.AudienceManager.ContentDelivery.Profile.ExtendedDetail> identificationFields)
         {
            _wrappedIdentificationFields = identificationFields;
            _extendedDetailsEnumerator = new ExtendedDetailsEnumerator(identificationFields);
        }

         public bool Contains(string key)
         {
             // Names are matched ignoring case under the invariant culture, so "EMAIL" matches a
             // field named "Email".
             return _wrappedIdentificationFields.Any(detail => detail.FieldName.Equals(key, StringComparison.InvariantCultureIgnoreCase));
         }

         public ExtendedDetail this[string key]
         {
             get
             {
                 var identificationField = _wrappedIdentificationFields.FirstOrDefault(detail => detail.FieldName.Equals(key, StringComparison.InvariantCultureIgnoreCase));

                 if (identificationField == null)
                 {
                     // A missing key throws a plain Exception that names the key; Contains can
                     // test for the field first.
                     throw new Exception(string.Format("Unable to find identification field with key: {0}", key));
                 }

                 return new ExtendedDetail(identificationField);
             }
         }

        public int Count
        {
            get { return _wrappedIdentificationFields.Count; }
        }

         public IEnumerable<string> GetIdentificationFieldStrings()
         {
             // Select is lazy, so values are read when the result is enumerated, not when this
             // method returns. Contact.Save joins these values into its already-exists message.
             return _wrappedIdentificationFields.Select(detail => detail.GetValueAsString());
         }

        public IEnumerator GetEnumerator()
        {
            return new ExtendedDetailsEnumerator(_wrappedIdentificationFields);
        }
    }
}
