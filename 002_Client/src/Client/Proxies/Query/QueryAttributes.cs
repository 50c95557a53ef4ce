/*
 * QueryAttributes holds the paging and sort settings of a query and writes them as one JSON object
 * into a writer that QueryBody supplies.
 */
using Newtonsoft.Json;
using Garletor.Web.Experience.Client.Utils;
using System.Collections.Generic;

namespace Garletor.Web.Experience.Client.Proxies.Query
{
    public class QueryAttributes
    {
        public int MaxSize { get; set; }
        public List<string> AscSortAttributes { get; set; }
        public List<string> DescSortAttributes { get; set; }

        /// <summary>
        /// Always writes all three properties, in this order; a zero MaxSize is written as 0, not
        /// omitted.
        /// </summary>
        public void Serialize(JsonWriter writer)
        {
            writer.WriteStartObject();
            writer.WritePropertyName(("MaxSize").ToCamelCase());
            writer.WriteValue(MaxSize);
            writer.WritePropertyName(("AscSortAttributes").ToCamelCase());
            WriteList(writer, AscSortAttributes);
            writer.WritePropertyName(("DescSortAttributes").ToCamelCase());
            WriteList(writer, DescSortAttributes);
            writer.WriteEndObject();
        }

        private static void WriteList(JsonWriter writer, List<string> values)
        {
            // A null list becomes JSON null while an empty list becomes [], so the two stay
            // distinguishable to the receiver.
            if (values == null)
            {
                writer.WriteNull();
                return;
            }
            writer.WriteStartArray();
            foreach (string value in values)
            {
                writer.WriteValue(value);
            }
            writer.WriteEndArray();
        }
    }
}
