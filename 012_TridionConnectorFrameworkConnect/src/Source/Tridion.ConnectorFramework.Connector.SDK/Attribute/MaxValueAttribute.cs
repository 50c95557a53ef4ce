/*
 * Declares an upper bound for an int or float field. The argument's type picks the constructor,
 * and ToFieldConstraint builds the matching constraint.
 */
using System;
using Tridion.ConnectorFramework.Connector.SDK.Schema.Constraint;
using Tridion.ConnectorFramework.Contracts.Schema;
using Tridion.ConnectorFramework.Contracts.Schema.Constraint;

namespace Tridion.ConnectorFramework.Connector.SDK.Attribute
{
    public class MaxValueAttribute : FieldConstraintAttribute
    {
        public MaxValueAttribute(float Value)
        {
            FloatMaxValue = Value;
        }

        public MaxValueAttribute(int Value)
        {
            IntMaxValue = Value;
        }

        public float? FloatMaxValue { get; }

        public int? IntMaxValue { get; }

        /// <summary>
        /// Only the property matching the chosen constructor is non-null. [MaxValue(10)] binds the
        /// int overload and yields MaxIntValueConstraint(10), while [MaxValue(10f)] yields
        /// MaxFloatValueConstraint(10).
        /// </summary>
        internal override IFieldConstraint ToFieldConstraint()
        {
            if (FloatMaxValue != null)
            {
                return new MaxFloatValueConstraint(FloatMaxValue ?? -1f);
            }
            if (IntMaxValue != null)
            {
                return new MaxIntValueConstraint(IntMaxValue ?? -1);
            }

            return null;
        }
    }
}
