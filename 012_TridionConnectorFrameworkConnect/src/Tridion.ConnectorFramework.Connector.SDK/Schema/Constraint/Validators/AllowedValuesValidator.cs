/*
 * Checks that a field value appears in the allowed-values constraint matching its kind: int or
 * long values against an int list, float or double values against a float list, and strings
 * against a string list. A value whose kind has no matching constraint variant, or a value of any
 * other type, ends at the generic invalid-value error.
 */
using System;
using System.Linq;
using Tridion.ConnectorFramework.Connector.SDK.Properties;
using Tridion.ConnectorFramework.Contracts.Exception;
using Tridion.ConnectorFramework.Contracts.Schema.Constraint;

namespace Tridion.ConnectorFramework.Connector.SDK.Schema.Constraint.Validators
{
    /// <summary>
    /// This class is the implementation of the AllowedValuesConstraint.
    /// The validator will match a value against a list of defined values in order to determine whether it is allowed.
    /// </summary>
    internal class AllowedValuesValidator : IConstraintValidator
    {
        internal AllowedValuesValidator()
        {
        }

        public void Validate(object value, IFieldConstraint fieldConstraint)
        {
            if (value is int || value is long)
            {
                var allowedValuesConstraint = fieldConstraint as IAllowedIntValuesConstraint;

                if (allowedValuesConstraint != null)
                {
                    // The value is widened to long and each allowed int is promoted to long. For
                    // example, 3L against [1, 3] passes, while 4 against the same list throws with
                    // the list joined as "1, 3".
                    var longValue = Convert.ToInt64(value);
                    if (!allowedValuesConstraint.AllowedValues.Any(allowedValue => allowedValue == longValue))
                    {
                        throw new ValidationException(string.Format(Resources.InvalidValueExpectingOneOfFollowingValues, value, string.Join(", ", allowedValuesConstraint.AllowedValues)));
                    }
                    return;
                }
            }

            if (value is float || value is double)
            {
                var allowedValuesConstraint = fieldConstraint as IAllowedFloatValuesConstraint;
                
                if (allowedValuesConstraint != null)
                {
                    // A double is narrowed to float before the lookup, so 2.5 as a double matches
                    // an allowed 2.5f.
                    if (!allowedValuesConstraint.AllowedValues.Contains(Convert.ToSingle(value)))
                    {
                        throw new ValidationException(string.Format(Resources.InvalidValueExpectingOneOfFollowingValues, value, string.Join(", ", allowedValuesConstraint.AllowedValues)));
                    }
                    return;
                }
            }

            if (value is string)
            {
                var allowedValuesConstraint = fieldConstraint as IAllowedStringValuesConstraint;

                if (allowedValuesConstraint != null)
                {
                    // For the List held by AllowedStringValuesConstraint, Contains uses default
                    // case-sensitive string equality, so "a" does not match "A".
                    if (!allowedValuesConstraint.AllowedValues.Contains((string)value))
                    {
                        throw new ValidationException(string.Format(Resources.InvalidValueExpectingOneOfFollowingValues, value, string.Join(", ", allowedValuesConstraint.AllowedValues)));
                    }
                    return;
                }
            }

            // Reached when a branch of the right kind found no constraint of that variant, such as
            // an int value with a string allowed-values constraint. Also reached for null and for
            // other types such as bool.
            throw new ValidationException(string.Format(Resources.InvalidValue, value));
        }

        public Type FieldConstraintType
        {
            get { return typeof(IAllowedValuesConstraint); }
        }
    }
}
