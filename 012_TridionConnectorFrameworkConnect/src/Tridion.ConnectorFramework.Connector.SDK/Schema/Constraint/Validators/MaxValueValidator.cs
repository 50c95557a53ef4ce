/*
 * Rejects numbers above a maximum by two paths. Int and long values are widened to long and
 * compared with an int limit; float and double values are narrowed to float and compared with a
 * float limit. The test is strict, so with limit 10 the value 10 passes and 11L throws.
 */
using System;
using Tridion.ConnectorFramework.Connector.SDK.Properties;
using Tridion.ConnectorFramework.Contracts.Exception;
using Tridion.ConnectorFramework.Contracts.Schema.Constraint;

namespace Tridion.ConnectorFramework.Connector.SDK.Schema.Constraint.Validators
{
    class MaxValueValidator : IConstraintValidator
    {
        public void Validate(object value, IFieldConstraint fieldConstraint)
        {
            if (value is int || value is long)
            {
                var maxIntValueConstraint = fieldConstraint as IMaxIntValueConstraint;
                if (maxIntValueConstraint != null)
                {
                    if (Convert.ToInt64(value) > maxIntValueConstraint.MaxValue)
                    {
                        throw new ValidationException(string.Format(Resources.InvalidValueAllowedMaxValue, value, maxIntValueConstraint.MaxValue));
                    }
                    return;
                }
            }

            if (value is float || value is double)
            {
                var maxFloatValueConstraint = fieldConstraint as IMaxFloatValueConstraint;
                if (maxFloatValueConstraint != null)
                {
                    if (Convert.ToSingle(value) > maxFloatValueConstraint.MaxValue)
                    {
                        throw new ValidationException(string.Format(Resources.InvalidValueAllowedMaxValue, value, maxFloatValueConstraint.MaxValue));
                    }
                    return;
                }
            }

            // Every other pairing ends here, including null, strings, and an int value given a
            // float maximum constraint.
            throw new ValidationException(string.Format(Resources.InvalidValue, value));
        }

        public Type FieldConstraintType
        {
            get { return typeof(IMaxValueConstraint); }
        }
    }
}
