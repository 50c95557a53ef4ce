/*
 * Converts an extended-detail structure, which is a list of details plus a UniqueIndexName. Each
 * detail goes through ExtendedDetailConverters, and the index name is copied alongside.
 */
using System.Linq;
using ProxyProfile =
    Garletor.AudienceManager.ContentDelivery.OData.Proxies.Profile;
using Garletor.AudienceManager.ContentDelivery.Profile;

namespace Garletor.AudienceManager.ContentDelivery.Converters.Profile
{
    internal class ExtendedDetailStructureConverters
    {
        public static ExtendedDetails ODataToApi(ProxyProfile.ExtendedDetailStructure proxyDetailStructure)
        {
            // The collection is first built from the converted details, and the object initializer
            // then sets UniqueIndexName on it.
            return new ExtendedDetails(proxyDetailStructure.ExtendedDetails
                .Select(ExtendedDetailConverters.ODataToApi))
            {
                UniqueIndexName = proxyDetailStructure.UniqueIndexName
            };
        }

        public static ProxyProfile.ExtendedDetailStructure ApiToOData(ExtendedDetails apiDetails)
        {
            // ToList builds the proxy's detail list in full at this point.
            return new ProxyProfile.ExtendedDetailStructure
            {
                ExtendedDetails = apiDetails.Select(ExtendedDetailConverters.ApiToOData)
                    .ToList(),
                UniqueIndexName = apiDetails.UniqueIndexName
            };
        }
    }
}
