namespace Tridion.OutboundEmail.ContentDelivery.Segmentation
{
    /// <summary>
    /// Represents the EmailType for accepted range in the segmentation rule.
    /// </summary>
    public enum EmailType
    {
        /// <summary>
        /// HTML, Text and Multipart types are accepted.
        /// </summary>
        Any = 0,
        /// <summary>
        /// Only HTML type is accepted.
        /// </summary>
        Html = 1,
        /// <summary>
        /// Only Text Type is accepted.
        /// </summary>
        Text = 2,
        /// <summary>
        /// Only Multipart type is accepted.
        /// </summary>
        MultiPart = 3
    }
}
