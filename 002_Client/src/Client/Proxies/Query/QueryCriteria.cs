/*
 * QueryCriteria is one filter condition of a query, written by Serialize as a JSON object inside
 * the criteria array that QueryBody writes.
 */
using Newtonsoft.Json;
using Garletor.Web.Experience.Client.Utils;
using System.Collections.Generic;

namespace Garletor.Web.Experience.Client.Proxies.Query
{
    public class QueryCriteria
    {
        public string Key { get; set; }
        public bool Negated { get; set; }
        public Operation Operation { get; set; }
        public CriteriaType Type { get; set; }
        public IReadOnlyList<object> Values { get; set; }

        public void Serialize(JsonWriter writer)
        {
            writer.WriteStartObject();
            writer.WritePropertyName(("Key").ToCamelCase());
            writer.WriteValue(Key);
            writer.WritePropertyName(("Negated").ToCamelCase());
            writer.WriteValue(Negated);
            writer.WritePropertyName(("Operation").ToCamelCase());
            // Operation and Type are written through ToWireName rather than as their numbers.
            writer.WriteValue(Operation.ToWireName());
            writer.WritePropertyName(("Type").ToCamelCase());
            writer.WriteValue(Type.ToWireName());
            writer.WritePropertyName(("Values").ToCamelCase());
            // Values has no null check here, so it must be set before calling. A null Key, by
            // contrast, is written as JSON null.
            writer.WriteStartArray();
            foreach (object value in Values)
            {
                writer.WriteValue(value);
            }
            writer.WriteEndArray();
            writer.WriteEndObject();
        }
    }
}
