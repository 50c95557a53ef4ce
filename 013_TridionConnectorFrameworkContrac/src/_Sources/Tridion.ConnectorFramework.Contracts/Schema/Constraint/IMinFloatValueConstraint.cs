/*
 * Constraint that holds a float lower bound for a field's value.
 */
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Contracts.Schema.Constraint
{
    public interface IMinFloatValueConstraint : IMinValueConstraint, IValueObject
    {
        float MinValue { get; }
    }
}
