using System;

using System.Web;
using System.Globalization;

using LoggerUtils = Garletor.AudienceManager.ContentDelivery.Logging.Logger;
using TrackingUtils = Garletor.AudienceManager.ContentDelivery.Tracking.Tracking;
using SettingsUtils = Garletor.AudienceManager.ContentDelivery.Settings;

using Tridion.OutboundEmail.ContentDelivery.Properties;

namespace Tridion.OutboundEmail.ContentDelivery.Tracking
{
    /// <summary>
    /// Records an open, link or binary tracking action taken from the request, and exposes the URL
    /// the client should go to next.
    /// </summary>
    public class Handler : IDisposable
    {
        #region Constants

        /// <summary>
        /// The action query parameter.
        /// </summary>
        private const string QueryParamAction = "a";

        /// <summary>
        /// The parameter query parameter.
        /// </summary>
        private const string QueryParamParameter = "p";

        /// <summary>
        /// The action open.
        /// </summary>
        private const string ActionOpen = "O";

        /// <summary>
        /// The action link.
        /// </summary>
        private const string ActionLink = "L";

        /// <summary>
        /// The action binary.
        /// </summary>
        private const string ActionBinary = "b";

        #endregion

        #region Variables

        private bool _disposed;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Handler" /> class.
        /// </summary>
        /// <param name="request">The request.</param>
        public Handler(HttpRequest request)
        {
            // Default query string param (for error handling)
            var queryStringParam = String.Empty;

            try
            {
                // Parse route/query parsmaters
                queryStringParam = request[QueryParamParameter];
                // The HttpRequest indexer also checks form values, cookies and server variables,
                // not only the query string.
                var action = request[QueryParamAction];

                // Validate query parameters
                if (String.IsNullOrWhiteSpace(action) || action.Length != 1)
                {
                    throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, Resources.ErrInvalidActionParam, action));
                }
                if (String.IsNullOrWhiteSpace(queryStringParam))
                {
                    throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, Resources.ErrInvalidQueryParam, queryStringParam));
                }

                // Track it
                TrackAction(action, queryStringParam);
            }
            // Something went wrong, log it, and return a valid path to prevent a 404 error
            catch (Exception ex)
            {
                // No error leaves the constructor. Url falls back to the general error redirect,
                // carrying whatever "p" value was read, which may be empty or null.
                LoggerUtils.LogException(new InvalidOperationException(Garletor.AudienceManager.ContentDelivery.Properties.Resources.ErrUnableToTrack, ex));
                Url = TrackingUtils.AddTrackingInfo(new SettingsUtils().GeneralRedirectError, queryStringParam);
            }
        }

        /// <summary>
        /// Url stays null until TrackAction sets it.
        /// </summary>
        internal Handler() { }
        #endregion

        #region Utility methods

        /// <summary>
        /// Tracks the action.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="queryStringParam">The query string param.</param>
        /// <exception cref="System.ArgumentException">throws for unvalid actions</exception>
        internal void TrackAction(string action, string queryStringParam)
        {
            // Matching is case-sensitive, so "o" is rejected. The ArgumentException is caught by
            // the public constructor.
            switch (action)
            {
                case ActionOpen:
                    Url = TrackingUtils.TrackOpen(queryStringParam);
                    break;
                case ActionLink:
                    Url = TrackingUtils.TrackLink(queryStringParam);
                    break;
                case ActionBinary:
                    Url = TrackingUtils.TrackBinary(queryStringParam);
                    break;
                default:
                    throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, Garletor.AudienceManager.ContentDelivery.Properties.Resources.ErrInvalidTrackingActionQueryStringParam, action));
            }
        }

        #endregion
        #region Properties

        /// <summary>
        /// Gets the url.
        /// </summary>
        /// <value>The URL.</value>
        public string Url { get; private set; }

        #endregion

        #region IDisposable implementation

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Releases the resources used by this instance.
        /// </summary>
        public void Dispose()
        {
            // Dispose of unmanaged resources.
            Dispose(true);

            // And even though the object is not longer usable, we ask for the object not to bother calling the finalizer
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
