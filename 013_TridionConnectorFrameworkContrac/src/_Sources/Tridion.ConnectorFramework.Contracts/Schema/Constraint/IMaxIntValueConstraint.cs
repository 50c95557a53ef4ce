/*
 * Constraint that holds an integer upper bound for a field's value.
 */
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Contracts.Schema.Constraint
{
    public interface IMaxIntValueConstraint : IMaxValueConstraint, IValueObject
    {
        int MaxValue { get; }
    }
}
