/*
 * Handles three tracked actions, open, link click and binary download. Each one resets the cached
 * publication id, reports the action for the current publication to the service client, and builds
 * the URL to redirect to or serve. Link and binary clicks resolve the returned item to a URL and
 * fall back to configured error URLs with the item URI substituted. Any exception in an action
 * becomes the configured general error URL, and every result passes through AddTrackingInfo.
 */
using System;
using System.Globalization;
using System.Text;
using System.Web;
using Garletor.AudienceManager.ContentDelivery.Logging;
using Garletor.AudienceManager.ContentDelivery.Properties;
using Garletor.AudienceManager.ContentDelivery.OData.Client;

namespace Garletor.AudienceManager.ContentDelivery.Tracking
{
    /// <summary>
    /// Provides methods to track Audience Manager tracking actions.
    /// </summary>
    public class Tracking
    {
        /// <summary>
        /// Tracks the open event.
        /// </summary>
        /// <param name="queryStringParam">The query string param.</param>
        /// <returns>the 
        /// Open image url.</returns>
        public static string TrackOpen(string queryStringParam)
        {
            try
            {
                // Clearing first makes CurrentPublicationId resolve again for this request instead
                // of reusing a value from an earlier one.
                PublicationContext.ClearCache();
                AudienceManagerServiceClient.GetInstance(PublicationContext.CurrentPublicationId).TrackAction(TrackingAction.Open, queryStringParam);

                var settings = new Settings();
                return AddTrackingInfo(settings.OpenImage, queryStringParam);
            }
            catch (Exception ex)
            {
                Logger.LogException(new InvalidOperationException(Resources.ErrUnableToTrackOpenEmail
                    , ex));
                // Settings and AddTrackingInfo run again here outside any try, so a configuration
                // failure at this point propagates to the caller.
                var settings = new Settings();
                return AddTrackingInfo(settings.GeneralRedirectError, queryStringParam);
            }
        }

        /// <summary>
        /// Tracks the link event.
        /// </summary>
        /// <param name="queryStringParam">The query string param.</param>
        /// <returns>The link redirection url</returns>
        public static string TrackLink(string queryStringParam)
        {
            try
            {
                PublicationContext.ClearCache();
                var result = AudienceManagerServiceClient.GetInstance(PublicationContext.CurrentPublicationId).TrackAction(TrackingAction.Link, queryStringParam);
                // A result without an item URI carries a ready URL in LinkUrl, which is used as
                // is; if that URL is null and appending is on, AddTrackingInfo throws and the
                // catch returns the general error URL.
                if (TcmUri.IsNullOrNullUri(result.LinkItemId))
                {
                    return AddTrackingInfo(result.LinkUrl, queryStringParam);
                }

                string linkUrl = Linking.GetLinkUrl(result.LinkItemId, false);
                if (string.IsNullOrWhiteSpace(linkUrl))
                {
                    linkUrl = GetLinkResolvingErrorUrl(result.LinkItemId);
                }

                return AddTrackingInfo(linkUrl, queryStringParam);
            }
            catch (Exception ex)
            {
                Logger.LogException(new InvalidOperationException(Resources.ErrUnableToTrackLinkClick
                    , ex));
                var settings = new Settings();
                return AddTrackingInfo(settings.GeneralRedirectError, queryStringParam);
            }
        }

        /// <summary>
        /// Tracks the binary event.
        /// </summary>
        /// <param name="queryStringParam">The query string param.</param>
        /// <returns>The link redirection url</returns>
        public static string TrackBinary(string queryStringParam)
        {
            try
            {
                PublicationContext.ClearCache();
                var result = AudienceManagerServiceClient.GetInstance(PublicationContext.CurrentPublicationId).TrackAction(TrackingAction.Binary, queryStringParam);
                // There is no NullUri check here: a null item or one with publication 0 makes
                // GetLinkUrl return null, which selects the binary error URL.
                string linkUrl = Linking.GetLinkUrl(result.LinkItemId, true);
                if (string.IsNullOrWhiteSpace(linkUrl))
                {
                    linkUrl = GetBinaryResolvingErrorUrl(result.LinkItemId);
                }

                return AddTrackingInfo(linkUrl, queryStringParam);
            }
            catch (Exception ex)
            {
                Logger.LogException(new InvalidOperationException(Resources.ErrUnableToTrackBinary
                    , ex));
                var settings = new Settings();
                return AddTrackingInfo(settings.GeneralRedirectError, queryStringParam);
            }
        }

        private static string GetLinkResolvingErrorUrl(TcmUri itemId)
        {
            var settings = new Settings();
            // A null item leaves the placeholder empty; otherwise the URI is URL-encoded, so its
            // colon becomes %3a before it replaces %URI% in the configured text.
            string itemIdParam = (itemId == null ? "" : HttpUtility.UrlEncode(itemId.ToString(), Encoding.UTF8));
            return settings.LinkResolvingError.Replace(Settings.RedirectUriPlaceholder, itemIdParam);
        }

        private static string GetBinaryResolvingErrorUrl(TcmUri itemId)
        {
            var settings = new Settings();
            string itemIdParam = (itemId == null ? "" : HttpUtility.UrlEncode(itemId.ToString(), Encoding.UTF8));
            return settings.BinaryResolvingError.Replace(Settings.RedirectUriPlaceholder, itemIdParam);
        }

        /// <summary>
        /// Adds the tracking info.
        /// </summary>
        /// <param name="url">The url.</param>
        /// <param name="queryStringParam">The query string param.</param>
        public static string AddTrackingInfo(string url, string queryStringParam)
        {
            Settings settings = new Settings();
            // AppendTrackingInfo reads its setting with failIfNotExists on, so a missing entry
            // throws here.
            if (!settings.AppendTrackingInfo)
            {
                return url;
            }

            bool urlContainsParams = url.Contains("?");
            // Example: url /page?b=1 with parameter abc gives /page?b=1&tmcsTrackingInfo=abc, and
            // /page gives /page?tmcsTrackingInfo=abc; the parameter is inserted without encoding.
            return string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}={3}", url, urlContainsParams ? "&" : "?", Settings.RedirectTrackingInfoParameterName, queryStringParam);
        }
    }
}
