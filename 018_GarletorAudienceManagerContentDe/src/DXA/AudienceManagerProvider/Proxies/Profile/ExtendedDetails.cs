/*
 * A list of ExtendedDetail entries, built empty or from a sequence.
 */
using System.Collections.Generic;

namespace Garletor.AudienceManager.ContentDelivery.OData.Proxies.Profile
{
    internal class ExtendedDetails : List<ExtendedDetail>
    {
        /// <summary>
        /// A null details sequence throws, as the base List constructor rejects null.
        /// </summary>
        public ExtendedDetails(IEnumerable<ExtendedDetail> details)
            : base(details)
        { }

        public ExtendedDetails() : base (new List<ExtendedDetail>())
        { }
    }
}
