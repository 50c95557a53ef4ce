/*
 * Converts a keyed segment collection between the Tridion and Garletor types. Each key is
 * converted with its id extension method and each value with SegmentConverters.
 */
using System.Linq;
using Tridion.OutboundEmail.ContentDelivery.Segmentation;

namespace Tridion.OutboundEmail.ContentDelivery.Converters.Segmentation
{
    using Garletor.AudienceManager.ContentDelivery.Segmentation;

    internal class SegmentsConverters
    {
        public static Segments TridionToGarletor(ContentDelivery.Segmentation.Segments tridionSegments)
        {
            // Keys are converted separately from the segments' own Id values. If two keys convert
            // to the same Garletor id, ToDictionary throws ArgumentException.
            return new Segments(tridionSegments.ToDictionary(kvp => kvp.Key.TridionToGarletor(), kvp => SegmentConverters.TridionToGarletor(kvp.Value)));
        }

        public static ContentDelivery.Segmentation.Segments GarletorToTridion(Segments garletorSegments)
        {
            return new ContentDelivery.Segmentation.Segments(garletorSegments.ToDictionary(kvp => kvp.Key.GarletorToTridion(), kvp => SegmentConverters.GarletorToTridion(kvp.Value)));
        }
    }
}
