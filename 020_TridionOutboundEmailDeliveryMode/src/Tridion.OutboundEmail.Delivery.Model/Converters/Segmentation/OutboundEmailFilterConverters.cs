using Tridion.OutboundEmail.ContentDelivery.Segmentation;

namespace Tridion.OutboundEmail.ContentDelivery.Converters.Segmentation
{
    using Garletor.AudienceManager.ContentDelivery.Segmentation;

    internal class OutboundEmailFilterConverters
    {
        public static OutboundEmailFilter TridionToGarletor(ContentDelivery.Segmentation.OutboundEmailFilter tridionFilter)
        {
            return new OutboundEmailFilter
            {
                BounceStatus = tridionFilter.BounceStatus,
                SubscribeStatus = tridionFilter.SubscribeStatus,
                EmailType = tridionFilter.EmailType,
                EmailAddress = tridionFilter.EmailAddress
            };
        }

        public static ContentDelivery.Segmentation.OutboundEmailFilter GarletorToTridion(OutboundEmailFilter garletorFilter)
        {
            return new ContentDelivery.Segmentation.OutboundEmailFilter
            {
                BounceStatus = garletorFilter.BounceStatus,
                SubscribeStatus = garletorFilter.SubscribeStatus,
                EmailType = garletorFilter.EmailType,
                EmailAddress = garletorFilter.EmailAddress
            };
        }
    }
}
