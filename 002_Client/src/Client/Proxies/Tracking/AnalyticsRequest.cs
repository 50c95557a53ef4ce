/*
 * AnalyticsRequest is a tracking payload that Serialise turns into JSON text with three
 * properties: the event type, the experiment dimensions and the metadata. The two nested objects
 * write themselves into the same writer through their internal Serialize methods.
 */
using Newtonsoft.Json;
using Garletor.Web.Experience.Client.Utils;
using System.IO;
using System.Text;

namespace Garletor.Web.Experience.Client.Proxies.Tracking
{
    /// <summary>
    /// Request for tracking user analytics.
    /// </summary>
    public class AnalyticsRequest
    {
        /// <summary>
        /// Report event type.
        /// </summary>
        public string EventType { get; set; }

        /// <summary>
        /// Report experiment dimensions.
        /// </summary>
        public ExperimentDimensions ExperimentDimensions { get; set; }

        /// <summary>
        /// Report metadata.
        /// </summary>
        public AnalyticsMetaData Metadata { get; set; }

        /// <summary>
        /// Every property is always written, in fixed order. A null EventType, ExperimentDimensions
        /// or Metadata becomes JSON null rather than being left out.
        /// </summary>
        public string Serialise()
        {
            StringBuilder output = new StringBuilder();
            using (StringWriter stringWriter = new System.IO.StringWriter(output))
            {
                using (JsonWriter writer = new JsonTextWriter(stringWriter))
                {
                    writer.WriteStartObject();
                    writer.WritePropertyName(("EventType").ToCamelCase());
                    writer.WriteValue(EventType);
                    writer.WritePropertyName(("ExperimentDimensions").ToCamelCase());
                    if (ExperimentDimensions != null)
                    {
                        ExperimentDimensions.Serialize(writer);
                    }
                    else
                    {
                        writer.WriteNull();
                    }
                    writer.WritePropertyName(("Metadata").ToCamelCase());
                    if (Metadata != null)
                    {
                        Metadata.Serialize(writer);
                    }
                    else
                    {
                        writer.WriteNull();
                    }
                    writer.WriteEndObject();
                }
            }
            // Read only after both using blocks close the writer, so the returned text holds the
            // whole object.
            return output.ToString();
        }
    }

}
