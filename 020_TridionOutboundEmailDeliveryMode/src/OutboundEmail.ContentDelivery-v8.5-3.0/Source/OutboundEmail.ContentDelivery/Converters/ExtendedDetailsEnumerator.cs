/*
 * Walks a list of Garletor extended details by index and hands each one out wrapped as a Profile
 * ExtendedDetail. ExtendedDetails and IdentificationFields return a fresh one from GetEnumerator.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tridion.OutboundEmail.ContentDelivery.Profile;

namespace Tridion.OutboundEmail.ContentDelivery.Converters
{
    public class ExtendedDetailsEnumerator : IEnumerator
    {
        private int _currentIndex = -1;
        private readonly List<Garletor.AudienceManager.ContentDelivery.Profile.ExtendedDetail> _garletorDetails;

        internal ExtendedDetailsEnumerator(List<Garletor.AudienceManager.ContentDelivery.Profile.ExtendedDetail> garletorDetails)
        {
            _garletorDetails = garletorDetails;
        }

        public bool MoveNext()
        {
            // The index starts at -1, so the first call moves to 0. Past the end it keeps rising
            // and keeps returning false.
            _currentIndex++;
            return _currentIndex < _garletorDetails.Count();
        }

        public void Reset()
        {
            _currentIndex = -1;
        }

        public object Current
        {
            get
            {
                return new ExtendedDetail(_garletorDetails[_currentIndex]);
            }
        }
    }
}
