/*
 * Converts contacts between the OData proxy form and the public Profile form, one property at a
 * time. Ids held as strings on the proxy become TcmUri objects on the public side and go back
 * through ToString. The three status enums are cast by number, which works because the proxy and
 * public enums both number their members 1 to 3. Extended details are passed to the
 * extended-detail converters in both directions.
 */
using System.Linq;
using ProxyProfile =
    Garletor.AudienceManager.ContentDelivery.OData.Proxies.Profile;
using Garletor.AudienceManager.ContentDelivery.Profile;

namespace Garletor.AudienceManager.ContentDelivery.Converters.Profile
{
    internal static class ContactConverters
    {
        /// <summary>
        /// The internal id arrives as a bare number, so it is wrapped in a TcmUri with 0 as its
        /// first part and ItemType.Contact as its type. The two optional ids stay null when the
        /// proxy holds null instead of being parsed.
        /// </summary>
        public static Contact ODataToApi(ProxyProfile.Contact proxyContact)
        {
            return new Contact
            {
                InternalId = new TcmUri(0, proxyContact.InternalId, ItemType.Contact),
                ManagementSystemContactId = proxyContact.ManagementSystemContactId == null ? null : new TcmUri(proxyContact.ManagementSystemContactId),
                AddressBookId = proxyContact.AddressbookId,
                MailingUri = proxyContact.MailingUri == null ? null : new TcmUri(proxyContact.MailingUri),
                Enabled = proxyContact.Enabled,
                BounceStatus = (BounceStatus) proxyContact.BounceStatus,
                SubscribeStatus = (SubscribeStatus) proxyContact.SubscribeStatus,
                EmailType = (EmailType) proxyContact.EmailType,
                CreationDate = proxyContact.CreationDate,
                Keywords = new Keywords(proxyContact.Keywords.Select(keyword => new TcmUri(keyword))),
                ExtendedDetails = ExtendedDetailsConverters.ODataToApi(proxyContact.ExtendedDetails)
            };
        }

        /// <summary>
        /// Written as an extension method on Contact. Only InternalId.ItemId is written back, so
        /// the rest of the TcmUri is dropped here and rebuilt as 0 and ItemType.Contact by
        /// ODataToApi.
        /// </summary>
        public static ProxyProfile.Contact ApiToOData(this Contact contact)
        {
            return new ProxyProfile.Contact
            {
                InternalId = contact.InternalId.ItemId,
                ManagementSystemContactId = contact.ManagementSystemContactId != null ? contact.ManagementSystemContactId.ToString() : null,
                AddressbookId = contact.AddressBookId,
                MailingUri = contact.MailingUri != null ? contact.MailingUri.ToString() : null,
                Enabled = contact.Enabled,
                BounceStatus = (ProxyProfile.BounceStatus) contact.BounceStatus,
                SubscribeStatus = (ProxyProfile.SubscribeStatus) contact.SubscribeStatus,
                EmailType = (ProxyProfile.EmailType) contact.EmailType,
                CreationDate = contact.CreationDate,
                Keywords = new ProxyProfile.Keywords(contact.Keywords.Select(keyword => keyword.ToString())),
                ExtendedDetails = new ProxyProfile.ExtendedDetails(contact.ExtendedDetails.Select(ExtendedDetailConverters.ApiToOData))
            };
        }
    }
}
