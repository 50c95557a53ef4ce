/*
 * Maps a single keyword filter between the Tridion and Garletor segmentation types. The only data
 * carried across is the keyword identifier, converted by the TridionToGarletor and
 * GarletorToTridion extension methods on the id, so the result depends only on that id.
 */
using Tridion.OutboundEmail.ContentDelivery.Segmentation;

namespace Tridion.OutboundEmail.ContentDelivery.Converters.Segmentation
{
    using Garletor.AudienceManager.ContentDelivery.Segmentation;

    internal class KeywordFilterConverters
    {
        public static KeywordFilter TridionToGarletor(ContentDelivery.Segmentation.KeywordFilter tridionFilter)
        {
            return new KeywordFilter
            {
                KeywordId = tridionFilter.Id.TridionToGarletor()
            };
        }

        public static ContentDelivery.Segmentation.KeywordFilter GarletorToTridion(KeywordFilter garletorFilter)
        {
            return new ContentDelivery.Segmentation.KeywordFilter(garletorFilter.KeywordId.GarletorToTridion());
        }
    }
}
