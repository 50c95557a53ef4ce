/*
 * Turns a TcmUri into a URL through the delivery link factories, choosing the binary, component or
 * page resolver by the isBinary flag and the item type. Any failure, including an unsupported item
 * type, is logged and reported as null, so callers can substitute an error URL.
 */
using System;
using System.Globalization;
using Garletor.AudienceManager.ContentDelivery.Logging;
using Garletor.AudienceManager.ContentDelivery.Properties;
using Garletor.Web.Delivery.Linking;

namespace Garletor.AudienceManager.ContentDelivery.Tracking
{
    /// <summary>
    /// Provides methods to resolve a tridion link
    /// </summary>
    public class Linking
    {
        /// <summary>
        /// Retrieves the link url.
        /// </summary>
        /// <param name="itemId">The link tcm id.</param>
        /// <param name="isBinary">Whether the itemId is a binary.</param>
        /// <returns>The link url</returns>
        public static string GetLinkUrl(TcmUri itemId, bool isBinary)
        {
            // Publication 0 covers NullUri and yields null without calling any resolver.
            if (itemId == null || itemId.PublicationId == 0)
            {
                return null;
            }

            ILink link = null;
            try
            {
                if (isBinary)
                {
                    link = LinkFactory.BinaryLink(itemId.PublicationId).GetLink(itemId.ToString(), String.Empty, String.Empty, String.Empty, false);
                }
                else
                {
                    switch (itemId.ItemType)
                    {
                        case ItemType.Component:
                            // The component is resolved with NullUri strings in the first and
                            // third arguments and its own URI in the second.
                            link = LinkFactory.ComponentLink(itemId.PublicationId).GetLink(TcmUri.NullUri.ToString(), itemId.ToString(), TcmUri.NullUri.ToString(), String.Empty, String.Empty, true, true);
                            break;
                        case ItemType.Page:
                            link = LinkFactory.PageLink(itemId.PublicationId).GetLink(itemId.ToString(), String.Empty, String.Empty, String.Empty, false);
                            break;
                        default:
                            // Other item types throw here, are caught below and end as a null
                            // result.
                            throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, Resources.ErrResolveLink, itemId.ItemType, itemId));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(new InvalidOperationException(Resources.ErrUnableToTrack
                    , ex));
            }

            // A null link, whether the resolver returned none or an exception was caught, makes
            // the method return null.
            if (link == null)
            {
                return null;
            }

            return link.Url;
        }
    }
}
