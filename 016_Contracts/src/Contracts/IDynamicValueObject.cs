/*
 * Value object whose fields are read and written by name, and whose field names are listed by
 * selector, defaulting to ALL.
 */
using System.Collections.Generic;

namespace Tridion.Remoting.Contracts
{
    public interface IDynamicValueObject : IValueObject
    {
        void SetField(string name, object value);
        object GetField(string name);
        IEnumerable<string> GetFieldNames(ValueObjectFieldSelector fieldSelector = ValueObjectFieldSelector.ALL);
    }
}
