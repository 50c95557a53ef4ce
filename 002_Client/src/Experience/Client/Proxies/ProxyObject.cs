/*
 * Base helpers for proxy types that read from Json.NET tokens by property name, camel-casing the
 * name first so that "BaseType" reads the "baseType" key. A missing key gives default(T), or
 * leaves the target collection untouched.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Garletor.Web.Experience.Client.Utils;

namespace Garletor.Web.Experience.Client.Proxies
{
    public class ProxyObject
    {
        protected static string GetTokenValue(JToken token, string propertyName)
        {
            return GetTokenValue<string>(token, propertyName);
        }

        protected static T GetTokenValue<T>(JToken token, string propertyName)
        {
            var jvalue = token[propertyName.ToCamelCase()];

            // A present key is converted with Value<T>. An absent key returns null for string and
            // zero or false for value types.
            return jvalue == null ? default(T) : jvalue.Value<T>();
        }

        /// <summary>
        /// Calls forEach once for each child of the token under the key, in document order; nothing
        /// happens when the key is missing.
        /// </summary>
        protected static void AddTokenValues(JToken token, string propertyName, Action<JToken> forEach)
        {
            var jvalues = token[propertyName.ToCamelCase()];
            if (jvalues != null)
            {
                foreach (var item in jvalues)
                {
                    forEach(item);
                }
            }
        }

        /// <summary>
        /// Appends every element as a string to the caller's list, keeping any entries already in
        /// it.
        /// </summary>
        protected static void AddTokenValues(JToken token, string propertyName, List<string> collection)
        {
            var jvalues = token[propertyName.ToCamelCase()];
            if (jvalues != null)
            {
                collection.AddRange(jvalues.Values<string>());
            }
        }
    }
}
