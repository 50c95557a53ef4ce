namespace Garletor.AudienceManager.ContentDelivery.Tracking
{
    /// <summary>
    /// Result of a track call.
    /// </summary>
    public class TrackingResult
    {
        /// <summary>
        /// Gets or sets the link URL.
        /// </summary>
        /// <value>The link URL.</value>
        public string LinkUrl { get; set; }

        /// <summary>
        /// Gets or sets the link item id.
        /// </summary>
        /// <value>The link item id.</value>
        public TcmUri LinkItemId { get; set; }
    }
}
