// Stands in for the Connector Framework host's value objects (the connector configuration the host hands to
// IConnector.Initialize): one set of named values seen through any value-object interface; INarrowableValueObject
// narrows it to another interface over the same values, or copies them into a class.
using System;
using System.Collections.Generic;
using System.Globalization;
using Castle.DynamicProxy;
using Newtonsoft.Json.Linq;
using Tridion.Remoting.Contracts;

namespace ConnectorHost
{
    public class HostValueObject : IInterceptor
    {
        private static readonly ProxyGenerator Generator = new ProxyGenerator();
        private readonly IDictionary<string, object> values;

        private HostValueObject(IDictionary<string, object> values)
        {
            this.values = values;
        }

        public static T Create<T>(IDictionary<string, object> values) where T : class
        {
            return (T)Create(typeof(T), new Dictionary<string, object>(values, StringComparer.OrdinalIgnoreCase));
        }

        private static object Create(Type type, IDictionary<string, object> values)
        {
            return Generator.CreateInterfaceProxyWithoutTarget(type, new[] { typeof(INarrowableValueObject) }, new HostValueObject(values));
        }

        public void Intercept(IInvocation invocation)
        {
            var method = invocation.Method;
            if (method.DeclaringType == typeof(INarrowableValueObject))
            {
                invocation.ReturnValue = Narrow(method.IsGenericMethod ? method.GetGenericArguments()[0] : (Type)invocation.Arguments[0]);
            }
            else if (method.Name.StartsWith("get_"))
            {
                values.TryGetValue(method.Name.Substring(4), out var value);
                invocation.ReturnValue = ConvertValue(value, method.ReturnType);
            }
            else if (method.Name.StartsWith("set_"))
            {
                values[method.Name.Substring(4)] = invocation.Arguments[0];
            }
            else if (method.ReturnType != typeof(void))
            {
                invocation.ReturnValue = ConvertValue(null, method.ReturnType);
            }
        }

        private object Narrow(Type type)
        {
            if (type.IsInterface)
            {
                return Create(type, values);
            }
            var result = Activator.CreateInstance(type);
            foreach (var property in type.GetProperties())
            {
                if (property.CanWrite && values.TryGetValue(property.Name, out var value))
                {
                    property.SetValue(result, ConvertValue(value, property.PropertyType));
                }
            }
            return result;
        }

        private static object ConvertValue(object value, Type type)
        {
            if (value is JToken token)
            {
                return token.Type == JTokenType.Null ? ConvertValue(null, type) : token.ToObject(type);
            }
            if (value == null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            return type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
        }
    }
}
