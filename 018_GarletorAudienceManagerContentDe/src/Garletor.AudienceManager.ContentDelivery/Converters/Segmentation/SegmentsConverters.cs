/*
 * Converts segment lists. Going in, each proxy becomes a dictionary entry keyed by the TcmUri
 * parsed from its Id. Going out, only the dictionary values are converted, so each proxy Id comes
 * from the segment itself and not from the key.
 */
using System.Collections.Generic;
using System.Linq;
using ProxySegmentation =
    Garletor.AudienceManager.ContentDelivery.OData.Proxies.Segmentation;
using Garletor.AudienceManager.ContentDelivery.Segmentation;

namespace Garletor.AudienceManager.ContentDelivery.Converters.Segmentation
{
    internal class SegmentsConverters
    {
        public static Segments ODataToApi(List<ProxySegmentation.Segment> proxySegments)
        {
            // ToDictionary throws ArgumentException if two proxies produce equal keys.
            return new Segments(proxySegments.ToDictionary(proxySegment => new TcmUri(proxySegment.Id),
                SegmentConverters.ODataToApi));
        }

        public static List<ProxySegmentation.Segment> ApiToOData(Segments segments)
        {
            return segments.Values
                .Select(SegmentConverters.ApiToOData)
                .ToList();
        }
    }
}
