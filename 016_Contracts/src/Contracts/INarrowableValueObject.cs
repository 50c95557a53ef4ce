/*
 * Declares narrowing to a value object type, given generically or as a runtime Type.
 */
using System;

namespace Tridion.Remoting.Contracts
{
    public interface INarrowableValueObject
    {
        T Narrow<T>() where T : IValueObject;

        object Narrow(Type concreteValueObjectType);
    }
}
