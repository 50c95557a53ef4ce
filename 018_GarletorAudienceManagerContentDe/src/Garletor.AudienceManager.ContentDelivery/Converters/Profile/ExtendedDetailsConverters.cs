/*
 * Converts a plain sequence of extended details in both directions by applying
 * ExtendedDetailConverters to each element in order. Unlike the structure converter, it carries no
 * UniqueIndexName.
 */
using System.Collections.Generic;
using System.Linq;
using Garletor.AudienceManager.ContentDelivery.Profile;
using ProxyProfile = Garletor.AudienceManager.ContentDelivery.OData.Proxies.Profile;

namespace Garletor.AudienceManager.ContentDelivery.Converters.Profile
{
    internal static class ExtendedDetailsConverters
    {
        public static ExtendedDetails ODataToApi(IEnumerable<ProxyProfile.ExtendedDetail> proxyDetails)
        {
            return new ExtendedDetails(proxyDetails.Select(ExtendedDetailConverters.ODataToApi));
        }

        /// <summary>
        /// Returns a new List with one proxy detail per public detail.
        /// </summary>
        public static List<ProxyProfile.ExtendedDetail> ApiToOData(ExtendedDetails details)
        {
            return details.Select(ExtendedDetailConverters.ApiToOData)
                .ToList();
        }
    }
}
