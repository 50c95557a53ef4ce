/*
 * Converts lists of keyword filters by running KeywordFilterConverters on each element in order.
 * Going in, each keyword id string is parsed into a TcmUri; going out, each is written back with
 * ToString.
 */
using System.Collections.Generic;
using System.Linq;
using ProxySegmentation =
    Garletor.AudienceManager.ContentDelivery.OData.Proxies.Segmentation;
using Garletor.AudienceManager.ContentDelivery.Segmentation;

namespace Garletor.AudienceManager.ContentDelivery.Converters.Segmentation
{
    internal class KeywordFiltersConverters
    {
        public static KeywordFilters ODataToApi(List<ProxySegmentation.KeywordFilter> proxyFilters)
        {
            return new KeywordFilters(proxyFilters
                .Select(KeywordFilterConverters.ODataToApi));
        }

        /// <summary>
        /// Returns a new List the same length as the input.
        /// </summary>
        public static List<ProxySegmentation.KeywordFilter> ApiToOData(KeywordFilters keywordFilters)
        {
            return keywordFilters.Select(KeywordFilterConverters.ApiToOData)
                .ToList();
        }
    }
}
