/*
 * A string dictionary that writes itself as a flat JSON object, one property per key, in the
 * dictionary's enumeration order.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Garletor.Web.Experience.Client.Proxies
{
    public class AnalyticsMetaData : Dictionary<string, string>
    {
        internal void Serialize(JsonWriter writer)
        {
            writer.WriteStartObject();
            foreach (string key in Keys)
            {
                writer.WritePropertyName(key);
                writer.WriteValue(this[key]);
            }
            writer.WriteEndObject();
        }
    }
}
