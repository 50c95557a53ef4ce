namespace Tridion.SmartTarget.Query
{
    /// <summary>
    ///     Represents a single value of an attribute.
    /// </summary>
    public class Value
    {
        /// <summary>
        /// Only this assembly creates values.
        /// </summary>
        internal Value(string value)
        {
            Content = value;
        }

        /// <summary>
        ///     The content of the value.
        /// </summary>
        public string Content { get; protected set; }

        /// <summary>
        /// Returns Content as is, null included.
        /// </summary>
        public override string ToString()
        {
            return Content;
        }
    }
}
