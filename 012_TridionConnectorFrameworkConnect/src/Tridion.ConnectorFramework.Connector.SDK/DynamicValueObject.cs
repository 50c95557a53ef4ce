/*
 * Gives a value object a field-by-name view for dynamic JS extensions: a name matching a public
 * property is read or written through reflection, and any other name is kept in the inherited
 * case-insensitive dictionary. Writes pass through ConvertValue, which turns loosely typed input
 * (strings, lists, dictionaries, dynamic objects) into the property's declared type, recursing for
 * nullable, element, key and value types. The static type tests at the end decide which conversion
 * branch ConvertValue takes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Connector.SDK
{
    /// <summary>
    /// Represents a dynamic value object that is consumed by a dynamic JS extensions.
    /// </summary>
    internal class DynamicValueObject : DynamicValueObjectBase
    {
        private readonly IValueObject _valueObject;

        public DynamicValueObject(IValueObject valueObject)
        {
            _valueObject = valueObject;
        }

        /// <inheritdoc />
        public override void SetField(string name, object value)
        {
            // GetProperty matches case exactly, so "title" does not reach a Title property and
            // goes to the extra-field dictionary; a null wrapped object sends every name there
            // too.
            var property = _valueObject?.GetType().GetProperty(name);
            if(property != null)
            {
                if(!property.CanWrite)
                {
                    // Writing to a read-only property is a silent no-op rather than an error.
                    return;
                }

                property.SetValue(_valueObject, ConvertValue(value, property.PropertyType));
            }
            else
            {
                base.SetField(name, value);
            }
        }

        /// <inheritdoc />
        public override object GetField(string name)
        {
            var property = _valueObject?.GetType().GetProperty(name);
            if(property != null)
            {
                if(!property.CanRead)
                {
                    return null;
                }

                return property.GetValue(_valueObject);
            }
            return base.GetField(name);
        }

        /// <inheritdoc />
        public override IEnumerable<string> GetFieldNames(ValueObjectFieldSelector fieldSelector = ValueObjectFieldSelector.NativeFields)
        {
            if(fieldSelector == ValueObjectFieldSelector.AllFields)
            {
                // For AllFields, extra field names come first, followed by properties whose
                // declaring type is not one of the object's interfaces.
                var methodNames = _valueObject?.GetType().GetInterfaces();
                var properties = new List<string>();
                properties.AddRange(base.GetFieldNames());
                foreach(PropertyInfo prop in _valueObject?.GetType().GetProperties())
                {
                    if(!methodNames.Contains(prop.DeclaringType))
                    {
                        properties.Add(prop.Name);
                    }
                }

                return properties;
            }

            // Otherwise extra field names are followed by every public property name, so a
            // property and an extra field differing only in case both appear.
            var result = base.GetFieldNames().Concat(_valueObject?.GetType().GetProperties().Select(p => p.Name) ?? Enumerable.Empty<string>());
            return result.ToList();
        }

        internal static object ConvertValue(object value, Type expectedType)
        {
            // A null value becomes the default of a value-type target (null to int gives 0) and
            // stays null for other targets.
            if(value == null || expectedType == null)
            {
                return expectedType != null && expectedType.IsValueType ? Activator.CreateInstance(expectedType) : value;
            }
            if (expectedType.IsAssignableFrom(value.GetType()))
                return value;

            // For a nullable target an empty string gives null; anything else is converted to the
            // underlying type, so "5" to int? recurses as "5" to int and yields 5.
            var underlyingType = Nullable.GetUnderlyingType(expectedType);
            if(underlyingType != null)
            {
                return string.IsNullOrEmpty(value.ToString()) ? null : ConvertValue(value, underlyingType);
            }

            // Dates, time spans and GUIDs are parsed from the value's string form, and text that
            // does not parse throws.
            if(expectedType == typeof(DateTimeOffset))
            {
                return DateTimeOffset.Parse(value.ToString());
            }

            if(expectedType == typeof (TimeSpan))
            {
                return TimeSpan.Parse(value.ToString());
            }

            if(expectedType == typeof (Guid))
            {
                return Guid.Parse(value.ToString());
            }

            // A dictionary or dynamic object becomes a new Dictionary<K,V> only when the target is
            // IDictionary<,> or Dictionary<,>; any other target falls through to the checks below.
            if(IsDictionary(value) || value is IDynamicValueObject)
            {
                if(IsDictionaryType(expectedType, out Type keyType, out Type valueType))
                {
                    var valueObject = value as System.Collections.IDictionary;
                    var dict = value as IDynamicValueObject;
                    if(keyType == null || valueType == null || (valueObject == null && dict == null))
                    {
                        return null;
                    }

                    var dictionary = (System.Collections.IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(keyType, valueType));

                    if(valueObject != null)
                    {
                        foreach(var key in valueObject.Keys)
                        {
                            object convertedKey = ConvertValue(key, keyType);
                            object convertedValue = ConvertValue(valueObject[key], valueType);
                            // Keys and values are converted one by one, and Add throws if two keys
                            // convert to the same key.
                            dictionary.Add(convertedKey, convertedValue);
                        }
                    }
                    else
                    {
                        // Field names are used as keys without conversion, so the target's key
                        // type must accept strings.
                        foreach(var fieldName in dict.GetFieldNames())
                        {
                            var convertedValue = ConvertValue(dict.GetField(fieldName), valueType);
                            dictionary.Add(fieldName, convertedValue);
                        }
                    }

                    return dictionary;
                }
            }

            // Lists become arrays of the target's element type (the array element type, or else
            // the first generic argument). Example: [1, 2] to List<int> builds int[2] and, since
            // List<int> is not assignable from int[], passes it to List<int>'s constructor; an
            // int[] target gets the array itself. An enumerable that is not an IList yields null.
            if(IsList(value) && IsEnumerableType(expectedType))
            {
                if(!(value is System.Collections.IList listObject)) return null;

                var elementTypeFromArray = expectedType.GetElementType();
                var elementType = elementTypeFromArray ?? expectedType.GetGenericArguments()?[0];

                var valueArray = Array.CreateInstance(elementType, listObject.Count);

                var index = 0;
                foreach(var obj in listObject)
                {
                    valueArray.SetValue(ConvertValue(obj, elementType), index++);
                }

                return expectedType.IsAssignableFrom(valueArray.GetType()) ? valueArray : Activator.CreateInstance(expectedType, new object[] { valueArray });
            }

            // Project-defined classes come from Narrow when the value supports it, otherwise from
            // a Newtonsoft JSON round trip; a dynamic object is first flattened into a
            // case-insensitive dictionary whose values are converted to object, so nested dynamic
            // objects become dictionaries too.
            if(IsUserDefinedClass(expectedType))
            {
                var narrowable = value as INarrowableValueObject;
                if(narrowable != null)
                {
                    return narrowable.Narrow(expectedType);
                }

                var json = string.Empty;
                var dynamicValue = value as IDynamicValueObject;
                if(dynamicValue != null)
                {
                    var d = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    foreach(var field in dynamicValue.GetFieldNames())
                    {
                        d.Add(field, ConvertValue(dynamicValue.GetField(field), typeof(object)));
                    }

                    json = JsonConvert.SerializeObject(d);
                }
                else
                {
                    json = JsonConvert.SerializeObject(value);
                }

                return JsonConvert.DeserializeObject(json, expectedType);
            }

            var dictionaryValue = value as IDynamicValueObject;
            // A dynamic object assigned to a plain object target becomes a case-insensitive
            // Dictionary<string, object>, converted recursively the same way.
            if(dictionaryValue != null && expectedType == typeof (object))
            {
                var d = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                foreach(var field in dictionaryValue.GetFieldNames())
                {
                    d.Add(field, ConvertValue(dictionaryValue.GetField(field), typeof(object)));
                }

                return d;
            }

            // Primitives, strings, decimals and DateTime go through Convert.ChangeType with the
            // invariant culture, so "1.5" to double gives 1.5 under any locale and 2.5 to int
            // rounds to 2. Any other target type gets the value unchanged.
            if(expectedType.IsPrimitive || expectedType == typeof (string) || expectedType == typeof (decimal) || expectedType == typeof (DateTime))
            {
                return Convert.ChangeType(value, expectedType, CultureInfo.InvariantCulture);
            }

            return value;
        }

        /// <summary>
        /// Counts arrays, types implementing IEnumerable&lt;T&gt;, and the IList&lt;T&gt; and
        /// IEnumerable&lt;T&gt; interfaces themselves; the last check is needed because an
        /// interface's GetInterfaces does not list that interface.
        /// </summary>
        internal static bool IsEnumerableType(Type type)
        {
            return type.IsArray || type.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>)) ||
            (type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(IList<>) || type.GetGenericTypeDefinition() == typeof(IEnumerable<>)));
        }

        /// <summary>
        /// True for reference types whose full name does not start with System, Microsoft or
        /// mscorlib (any case) and that do not implement IConvertible: System.Uri and string give
        /// false, a connector's own entity class gives true.
        /// </summary>
        internal static bool IsUserDefinedClass(Type type)
        {
            if(type.IsClass && !type.IsPrimitive)
            {
                var assemblyName = type.FullName;
                if(!assemblyName.StartsWith("system", StringComparison.InvariantCultureIgnoreCase)
                   && !assemblyName.StartsWith("mscorlib", StringComparison.InvariantCultureIgnoreCase)
                   && !assemblyName.StartsWith("microsoft", StringComparison.InvariantCultureIgnoreCase)
                   && !type.GetInterfaces().Any(t => t == typeof (IConvertible)))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Any non-generic IEnumerable counts, strings included.
        /// </summary>
        internal static bool IsList(object obj)
        {
            return obj is System.Collections.IEnumerable || IsEnumerableType(obj.GetType());
        }
        internal static bool IsDictionary(object obj)
        {
            Type keyType, valueType;
            return obj is System.Collections.IDictionary || IsDictionaryType(obj.GetType(), out keyType, out valueType);
        }

        /// <summary>
        /// Only the exact IDictionary&lt;,&gt; and Dictionary&lt;,&gt; generic definitions match,
        /// so SortedDictionary&lt;,&gt; or IReadOnlyDictionary&lt;,&gt; report false and leave both
        /// out types null.
        /// </summary>
        internal static bool IsDictionaryType(Type type, out Type keyType, out Type valueType)
        {
            keyType = null;
            valueType = null;
            if(type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(IDictionary<,>) || type.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
            {
                keyType = type.GetGenericArguments()[0];
                valueType = type.GetGenericArguments()[1];
                return true;
            }
            return false;
        }
    }
}
