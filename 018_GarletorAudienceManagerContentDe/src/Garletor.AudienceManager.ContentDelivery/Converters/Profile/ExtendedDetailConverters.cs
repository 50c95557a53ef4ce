/*
 * Maps one extended detail between its proxy and public forms. A detail is a named, typed field
 * with its metadata and separate string, integer, decimal and date values. Both directions copy
 * every property by name. The type enum is cast by number, which keeps the member because both
 * enums use 1, 2, 4 and 8.
 */
using Garletor.AudienceManager.ContentDelivery.Profile;
using ProxyProfile = Garletor.AudienceManager.ContentDelivery.OData.Proxies.Profile;

namespace Garletor.AudienceManager.ContentDelivery.Converters.Profile
{
    internal static class ExtendedDetailConverters
    {
        /// <summary>
        /// The proxy property Type feeds ExtendedDetailType. A null DateValue stays null; any other
        /// value is unwrapped through Value into a DateTime?.
        /// </summary>
        public static ExtendedDetail ODataToApi(ProxyProfile.ExtendedDetail proxyDetail)
        {
            return new ExtendedDetail
            {
                Id = proxyDetail.Id,
                FieldName = proxyDetail.FieldName,
                ExtendedDetailType = (ExtendedDetailType) proxyDetail.Type,
                IsEmail = proxyDetail.IsEmail,
                IsIdentificationField = proxyDetail.IsIdentificationField,
                OrdinalPosition = proxyDetail.OrdinalPosition,
                MaxStringSize = proxyDetail.MaxStringSize,
                Precision = proxyDetail.Precision,
                Scale = proxyDetail.Scale,
                Nullable = proxyDetail.Nullable,
                StringValue = proxyDetail.StringValue,
                IntegerValue = proxyDetail.IntegerValue,
                DecimalValue = proxyDetail.DecimalValue,
                DateValue = proxyDetail.DateValue == null ? (System.DateTime?)null : proxyDetail.DateValue.Value
            };
        }

        /// <summary>
        /// This mirrors ODataToApi, so a detail converted there and back keeps every copied
        /// property. For example, ExtendedDetailType Decimal (4) becomes proxy Type Decimal (4).
        /// </summary>
        public static ProxyProfile.ExtendedDetail ApiToOData(ExtendedDetail detail)
        {
            return new ProxyProfile.ExtendedDetail
            {
                Id = detail.Id,
                FieldName = detail.FieldName,
                Type = (ProxyProfile.ExtendedDetailType) detail.ExtendedDetailType,
                IsEmail = detail.IsEmail,
                IsIdentificationField = detail.IsIdentificationField,
                OrdinalPosition = detail.OrdinalPosition,
                MaxStringSize = detail.MaxStringSize,
                Precision = detail.Precision,
                Scale = detail.Scale,
                Nullable = detail.Nullable,
                StringValue = detail.StringValue,
                IntegerValue = detail.IntegerValue,
                DecimalValue = detail.DecimalValue,
                DateValue = detail.DateValue == null ? (System.DateTime?)null : detail.DateValue.Value
            };
        }
    }
}
