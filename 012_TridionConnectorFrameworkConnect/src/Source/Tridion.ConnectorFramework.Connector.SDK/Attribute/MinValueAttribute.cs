/*
 * Declares a lower bound for an int or float field. The argument's type picks the constructor, and
 * ToFieldConstraint builds the matching constraint.
 */
using System;
using Tridion.ConnectorFramework.Connector.SDK.Schema.Constraint;
using Tridion.ConnectorFramework.Contracts.Schema;
using Tridion.ConnectorFramework.Contracts.Schema.Constraint;

namespace Tridion.ConnectorFramework.Connector.SDK.Attribute
{
    public class MinValueAttribute : FieldConstraintAttribute
    {
        public MinValueAttribute(float Value)
        {
            FloatMinValue = Value;
        }

        public MinValueAttribute(int Value)
        {
            IntMinValue = Value;
        }

        public float? FloatMinValue { get; }

        public int? IntMinValue { get; }

        /// <summary>
        /// Only the property matching the chosen constructor is non-null. [MinValue(0)] binds the
        /// int overload and yields MinIntValueConstraint(0), while [MinValue(0.5f)] yields
        /// MinFloatValueConstraint(0.5).
        /// </summary>
        internal override IFieldConstraint ToFieldConstraint()
        {
            if (FloatMinValue != null)
            {
                return new MinFloatValueConstraint(FloatMinValue ?? -1f);
            }
            if (IntMinValue != null)
            {
                return new MinIntValueConstraint(IntMinValue ?? -1);
            }

            return null;
        }
    }
}
