/*
 * Schema field constraint that lists the string values a field may take.
 */
using System.Collections.Generic;
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Contracts.Schema.Constraint
{
    public interface IAllowedStringValuesConstraint : IAllowedValuesConstraint, IValueObject
    {
        IList<string> AllowedValues { get; }
    }
}
