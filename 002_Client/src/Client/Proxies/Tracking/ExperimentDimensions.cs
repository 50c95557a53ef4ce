/*
 * ExperimentDimensions describes which experiment, page, region and component a tracking event
 * concerns, plus the chosen variant. It carries data-contract names for data-contract serializers,
 * while its own Serialize writes the same fields for AnalyticsRequest.
 */
using Newtonsoft.Json;
using Garletor.Web.Experience.Client.Utils;
using System.Runtime.Serialization;

namespace Garletor.Web.Experience.Client.Proxies
{
    /// <summary>
    /// The DataMember names apply only to data-contract serializers. Serialize below builds its
    /// property names separately, so renaming one leaves the other unchanged.
    /// </summary>
    [DataContract]
    public class ExperimentDimensions
    {
        [DataMember(Name = "experimentId")]
        public string ExperimentId { get; set; }

        [DataMember(Name = "instanceId")]
        public string InstanceId { get; set; }

        [DataMember(Name = "publicationId")]
        public string PublicationId { get; set; }

        [DataMember(Name = "pageId")]
        public string PageId { get; set; }

        [DataMember(Name = "region")]
        public string Region { get; set; }

        [DataMember(Name = "componentId")]
        public string ComponentId { get; set; }

        [DataMember(Name = "componentTemplateId")]
        public string ComponentTemplateId { get; set; }

        /// <summary>
        /// The only numeric field; it is written as a JSON number, while the identifiers are
        /// strings and become JSON null when unset.
        /// </summary>
        [DataMember(Name = "chosenVariant")]
        public int ChosenVariant { get; set; }

        /// <summary>
        /// Writes all eight fields in declaration order as one nested object. AnalyticsRequest
        /// calls it right after writing its own property name.
        /// </summary>
        internal void Serialize(JsonWriter writer)
        {
            writer.WriteStartObject();
            writer.WritePropertyName(("ExperimentId").ToCamelCase());
            writer.WriteValue(ExperimentId);
            writer.WritePropertyName(("InstanceId").ToCamelCase());
            writer.WriteValue(InstanceId);
            writer.WritePropertyName(("PublicationId").ToCamelCase());
            writer.WriteValue(PublicationId);
            writer.WritePropertyName(("PageId").ToCamelCase());
            writer.WriteValue(PageId);
            writer.WritePropertyName(("Region").ToCamelCase());
            writer.WriteValue(Region);
            writer.WritePropertyName(("ComponentId").ToCamelCase());
            writer.WriteValue(ComponentId);
            writer.WritePropertyName(("ComponentTemplateId").ToCamelCase());
            writer.WriteValue(ComponentTemplateId);
            writer.WritePropertyName(("ChosenVariant").ToCamelCase());
            writer.WriteValue(ChosenVariant);
            writer.WriteEndObject();
        }
    }

}
