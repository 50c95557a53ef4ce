/*
 * Converts lists of extended-detail filters between proxy and public forms by passing each
 * element, in input order, through ExtendedDetailFilterConverter.
 */
using System.Collections.Generic;
using System.Linq;
using ProxySegmentation =
    Garletor.AudienceManager.ContentDelivery.OData.Proxies.Segmentation;
using Garletor.AudienceManager.ContentDelivery.Segmentation;

namespace Garletor.AudienceManager.ContentDelivery.Converters.Segmentation
{
    internal class ExtendedDetailFiltersConverters
    {
        public static ExtendedDetailFilters ODataToApi(List<ProxySegmentation.ExtendedDetailFilter> proxyFilters)
        {
            return new ExtendedDetailFilters(proxyFilters
                .Select(ExtendedDetailFilterConverter.ODataToApi));
        }

        /// <summary>
        /// ToList produces a new proxy list with one filter per public filter, in the same order.
        /// </summary>
        public static List<ProxySegmentation.ExtendedDetailFilter> ApiToOData(ExtendedDetailFilters filters)
        {
                   return filters.Select(ExtendedDetailFilterConverter.ApiToOData)
                       .ToList();
        }
    }
}
