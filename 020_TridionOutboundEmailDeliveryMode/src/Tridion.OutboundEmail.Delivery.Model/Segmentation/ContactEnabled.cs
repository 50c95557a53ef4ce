namespace Tridion.OutboundEmail.ContentDelivery.Segmentation
{
    /// <summary>
    /// Whether the contact is enabled
    /// </summary>
    public enum ContactEnabled
    {
        /// <summary>
        /// Any contact, include enabled and unenabled.
        /// </summary>
        Any = -1,
        /// <summary>
        /// Only unenabled contact.
        /// </summary>
        No = 0,
        /// <summary>
        /// Any enabled contact.
        /// </summary>
        Yes = 1
    }
}
