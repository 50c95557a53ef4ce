namespace Garletor.AudienceManager.ContentDelivery.Tracking
{
    /// <summary>
    /// Indicates the action taken by the participant, such as Open, Link, Binary or the Clickthrough
    /// </summary>
    public enum TrackingAction
    {
        /// <summary>
        /// The opened action which tracked only once upon the newsletter open, and this typically referenced as the image embedded in the newsletter
        /// </summary>
        Open = 0,

        /// <summary>
        /// The individual link clicked activity tracked
        /// </summary>
        Link = 1,

        /// <summary>
        /// Other activities tracked (b.e. the Unsubscribe beacon)
        /// </summary>
        Binary = 2
    }
}
