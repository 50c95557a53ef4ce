/*
 * Copies a single extended detail filter field by field between the OData proxy and the API type,
 * casting the operator enum by its numeric value.
 */
using ProxySegmentation =
    Garletor.AudienceManager.ContentDelivery.OData.Proxies.Segmentation;
using Garletor.AudienceManager.ContentDelivery.Segmentation;

namespace Garletor.AudienceManager.ContentDelivery.Converters.Segmentation
{
    internal class ExtendedDetailFilterConverter
    {
        public static ExtendedDetailFilter ODataToApi(ProxySegmentation.ExtendedDetailFilter proxyFilter)
        {
            // The proxy is dereferenced directly, so a null input throws instead of returning
            // null.
            return new ExtendedDetailFilter(proxyFilter.Id, proxyFilter.FieldName, proxyFilter.FieldValue, (OperatorType) proxyFilter.OperatorType);
        }

        public static ProxySegmentation.ExtendedDetailFilter ApiToOData(ExtendedDetailFilter filter)
        {
            return new ProxySegmentation.ExtendedDetailFilter
            {
                Id = filter.Id,
                FieldName = filter.FieldName,
                FieldValue = filter.FieldValue,
                OperatorType = (ProxySegmentation.OperatorType) filter.OperatorType
            };
        }
    }
}
