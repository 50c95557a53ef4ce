/*
 * Schema field constraint that lists the float values a field may take.
 */
using System.Collections.Generic;
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Contracts.Schema.Constraint
{
    public interface IAllowedFloatValuesConstraint : IAllowedValuesConstraint, IValueObject
    {
        IList<float> AllowedValues { get; }
    }
}
