/*
 * Holds one attribute's value, name, type and base type, read from a JSON token under the
 * camel-cased keys "value", "name", "type" and "baseType"; any key missing from the token leaves
 * that property null.
 */
using System;
using Newtonsoft.Json.Linq;

namespace Garletor.Web.Experience.Client.Proxies
{
    public class AttributeType : ProxyObject
    {
        public string Value { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string BaseType { get; set; }

        public static AttributeType Deserialize(JToken attr)
        {
            return new AttributeType
            {
                Value = GetTokenValue(attr, "Value"),
                Name = GetTokenValue(attr, "Name"),
                Type = GetTokenValue(attr, "Type"),
                BaseType = GetTokenValue(attr, "BaseType")
            };
        }
    }
}
