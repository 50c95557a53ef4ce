/*
 * Converts a contact filter between the OData proxy shape and the API shape, and passes null
 * through as null in both directions. The keyword operator sits at the top level of the proxy but
 * inside KeywordFilters in the API model, so each direction moves it across. Keyword and extended
 * detail filters go through their own converters, and enums are cast by number, so the proxy and
 * API enums must keep the same numeric values.
 */
using ProxySegmentation =
    Garletor.AudienceManager.ContentDelivery.OData.Proxies.Segmentation;
using Garletor.AudienceManager.ContentDelivery.Segmentation;

namespace Garletor.AudienceManager.ContentDelivery.Converters.Segmentation
{
    internal class ContactFilterConverters
    {
        public static ContactFilter ODataToApi(ProxySegmentation.ContactFilter proxyFilter)
        {
            if (proxyFilter == null)
            {
                return null;
            }
            // A missing proxy list becomes an empty KeywordFilters, so the operator always has an
            // object to land on.
            var keywordFilters = proxyFilter.KeywordFilters == null ? new KeywordFilters() : KeywordFiltersConverters.ODataToApi(proxyFilter.KeywordFilters);
            // The operator is set after conversion, overriding any operator the keyword converter
            // put on the object.
            keywordFilters.KeywordsOperator = (KeywordsOperator) proxyFilter.KeywordsOperator;
            return new ContactFilter
            {
                Id = proxyFilter.Id,
                ContactEnabled = (ContactEnabled) proxyFilter.ContactEnabled,
                IncludedFilter = string.IsNullOrEmpty(proxyFilter.IncludedFilter) ? null : new TcmUri(proxyFilter.IncludedFilter),
                OutboundEmailFilter = proxyFilter.OutboundEmailFilter == null ? null : OutboundEmailFilterConverters.ODataToApi(proxyFilter.OutboundEmailFilter),
                KeywordFilters = keywordFilters,
                ExtendedDetailFilters = proxyFilter.ExtendedDetailFilters == null ? new ExtendedDetailFilters() : ExtendedDetailFiltersConverters.ODataToApi(proxyFilter.ExtendedDetailFilters)
            };
        }

        public static ProxySegmentation.ContactFilter ApiToOData(ContactFilter filter)
        {
            if (filter == null)
            {
                return null;
            }
            return new ProxySegmentation.ContactFilter
            {
                Id = filter.Id,
                ContactEnabled = (ProxySegmentation.ContactEnabled) filter.ContactEnabled,
                IncludedFilter = filter.IncludedFilter == null ? null : filter.IncludedFilter.ToString(),
                OutboundEmailFilter = filter.OutboundEmailFilter == null ? null : OutboundEmailFilterConverters.ApiToOData(filter.OutboundEmailFilter),
                KeywordsOperator = (ProxySegmentation.KeywordsOperator) filter.KeywordFilters.KeywordsOperator,
                KeywordFilters = KeywordFiltersConverters.ApiToOData(filter.KeywordFilters),
                ExtendedDetailFilters = ExtendedDetailFiltersConverters.ApiToOData(filter.ExtendedDetailFilters)
            };
        }
    }
}
