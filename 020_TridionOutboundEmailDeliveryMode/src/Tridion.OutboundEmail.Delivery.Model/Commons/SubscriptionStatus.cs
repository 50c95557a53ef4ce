namespace Tridion.OutboundEmail.ContentDelivery
{
    /// <summary> Subscription statuses for contacts </summary>
    public enum SubscriptionStatus
    {
        /// <summary>
        /// Indicates whether a contact is unsubscribed.
        /// </summary>
        Unsubscribed = 1,
        /// <summary>
        /// Indicates whether a contact is subscribed.
        /// </summary>
        Subscribed = 2,
        /// <summary>
        /// Indicates whether a contact is opted in.
        /// </summary>
        OptedIn = 3
    }
}
