/*
 * QueryBody is the top-level query payload. Serialise opens a JSON writer over a StringBuilder,
 * writes the criteria array and the query attributes, and returns the text. Each QueryCriteria and
 * the QueryAttributes object write their own nested objects into that same writer, so they are
 * called between the outer start and end calls.
 */
using Newtonsoft.Json;
using Garletor.Web.Experience.Client.Utils;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Garletor.Web.Experience.Client.Proxies.Query
{
    public class QueryBody
    {
        public List<QueryCriteria> CriteriaList { get; set; }

        public QueryAttributes QueryAttributes { get; set; }

        public string Serialise()
        {
            StringBuilder output = new StringBuilder();
            using (StringWriter stringWriter = new System.IO.StringWriter(output))
            {
                using (JsonWriter writer = new JsonTextWriter(stringWriter))
                {
                    writer.WriteStartObject();
                    writer.WritePropertyName(("CriteriaList").ToCamelCase());
                    // A null list is written as JSON null, an empty list as [].
                    if (CriteriaList == null)
                    {
                        writer.WriteNull();
                    }
                    else
                    {
                        writer.WriteStartArray();
                        foreach (QueryCriteria criteria in CriteriaList)
                        {
                            criteria.Serialize(writer);
                        }
                        writer.WriteEndArray();
                    }
                    // The attributes property is always present, holding either a nested object or
                    // JSON null.
                    writer.WritePropertyName(("QueryAttributes").ToCamelCase());
                    if (this.QueryAttributes == null)
                    {
                        writer.WriteNull();
                    }
                    else
                    {
                        this.QueryAttributes.Serialize(writer);
                    }
                    writer.WriteEndObject();
                }
            }
            // The builder is read only after both using blocks end, so the JsonTextWriter has been
            // closed and everything written is in output.
            return output.ToString();
        }
    }
}
