/*
 * Carries total and fraction digit limits for a float field and passes them unchanged into a
 * FloatConstraint when the schema builder reads the property.
 */
using Tridion.ConnectorFramework.Connector.SDK.Schema.Constraint;
using Tridion.ConnectorFramework.Contracts.Schema;
using Tridion.ConnectorFramework.Contracts.Schema.Constraint;

namespace Tridion.ConnectorFramework.Connector.SDK.Attribute
{
    public class FloatAttribute : FieldConstraintAttribute
    {
        /// <summary>
        /// Either argument can be omitted; it then defaults to -1, which is passed through as is.
        /// </summary>
        public FloatAttribute(int TotalDigits = -1, int FractionDigits = -1)
        {
            this.TotalDigits = TotalDigits;
            this.FractionDigits = FractionDigits;
        }

        public int TotalDigits { get; }

        public int FractionDigits { get; }

        internal override IFieldConstraint ToFieldConstraint()
        {
            return new FloatConstraint(TotalDigits, FractionDigits);
        }
    }
}
