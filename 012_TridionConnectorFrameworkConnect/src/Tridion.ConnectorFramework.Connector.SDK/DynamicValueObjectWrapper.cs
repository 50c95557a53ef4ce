/*
 * Gives any value object the dynamic field interface, reusing it directly when it already has one
 * and otherwise wrapping it in the reflection-based DynamicValueObject; each call is forwarded
 * unchanged.
 */
using System.Collections.Generic;
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Connector.SDK
{
    public class DynamicValueObjectWrapper : IDynamicValueObject
    {
        private readonly IDynamicValueObject _dynamicValueObject;

        public DynamicValueObjectWrapper(IValueObject valueObject)
        {
            // An object that is already dynamic keeps its own field logic instead of gaining the
            // property mapping.
            _dynamicValueObject = valueObject as IDynamicValueObject ?? new DynamicValueObject(valueObject);
        }

        public void SetField(string name, object value)
        {
            _dynamicValueObject?.SetField(name, value);
        }

        public object GetField(string name)
        {
            return _dynamicValueObject?.GetField(name);
        }


        /// <inheritdoc />
        public IEnumerable<string> GetFieldNames(ValueObjectFieldSelector fieldSelector = ValueObjectFieldSelector.NativeFields)
        {
            return _dynamicValueObject.GetFieldNames(fieldSelector);
        }
    }
}
