/*
 * Rejects numbers below a minimum, using the same two paths as the maximum check. Int and long
 * values are widened to long against an int limit; float and double values are narrowed to float
 * against a float limit. The test is strict, so with minimum 0 the value 0 passes and -1 throws.
 */
using System;
using Tridion.ConnectorFramework.Connector.SDK.Properties;
using Tridion.ConnectorFramework.Contracts.Exception;
using Tridion.ConnectorFramework.Contracts.Schema.Constraint;

namespace Tridion.ConnectorFramework.Connector.SDK.Schema.Constraint.Validators
{
    class MinValueValidator : IConstraintValidator
    {
        public void Validate(object value, IFieldConstraint fieldConstraint)
        {
            if (value is int || value is long)
            {
                var minIntConstraint = fieldConstraint as IMinIntValueConstraint;
                if (minIntConstraint != null)
                {
                    // The int limit is promoted to long, so a long below int.MinValue is compared
                    // without overflow and rejected.
                    if (Convert.ToInt64(value) < minIntConstraint.MinValue)
                    {
                        throw new ValidationException(string.Format(Resources.InvalidValueAllowedMinValue, value, minIntConstraint.MinValue));
                    }
                    return;
                }
            }

            if (value is float || value is double)
            {
                var minFloatConstraint = fieldConstraint as IMinFloatValueConstraint;
                if (minFloatConstraint != null)
                {
                    if (Convert.ToSingle(value) < minFloatConstraint.MinValue)
                    {
                        throw new ValidationException(string.Format(Resources.InvalidValueAllowedMinValue, value, minFloatConstraint.MinValue));
                    }
                    return;
                }
            }

            // Any value or constraint pairing outside those two paths, null included, ends at the
            // generic invalid-value error.
            throw new ValidationException(string.Format(Resources.InvalidValue, value));
        }

        public Type FieldConstraintType
        {
            get
            {
                return typeof(IMinValueConstraint);
            }
        }
    }
}
