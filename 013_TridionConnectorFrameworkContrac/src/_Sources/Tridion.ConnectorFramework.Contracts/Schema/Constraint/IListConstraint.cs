/*
 * Presentation constraint that gives a ListType control kind and its height.
 */
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Contracts.Schema.Constraint
{
    public interface IListConstraint: IPresentationConstraint, IValueObject
    {
        ListType Type { get;  }
        int Height { get; }
    }
}
