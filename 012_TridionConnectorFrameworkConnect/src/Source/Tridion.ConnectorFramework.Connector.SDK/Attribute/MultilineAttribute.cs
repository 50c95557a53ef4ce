/*
 * Gives a height for a multiline text field. The schema builder turns it into a
 * MultilineConstraint with the same height, unchecked.
 */
using Tridion.ConnectorFramework.Connector.SDK.Schema.Constraint;
using Tridion.ConnectorFramework.Contracts.Schema;
using Tridion.ConnectorFramework.Contracts.Schema.Constraint;

namespace Tridion.ConnectorFramework.Connector.SDK.Attribute
{
    public class MultilineAttribute : FieldConstraintAttribute
    {
        public MultilineAttribute(int height)
        {
            Height = height;
        }

        public int Height { get; }

        internal override IFieldConstraint ToFieldConstraint()
        {
            return new MultilineConstraint(Height);
        }
    }
}
