/*
 * Converts a whole keyword filter set, together with its combining operator, between the Tridion
 * and Garletor types. Each single filter is delegated to KeywordFilterConverters.
 */
using System.Linq;
using Tridion.OutboundEmail.ContentDelivery.Utilities;
using Tridion.OutboundEmail.ContentDelivery.Segmentation;

namespace Tridion.OutboundEmail.ContentDelivery.Converters.Segmentation
{
    using Garletor.AudienceManager.ContentDelivery.Segmentation;

    internal class KeywordFiltersConverters
    {
        public static KeywordFilters TridionToGarletor(ContentDelivery.Segmentation.KeywordFilters tridionFilters)
        {
            // Only the Tridion dictionary's values are converted and its keys are dropped. The
            // operator is cast by its underlying number, so Or (0) and And (1) reach the Garletor
            // enum as 0 and 1.
            return new KeywordFilters(tridionFilters.Values.Select(KeywordFilterConverters.TridionToGarletor))
            {
                KeywordsOperator = (global::Garletor.AudienceManager.ContentDelivery.Segmentation.KeywordsOperator)tridionFilters.Operator
            };
        }

        public static ContentDelivery.Segmentation.KeywordFilters GarletorToTridion(KeywordFilters garletorFilters)
        {
            // The Tridion dictionary is rebuilt keyed by each converted KeywordId. Two Garletor
            // filters with the same keyword id make ToDictionary throw ArgumentException.
            return new ContentDelivery.Segmentation.KeywordFilters(garletorFilters.ToDictionary(key => key.KeywordId.GarletorToTridion(), KeywordFilterConverters.GarletorToTridion), (global::Tridion.OutboundEmail.ContentDelivery.Segmentation.KeywordOperator)garletorFilters.KeywordsOperator);
        }
    }
}
