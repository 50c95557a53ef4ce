/*
 * Attribute and AttributeValue model a named attribute read from JSON; Item.Deserialize builds its
 * attribute dictionary from Attribute.Deserialize.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Garletor.Web.Experience.Client.Proxies
{
    public class Attribute : ProxyObject
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public object Value { get; set; }
        public List<AttributeValue> Values { get; set; }

        public Attribute()
        {
            Values = new List<AttributeValue>();
        }

        /// <summary>
        /// Keeps the single Value as an untyped object. It also collects each entry of the Values
        /// array as an AttributeValue holding only its Content, added to the list the constructor
        /// created.
        /// </summary>
        public static Attribute Deserialize(JToken attr)
        {
            Attribute attribute = new Attribute()
            {
                Id = GetTokenValue(attr, "Id"),
                Name = GetTokenValue(attr, "Name"),
                Value = GetTokenValue<object>(attr, "Value"),
            };
            AddTokenValues(attr, "Values", token =>
            {
                attribute.Values.Add(new AttributeValue
                {
                    Content = GetTokenValue(token, "Content"),
                });
            });
            return attribute;
        }
    }

    public class AttributeValue : ProxyObject
    {
        public string Content { get; set; }
    }
}
