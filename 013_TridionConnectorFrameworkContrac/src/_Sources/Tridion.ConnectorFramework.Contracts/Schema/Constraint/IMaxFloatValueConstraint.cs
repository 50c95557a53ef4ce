/*
 * Constraint that holds a float upper bound for a field's value.
 */
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Contracts.Schema.Constraint
{
    public interface IMaxFloatValueConstraint : IMaxValueConstraint, IValueObject
    {
        float MaxValue { get; }
    }
}
