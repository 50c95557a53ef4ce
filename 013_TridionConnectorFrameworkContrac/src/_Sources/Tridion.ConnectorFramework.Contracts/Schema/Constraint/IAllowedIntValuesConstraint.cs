/*
 * Schema field constraint that lists the integer values a field may take.
 */
using System.Collections.Generic;
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Contracts.Schema.Constraint
{
    public interface IAllowedIntValuesConstraint : IAllowedValuesConstraint, IValueObject
    {
        IList<int> AllowedValues { get; }
    }
}
