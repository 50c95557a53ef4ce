/*
 * Holds a pattern that becomes a RegexConstraint. The pattern is neither compiled nor checked
 * here, so a null or invalid one is passed on.
 */
using Tridion.ConnectorFramework.Connector.SDK.Schema.Constraint;
using Tridion.ConnectorFramework.Contracts.Schema;
using Tridion.ConnectorFramework.Contracts.Schema.Constraint;

namespace Tridion.ConnectorFramework.Connector.SDK.Attribute
{
    public class RegexAttribute : FieldConstraintAttribute
    {
        public RegexAttribute(string Pattern)
        {
            this.Pattern = Pattern;
        }

        public string Pattern { get; }

        internal override IFieldConstraint ToFieldConstraint()
        {
            return new RegexConstraint(Pattern);
        }
    }
}
