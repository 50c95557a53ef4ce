using System.Collections.Generic;
using System.Linq;

namespace Garletor.AudienceManager.ContentDelivery.Segmentation
{
    /// <summary>
    /// List of ExtendedDetailFilter objects
    /// </summary>
    public class ExtendedDetailFilters : List<ExtendedDetailFilter>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ExtendedDetailFilters()
        {
        }

        /// <summary>
        /// Constructor for json serialization
        /// </summary>
        /// <param name="filters">The filters.</param>
        public ExtendedDetailFilters(IEnumerable<ExtendedDetailFilter> filters)
            : base(filters)
        {
        }

        /// <summary>
        /// Clone filters
        /// </summary>
        public ExtendedDetailFilters CloneFilters()
        {
            // Each element is cloned and the order is kept. A null element would throw a
            // NullReferenceException in the lambda.
            return new ExtendedDetailFilters(this.Select(filter => filter.CloneFilter()));
        }
    }
}
