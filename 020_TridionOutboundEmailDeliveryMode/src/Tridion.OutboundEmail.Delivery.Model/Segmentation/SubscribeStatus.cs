namespace Tridion.OutboundEmail.ContentDelivery.Segmentation
{
    /// <summary>
    /// Summarizes the subscription status of contacts
    /// </summary>
    public enum SubscribeStatus
    {
        /// <summary>
        /// used within outbound email segmentation rule
        /// means any values of "Unsubscribed","Subscribed" and "OptedIn" represents the semantic "Has a subscription status"
        /// cannot be used in profiling
        /// </summary>
        Any = 0,
        /// <summary>
        /// status indicating that a contact clicked to unsubscribe from a mailing list
        /// </summary>
        Unsubscribed = 1,
        /// <summary>
        /// status indicating that a contact is subscribed to mailings
        /// </summary>
        Subscribed = 2,
        /// <summary>
        /// status indicating that the user has given explicit permission to be contacted
        /// </summary>
        OptedIn = 3
    }
}
