/*
 * Carries a list type and a height for a field, converted one to one into a ListConstraint when
 * the schema builder reads the property.
 */
using Tridion.ConnectorFramework.Connector.SDK.Schema.Constraint;
using Tridion.ConnectorFramework.Contracts.Schema;
using Tridion.ConnectorFramework.Contracts.Schema.Constraint;

namespace Tridion.ConnectorFramework.Connector.SDK.Attribute
{
    public class ListAttribute : FieldConstraintAttribute
    {
        /// <summary>
        /// The height is not checked here, so zero or negative values reach the constraint
        /// unchanged.
        /// </summary>
        public ListAttribute(ListType type, int height)
        {
            Type = type;
            Height = height;
        }

        public ListType Type { get; }

        public int Height { get; }

        internal override IFieldConstraint ToFieldConstraint()
        {
            return new ListConstraint(Type, Height);
        }
    }
}
