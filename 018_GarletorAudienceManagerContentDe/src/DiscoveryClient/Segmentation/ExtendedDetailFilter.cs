using System.Xml.Serialization;

namespace Garletor.AudienceManager.ContentDelivery.Segmentation
{
    /// <summary>
    /// Represents Extended Detail Filter associated to the segment.
    /// </summary>
    public class ExtendedDetailFilter
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>The id.</value>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the Extended Detail field name.
        /// </summary>
        /// <value>The field name.</value>
        public string FieldName { get; set; }

        /// <summary>
        /// Gets or sets the Extended Detail field value.
        /// </summary>
        /// <value>The field value.</value>
        public string FieldValue { get; set; }

        /// <summary>
        /// Extended Detail operator type.
        /// </summary>
        public OperatorType OperatorType { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ExtendedDetailFilter()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="id"></param>
        /// <param name="fieldName"></param>
        /// <param name="fieldValue"></param>
        /// <param name="operatorType"></param>
        public ExtendedDetailFilter(int id, string fieldName, string fieldValue, OperatorType operatorType)
        {
            // The values are stored exactly as given, with no validation of the id, field name or
            // value.
            Id = id;
            FieldName = fieldName;
            FieldValue = fieldValue;
            OperatorType = operatorType;
        }

        /// <summary>
        /// Clone filter
        /// </summary>
        public ExtendedDetailFilter CloneFilter()
        {
            // Strings are immutable, so copying their references is enough for FieldName and
            // FieldValue. Id is copied by value.
            return new ExtendedDetailFilter
                       {
                           Id = Id,
                           FieldName = FieldName,
                           FieldValue = FieldValue,
                           OperatorType = OperatorType,
                       };
        }
    }
}
