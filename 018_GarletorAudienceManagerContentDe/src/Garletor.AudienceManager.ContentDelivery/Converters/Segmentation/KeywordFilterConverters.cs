/*
 * Converts a single keyword filter, which holds only a keyword id. The id is a string on the proxy
 * side and a TcmUri on the public side.
 */
using ProxySegmentation =
    Garletor.AudienceManager.ContentDelivery.OData.Proxies.Segmentation;
using Garletor.AudienceManager.ContentDelivery.Segmentation;

namespace Garletor.AudienceManager.ContentDelivery.Converters.Segmentation
{
    internal class KeywordFilterConverters
    {
        /// <summary>
        /// The TcmUri constructor parses the proxy's id string.
        /// </summary>
        public static KeywordFilter ODataToApi(ProxySegmentation.KeywordFilter proxyFilter)
        {
            return new KeywordFilter
            {
                KeywordId = new TcmUri(proxyFilter.KeywordId)
            };
        }

        /// <summary>
        /// ToString turns the TcmUri back into the string form the proxy carries.
        /// </summary>
        public static ProxySegmentation.KeywordFilter ApiToOData(KeywordFilter filter)
        {
            return new ProxySegmentation.KeywordFilter
            {
                KeywordId = filter.KeywordId.ToString()
            };
        }
    }
}
