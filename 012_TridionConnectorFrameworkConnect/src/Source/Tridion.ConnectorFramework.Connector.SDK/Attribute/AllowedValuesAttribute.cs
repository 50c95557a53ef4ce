/*
 * Declares allowed values for a field as a string, int or float array, one array per constructor.
 * ToFieldConstraint turns the array into the matching constraint. The schema builder calls it for
 * each attribute it finds on a property.
 */
using System;
using System.Linq;
using Tridion.ConnectorFramework.Connector.SDK.Schema.Constraint;
using Tridion.ConnectorFramework.Contracts.Schema;
using Tridion.ConnectorFramework.Contracts.Schema.Constraint;

namespace Tridion.ConnectorFramework.Connector.SDK.Attribute
{
    public class AllowedValuesAttribute : FieldConstraintAttribute
    {
        public AllowedValuesAttribute(string[] AllowedValues)
        {
            AllowedStringValues = AllowedValues;
        }

        public AllowedValuesAttribute(int[] AllowedValues)
        {
            AllowedIntValues = AllowedValues;
        }

        public AllowedValuesAttribute(float[] AllowedValues)
        {
            AllowedFloatValues = AllowedValues;
        }
        
        public string[] AllowedStringValues { get; }

        public int[] AllowedIntValues { get; }

        public float[] AllowedFloatValues { get; }

        /// <summary>
        /// String values are tried first, then int, then float. Only one array is ever set, so the
        /// order never competes. A null or empty array matches nothing and yields null. For
        /// example, [AllowedValues(new[] { 1, 2 })] sets AllowedIntValues and returns
        /// AllowedIntValuesConstraint with 1 and 2.
        /// </summary>
        internal override IFieldConstraint ToFieldConstraint()
        {
            if (AllowedStringValues != null && AllowedStringValues.Any())
            {
                return new AllowedStringValuesConstraint(AllowedStringValues);
            }
            if (AllowedIntValues != null && AllowedIntValues.Any())
            {
                return new AllowedIntValuesConstraint(AllowedIntValues);
            }
            if (AllowedFloatValues != null && AllowedFloatValues.Any())
            {
                return new AllowedFloatValuesConstraint(AllowedFloatValues);
            }

            return null;
        }
    }
}
