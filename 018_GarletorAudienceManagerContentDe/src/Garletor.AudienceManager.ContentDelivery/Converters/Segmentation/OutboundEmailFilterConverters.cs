/*
 * Converts a segment's e-mail filter. Its three status enums are cast by number, and the e-mail
 * address string is copied unchanged. The public and proxy Segmentation enums share their values,
 * including Any at 0, so each cast keeps the member.
 */
using ProxySegmentation =
    Garletor.AudienceManager.ContentDelivery.OData.Proxies.Segmentation;
using Garletor.AudienceManager.ContentDelivery.Segmentation;

namespace Garletor.AudienceManager.ContentDelivery.Converters.Segmentation
{
    internal class OutboundEmailFilterConverters
    {
        public static OutboundEmailFilter ODataToApi(ProxySegmentation.OutboundEmailFilter proxyFilter)
        {
            // For example, BounceStatus.SoftBounce (2) becomes proxy SoftBounce (2), and
            // SubscribeStatus.Any (0) stays Any.
            return new OutboundEmailFilter
            {
                BounceStatus = (BounceStatus) proxyFilter.BounceStatus,
                SubscribeStatus = (SubscribeStatus) proxyFilter.SubscribeStatus,
                EmailType = (EmailType) proxyFilter.EmailType,
                EmailAddress = proxyFilter.EmailAddress
            };
        }

        public static ProxySegmentation.OutboundEmailFilter ApiToOData(OutboundEmailFilter filter)
        {
            return new ProxySegmentation.OutboundEmailFilter
            {
                BounceStatus = (ProxySegmentation.BounceStatus) filter.BounceStatus,
                SubscribeStatus = (ProxySegmentation.SubscribeStatus) filter.SubscribeStatus,
                EmailType = (ProxySegmentation.EmailType) filter.EmailType,
                EmailAddress = filter.EmailAddress
            };
        }
    }
}
