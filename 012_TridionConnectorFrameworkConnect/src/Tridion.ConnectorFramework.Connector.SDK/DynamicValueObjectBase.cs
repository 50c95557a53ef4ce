/*
 * Stores arbitrary named fields in a dictionary that ignores case; subclasses fall back to it for
 * names they do not map themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Connector.SDK
{
    /// <summary>
    /// Base class for value object having dynamic properties.
    /// </summary>
    public abstract class DynamicValueObjectBase : IDynamicValueObject
    {
        private readonly IDictionary<string, object> _fieldValues = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <inheritdoc />
        public virtual void SetField(string name, object value)
        {
            // Setting "Title" after "title" overwrites the same entry instead of adding a second
            // one.
            if(_fieldValues.ContainsKey(name))
            {
                _fieldValues[name] = value;
            }
            else
            {
                _fieldValues.Add(name, value);
            }
        }

        /// <inheritdoc />
        public virtual object GetField(string name)
        {
            // A missing name and a stored null both read as null.
            return _fieldValues.TryGetValue(name, out object value) ? value : null;
        }

        /// <inheritdoc />
        public virtual IEnumerable<string> GetFieldNames(ValueObjectFieldSelector fieldSelector = ValueObjectFieldSelector.NativeFields)
        {
            // The selector is ignored; every stored name is returned.
            return _fieldValues.Keys.AsEnumerable();
        }
    }
}
