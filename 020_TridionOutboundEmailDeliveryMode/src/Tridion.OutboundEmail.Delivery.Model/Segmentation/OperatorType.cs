namespace Tridion.OutboundEmail.ContentDelivery.Segmentation
{
    /// <summary>
    /// Identifies the kind of operator to be used to test the extended property against its value.
    /// </summary>
    public enum OperatorType
    {
        /// <summary>
        /// Indicates the equal is used.
        /// </summary>
        Equal = 1,
        /// <summary>
        /// Indicates the less than is used.
        /// </summary>
        LessThan,
        /// <summary>
        /// Indicates the less than or equal is used.
        /// </summary>
        LessThanOrEqual,
        /// <summary>
        /// Indicates the greater than is used.
        /// </summary>
        GreaterThan,
        /// <summary>
        /// Indicates the greater than or equal is used.
        /// </summary>
        GreaterThanOrEqual,
        /// <summary>
        /// Indicates the not equal is used.
        /// </summary>
        NotEqual,
        /// <summary>
        /// Indicates the string comparison starting with a given string is used.
        /// </summary>
        StartsWith,

        /// <summary>
        /// OperatorType is.
        /// Database equivalent for is. Valid for strings and number types
        /// Is equal to empty string or null value for strings
        /// Is equal to null values for numbers
        /// </summary>
        IsNull
    }
}
