using TridionContactFilter = Tridion.OutboundEmail.ContentDelivery.Segmentation.ContactFilter;
using GarletorContactFilter = Garletor.AudienceManager.ContentDelivery.Segmentation.ContactFilter;

namespace Tridion.OutboundEmail.ContentDelivery.Converters.Segmentation
{
    /// <summary>
    /// This class converts the Tridion <see cref="TridionContactFilter"/> in to an <see cref="GarletorContactFilter"/>.
    /// </summary>
    internal class ContactFilterConverters
    {
        /// <summary>
        /// Convert a Tridion <see cref="TridionContactFilter"/> in to an <see cref="GarletorContactFilter"/>.
        /// </summary>
        /// <param name="tridionFilter">The <see cref="TridionContactFilter"/> to convert.</param>
        /// <returns>An <see cref="GarletorContactFilter"/> instance.</returns>
        public static GarletorContactFilter TridionToGarletor(TridionContactFilter tridionFilter)
        {
            // The enums are cast by numeric value, and a cast never checks the value, so both
            // ContactEnabled enums must keep the same underlying numbers. A null filter throws
            // NullReferenceException.
            return new GarletorContactFilter()
                {
                    Id = tridionFilter.Id,
                    ContactEnabled = (global::Garletor.AudienceManager.ContentDelivery.Segmentation.ContactEnabled)tridionFilter.ContactEnabled,
                    IncludedFilter = TcmUriConverters.TridionToGarletor(tridionFilter.IncludedFilterId),
                    OutboundEmailFilter = OutboundEmailFilterConverters.TridionToGarletor(tridionFilter.OutboundEmail),
                    KeywordFilters = KeywordFiltersConverters.TridionToGarletor(tridionFilter.Keywords),
                    ExtendedDetailFilters = ExtendedDetailFiltersConverters.TridionToGarletor(tridionFilter.ExtendedDetails)

                };
        }

        /// <summary>
        /// Convert an <see cref="GarletorContactFilter"/> instance to its Tridion <see cref="TridionContactFilter"/>.
        /// </summary>
        /// <param name="garletorFilter">The <see cref="GarletorContactFilter"/> to convert.</param>
        /// <returns>A <see cref="TridionContactFilter"/> instance.</returns>
        public static TridionContactFilter GarletorToTridion(GarletorContactFilter garletorFilter)
        {
            // The id, ContactEnabled and the included filter id go through the constructor.
            // Keywords, extended details and the outbound email filter are set afterwards through
            // the initializer.
            return new TridionContactFilter(
                garletorFilter.Id,
                (global::Tridion.OutboundEmail.ContentDelivery.Segmentation.ContactEnabled)garletorFilter.ContactEnabled,
                TcmUriConverters.GarletorToTridion(garletorFilter.IncludedFilter))
                {
                    Keywords = KeywordFiltersConverters.GarletorToTridion(garletorFilter.KeywordFilters),
                    ExtendedDetails = ExtendedDetailFiltersConverters.GarletorToTridion(garletorFilter.ExtendedDetailFilters),
                    OutboundEmail=OutboundEmailFilterConverters.GarletorToTridion(garletorFilter.OutboundEmailFilter)
                };
        }
    }
}
