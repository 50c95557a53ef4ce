using TridionExtendedDetailFilter = Tridion.OutboundEmail.ContentDelivery.Segmentation.ExtendedDetailFilter;
using GarletorExtendedDetailFilter = Garletor.AudienceManager.ContentDelivery.Segmentation.ExtendedDetailFilter;

namespace Tridion.OutboundEmail.ContentDelivery.Converters.Segmentation
{
    /// <summary>
    /// This class converts the Tridion <see cref="TridionExtendedDetailFilter"/> in to an <see cref="GarletorExtendedDetailFilter"/>.
    /// </summary>
    internal class ExtendedDetailFilterConverters
    {
        /// <summary>
        /// Convert a Tridion <see cref="TridionExtendedDetailFilter"/> in to an <see cref="GarletorExtendedDetailFilter"/>.
        /// </summary>
        /// <param name="tridionFilter">The <see cref="TridionExtendedDetailFilter"/> to convert.</param>
        /// <returns>An <see cref="GarletorExtendedDetailFilter"/> instance.</returns>
        public static GarletorExtendedDetailFilter TridionToGarletor(TridionExtendedDetailFilter tridionFilter)
        {
            // OrderingId becomes the Garletor Id, and GarletorToTridion passes Id back as the
            // first constructor argument, so the round trip keeps the ordering. The operator is
            // cast by numeric value.
            return new GarletorExtendedDetailFilter
            {
                Id = tridionFilter.OrderingId,
                FieldName = tridionFilter.FieldName,
                FieldValue = tridionFilter.FieldValue,
                OperatorType = (global::Garletor.AudienceManager.ContentDelivery.Segmentation.OperatorType)tridionFilter.Operator,
            };
        }

        /// <summary>
        /// Convert an <see cref="GarletorExtendedDetailFilter"/> instance to its Tridion <see cref="TridionExtendedDetailFilter"/>.
        /// </summary>
        /// <param name="garletorFilter">The <see cref="GarletorExtendedDetailFilter"/> to convert.</param>
        /// <returns>A <see cref="TridionExtendedDetailFilter"/> instance.</returns>
        public static TridionExtendedDetailFilter GarletorToTridion(GarletorExtendedDetailFilter garletorFilter)
        {
            // Argument order must follow the Tridion constructor: id, field name, field value,
            // operator.
            return new TridionExtendedDetailFilter(
                garletorFilter.Id,
                garletorFilter.FieldName,
                garletorFilter.FieldValue,
                (global::Tridion.OutboundEmail.ContentDelivery.Segmentation.OperatorType)garletorFilter.OperatorType);
        }
    }
}
