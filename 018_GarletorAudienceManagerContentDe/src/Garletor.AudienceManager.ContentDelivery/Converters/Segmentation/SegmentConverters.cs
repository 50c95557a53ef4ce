/*
 * Converts one segment between its proxy and public forms. The id moves between a string and a
 * TcmUri. Title, description, both dates and the context publication title are copied directly.
 * The contact filter is handed to ContactFilterConverters, which converts it in the matching
 * direction.
 */
using ProxySegmentation =
    Garletor.AudienceManager.ContentDelivery.OData.Proxies.Segmentation;
using Garletor.AudienceManager.ContentDelivery.Segmentation;

namespace Garletor.AudienceManager.ContentDelivery.Converters.Segmentation
{
    internal class SegmentConverters
    {
        /// <summary>
        /// The proxy Id string is parsed by the TcmUri constructor. All other scalar properties are
        /// assigned as they are.
        /// </summary>
        public static Segment ODataToApi(ProxySegmentation.Segment proxySegment)
        {
            return new Segment
            {
                Id = new TcmUri(proxySegment.Id),
                Title = proxySegment.Title,
                Description = proxySegment.Description,
                CreationDate = proxySegment.CreationDate,
                ModificationDate = proxySegment.ModificationDate,
                ContextPublicationTitle = proxySegment.ContextPublicationTitle,
                ContactFilter = ContactFilterConverters.ODataToApi(proxySegment.ContactFilter)
            };
        }

        /// <summary>
        /// The reverse of ODataToApi: Id is written back with ToString, and ContactFilter goes
        /// through ContactFilterConverters.ApiToOData.
        /// </summary>
        public static ProxySegmentation.Segment ApiToOData(Segment segment)
        {
            return new ProxySegmentation.Segment
            {
                Id = segment.Id.ToString(),
                Title = segment.Title,
                Description = segment.Description,
                CreationDate = segment.CreationDate,
                ModificationDate = segment.ModificationDate,
                ContextPublicationTitle = segment.ContextPublicationTitle,
                ContactFilter = ContactFilterConverters.ApiToOData(segment.ContactFilter)
            };
        }
    }
}
