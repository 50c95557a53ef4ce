/*
 * Marks a rich text field with an XSLT filter string. The filter defaults to empty and is passed
 * as is into a RichTextConstraint.
 */
using Tridion.ConnectorFramework.Connector.SDK.Schema.Constraint;
using Tridion.ConnectorFramework.Contracts.Schema;
using Tridion.ConnectorFramework.Contracts.Schema.Constraint;

namespace Tridion.ConnectorFramework.Connector.SDK.Attribute
{
    public class RichTextAttribute : FieldConstraintAttribute
    {
        public RichTextAttribute(string XsltFilter = "")
        {
            this.XsltFilter = XsltFilter;
        }

        public string XsltFilter { get; }

        internal override IFieldConstraint ToFieldConstraint()
        {
            return new RichTextConstraint(XsltFilter);
        }
    }
}
