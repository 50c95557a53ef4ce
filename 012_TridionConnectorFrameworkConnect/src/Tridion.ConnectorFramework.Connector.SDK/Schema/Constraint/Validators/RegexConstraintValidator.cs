/*
 * Requires a string value and tests it with Regex.IsMatch against the constraint's pattern; any
 * non-string value, including null, is rejected with a fixed message.
 */
using System;
using System.Text.RegularExpressions;
using Tridion.ConnectorFramework.Connector.SDK.Properties;
using Tridion.ConnectorFramework.Contracts.Exception;
using Tridion.ConnectorFramework.Contracts.Schema.Constraint;

namespace Tridion.ConnectorFramework.Connector.SDK.Schema.Constraint.Validators
{
    class RegexValidator : IConstraintValidator
    {
        public void Validate(object value, IFieldConstraint fieldConstraint)
        {
            var regexConstraint = fieldConstraint as IRegexConstraint;
            var textValue = value as string;

            if (textValue != null)
            {
                // IsMatch succeeds on a match anywhere in the text unless the pattern is anchored,
                // so pattern \d+ accepts "ab1" while ^\d+$ does not.
                if (!Regex.IsMatch(textValue, regexConstraint.Pattern))
                {
                    throw new ValidationException(string.Format(Resources.InvalidValueRegexDoesNotMatchPattern, value, regexConstraint.Pattern));
                }
            }
            else
            {
                throw new ValidationException(Resources.CannotApplyRegexPattern);
            }
        }

        public Type FieldConstraintType
        {
            get
            {
                return typeof(IRegexConstraint);
            }
        }
    }
}
