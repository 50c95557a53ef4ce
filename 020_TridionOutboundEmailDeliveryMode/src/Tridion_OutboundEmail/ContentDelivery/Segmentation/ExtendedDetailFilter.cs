#region Usings

using System;

#endregion

namespace Tridion.OutboundEmail.ContentDelivery.Segmentation
{
    /// <summary>
    /// Sorted by field name, ignoring case, then by OrderingId, so that several filters on the same
    /// field end up next to each other.
    /// </summary>
    public class ExtendedDetailFilter : IComparable<ExtendedDetailFilter>
    {
      /// <summary>
      /// Gets the ordering id.
      /// </summary>
      /// <value>The ordering id.</value>
      /// <remarks>This property is internal as it is an implementation decision (i.e. there MAY be multiple filters for the same field).</remarks>
      internal int OrderingId { get; private set; }

        /// <summary>
        /// Gets the extended detail field name.
        /// </summary>
        /// <value>The field name.</value>
        public string FieldName { get; private set; }

        /// <summary>
        /// Gets the extended detail filter's operator.
        /// </summary>
        /// <value>The operator.</value>
        public OperatorType Operator { get; private set; }

        /// <summary>
        /// Gets the extended detail field value.
        /// </summary>
        /// <value>The field value.</value>
        public string FieldValue { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExtendedDetailFilter"/> class.
        /// </summary>
        /// <param name="orderingId">The ordering id.</param>
        /// <param name="fieldName">The extended detail field name.</param>
        /// <param name="fieldValue">The extended detail field value.</param>
        /// <param name="detailsOperator">The extended detail's operator.</param>
        internal ExtendedDetailFilter(int orderingId, string fieldName, string fieldValue, OperatorType detailsOperator)
        {
            OrderingId = orderingId;
            FieldName = fieldName;
            FieldValue = fieldValue;
            Operator = detailsOperator;
        }

        /// <summary>
        /// Compares the current object with another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// A 32-bit signed integer that indicates the relative order of the objects being compared. The return value has the following meanings: Value Meaning Less than zero This object is less than the <paramref name="other"/> parameter.Zero This object is equal to <paramref name="other"/>. Greater than zero This object is greater than <paramref name="other"/>.
        /// </returns>
        public int CompareTo(ExtendedDetailFilter other)
        {
            // The ordering id is appended as text, so ids compare as characters, not numbers:
            // "AGE10" sorts before "AGE2". A null other throws NullReferenceException.
            var thisKey = FieldName.ToUpperInvariant() + OrderingId;
            var otherKey = other.FieldName.ToUpperInvariant() + other.OrderingId;
            return thisKey.CompareTo(otherKey);
        }
    }
}
