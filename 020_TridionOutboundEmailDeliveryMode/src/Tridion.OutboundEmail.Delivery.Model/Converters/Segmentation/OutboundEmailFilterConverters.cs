/*
 * Copies an outbound email filter between the Tridion and Garletor segmentation types field by
 * field. Bounce status, subscribe status and email type are cast between the two enum families,
 * and the address is copied unchanged.
 */
using Tridion.OutboundEmail.ContentDelivery.Segmentation;

namespace Tridion.OutboundEmail.ContentDelivery.Converters.Segmentation
{
    using Garletor.AudienceManager.ContentDelivery.Segmentation;

    internal class OutboundEmailFilterConverters
    {
        public static OutboundEmailFilter TridionToGarletor(ContentDelivery.Segmentation.OutboundEmailFilter tridionFilter)
        {
            // Enum casts keep the underlying integer and do no checking. For example,
            // EmailType.MultiPart (3) arrives as the Garletor EmailType valued 3, and Any (0)
            // arrives as 0, whatever names the Garletor members carry.
            return new OutboundEmailFilter
            {
                BounceStatus = (global::Garletor.AudienceManager.ContentDelivery.Segmentation.BounceStatus)tridionFilter.BounceStatus,
                SubscribeStatus = (global::Garletor.AudienceManager.ContentDelivery.Segmentation.SubscribeStatus)tridionFilter.SubscribeStatus,
                EmailType = (global::Garletor.AudienceManager.ContentDelivery.Segmentation.EmailType)tridionFilter.EmailType,
                EmailAddress = tridionFilter.EmailAddress
            };
        }

        public static ContentDelivery.Segmentation.OutboundEmailFilter GarletorToTridion(OutboundEmailFilter garletorFilter)
        {
            // The reverse casts work the same way. A Garletor value outside the Tridion ranges (0
            // to 3 for all three enums) is kept as an unnamed enum value rather than rejected.
            return new ContentDelivery.Segmentation.OutboundEmailFilter
            {
                BounceStatus = (global::Tridion.OutboundEmail.ContentDelivery.Segmentation.BounceStatus)garletorFilter.BounceStatus,
                SubscribeStatus = (global::Tridion.OutboundEmail.ContentDelivery.Segmentation.SubscribeStatus)garletorFilter.SubscribeStatus,
                EmailType = (global::Tridion.OutboundEmail.ContentDelivery.Segmentation.EmailType)garletorFilter.EmailType,
                EmailAddress = garletorFilter.EmailAddress
            };
        }
    }
}
