/*
 * Converts extended detail filter collections between the Tridion and Garletor segmentation types
 * in both directions. Each element goes through ExtendedDetailFilterConverters, in the order the
 * source enumerates them.
 */
using System.Linq;
using Tridion.OutboundEmail.ContentDelivery.Segmentation;

namespace Tridion.OutboundEmail.ContentDelivery.Converters.Segmentation
{
    using Garletor.AudienceManager.ContentDelivery.Segmentation;

    internal class ExtendedDetailFiltersConverters
    {
        public static ExtendedDetailFilters TridionToGarletor(ContentDelivery.Segmentation.ExtendedDetailFilters tridionFilters)
        {
            // Select is lazy, so each element is converted only when the Garletor constructor or a
            // later reader enumerates the sequence. A null collection makes Select throw
            // ArgumentNullException.
            return new ExtendedDetailFilters(tridionFilters.Select(ExtendedDetailFilterConverters.TridionToGarletor));
        }

        public static ContentDelivery.Segmentation.ExtendedDetailFilters GarletorToTridion(ExtendedDetailFilters garletorFilters)
        {
            // ToList converts every element before the Tridion constructor runs, so a failing
            // element conversion throws here.
            return new ContentDelivery.Segmentation.ExtendedDetailFilters(garletorFilters.Select(ExtendedDetailFilterConverters.GarletorToTridion).ToList());
        }
    }
}
