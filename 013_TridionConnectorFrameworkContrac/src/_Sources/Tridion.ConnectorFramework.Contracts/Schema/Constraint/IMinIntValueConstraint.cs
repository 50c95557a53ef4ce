/*
 * Constraint that holds an integer lower bound for a field's value.
 */
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Contracts.Schema.Constraint
{
    public interface IMinIntValueConstraint : IMinValueConstraint, IValueObject
    {
        int MinValue { get; }
    }
}
