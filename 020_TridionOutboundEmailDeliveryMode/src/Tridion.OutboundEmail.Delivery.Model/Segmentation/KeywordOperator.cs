namespace Tridion.OutboundEmail.ContentDelivery.Segmentation
{
    /// <summary>
    /// Provides a set of operators which is used to combine the keywords list.
    /// </summary>
    public enum KeywordOperator
    {
        /// <summary>
        /// Indicates the OR relationship between each keywords.
        /// </summary>
        Or = 0,
        /// <summary>
        /// Indicates the AND relationship between each keywords.
        /// </summary>
        And = 1
    }
}
