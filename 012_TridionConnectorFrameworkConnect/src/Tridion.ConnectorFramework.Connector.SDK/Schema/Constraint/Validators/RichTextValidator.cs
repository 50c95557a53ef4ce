/*
 * Checks that a rich-text string which looks like markup is well-formed XML, and rejects any value
 * that is not a string, including null.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using Tridion.ConnectorFramework.Connector.SDK.Properties;
using Tridion.ConnectorFramework.Contracts.Exception;
using Tridion.ConnectorFramework.Contracts.Schema.Constraint;

namespace Tridion.ConnectorFramework.Connector.SDK.Schema.Constraint.Validators
{
    class RichTextValidator : IConstraintValidator
    {
        public void Validate(object value, IFieldConstraint fieldConstraint)
        {
            var textValue = value as string;

            if (textValue != null)
            {
                // Empty strings, whitespace-only strings and text whose first non-blank character
                // is not '<' pass without parsing, so plain text such as "hello" is accepted.
                if (!string.IsNullOrEmpty(textValue))
                {
                    var trimValue = textValue.TrimStart();
                    if (!string.IsNullOrEmpty(trimValue) && trimValue[0].Equals('<'))
                    {
                        try
                        {
                            // The untrimmed text is parsed and must form a single element. For
                            // example, "<p>a</p>" passes, while "<p>a" or "<p/><p/>" raises
                            // XmlException, whose full text goes into the validation message.
                            XElement.Parse(textValue);
                        }
                        catch (XmlException exception)
                        {
                            throw new ValidationException(string.Format(Resources.InvalidRichTextValue, value, exception.ToString()));
                        }
                    }
                }
            }
            else
            {
                throw new ValidationException(Resources.CannotApplyRichText);
            }
        }

        public Type FieldConstraintType
        {
            get
            {
                return typeof(IRichTextConstraint);
            }
        }
    }
}
