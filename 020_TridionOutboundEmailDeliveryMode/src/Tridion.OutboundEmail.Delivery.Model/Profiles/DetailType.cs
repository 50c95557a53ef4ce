namespace Tridion.OutboundEmail.ContentDelivery.Profile
{
    /// <summary>
    /// Cast a profile's detail value to its corresponding build-in datatype.
    /// </summary>
    public enum DetailType
    {
        /// <summary>
        /// Indicates string value
        /// </summary>
        String = 1,
        /// <summary>
        /// Indicates numeric integer value.
        /// </summary>
        Integer = 2,
        /// <summary>
        /// Indicates numeric floating value.
        /// </summary>
        Decimal = 4,
        /// <summary>
        /// Indicates date value.
        /// </summary>
        Date = 8
    }
}
