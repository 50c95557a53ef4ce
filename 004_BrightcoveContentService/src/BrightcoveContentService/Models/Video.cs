/*
 * Maps a Brightcove video object from JSON onto properties through Json.NET. It also supplies a
 * converter that keeps two nested objects as raw JSON text instead of typed models. The geo and
 * schedule fields pass through JsonTextConverter, so their structure can be stored or passed on
 * without classes for it. On writing, the stored text is emitted as a JSON string, not as the
 * original object.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Garletor.Connectors.BrightcoveContentService.Models
{
    public class Video
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("folder_id")]
        public string FolderId { get; set; }

        [JsonProperty("clip_source_video_id")]
        public string ClipSourceVideoId { get; set; }

        [JsonProperty("complete")]
        public bool Complete { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }

        [JsonProperty("updated_at")]
        public DateTime UpdatedAt { get; set; }

        [JsonProperty("published_at")]
        public DateTime PublishedAt { get; set; }

        [JsonProperty("created_by")]
        public ModifyBy CreatedBy { get; set; }

        [JsonProperty("updated_by")]
        public ModifyBy UpdatedBy { get; set; }

        [JsonProperty("delivery_type")]
        public string DeliveryType { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("long_description")]
        public string LongDescription { get; set; }

        [JsonProperty("digital_master_id")]
        public string DigitalMasterId { get; set; }

        /// <summary>
        /// Nullable, so an absent or null field stays distinct from false; Duration below works the
        /// same way for a missing length.
        /// </summary>
        [JsonProperty("has_digital_master")]
        public bool? HasDigitalMaster { get; set; }

        [JsonProperty("duration")]
        public int? Duration { get; set; }

        /// <summary>
        /// economics -- AD_SUPPORTED or FREE
        /// </summary>
        [JsonProperty("economics")]
        public string Economics { get; set; }

        /// <summary>
        /// geo -- geo-restriction object, kept as its JSON text
        /// </summary>
        [JsonProperty("geo"), JsonConverter(typeof(JsonTextConverter))]
        public string Geo { get; set; }

        /// <summary>
        /// schedule -- starts_at/ends_at object, kept as its JSON text
        /// </summary>
        [JsonProperty("schedule"), JsonConverter(typeof(JsonTextConverter))]
        public string Schedule { get; set; }

        [JsonProperty("images")]
        public Images Images { get; set; }

        [JsonProperty("link")]
        public Link Link { get; set; }

        [JsonProperty("projection")]
        public string Projection { get; set; }

        [JsonProperty("reference_id")]
        public string ReferenceId { get; set; }

        /// <summary>
        /// Stays null when the field is absent.
        /// </summary>
        [JsonProperty("tags")]
        public List<string> Tags { get; set; }

        [JsonProperty("playback_rights_id")]
        public string PlaybackRightsId { get; set; }
    }

    /// <summary>
    /// Reads a JSON object or value into a string (its JSON text; a string value as it is).
    /// </summary>
    public class JsonTextConverter : JsonConverter
    {
        /// <summary>
        /// Only string-typed properties qualify, and the attribute on Geo and Schedule is what
        /// selects this converter.
        /// </summary>
        public override bool CanConvert(Type objectType) => objectType == typeof(string);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var token = JToken.Load(reader);
            // For example, {"a":1} becomes the compact text {"a":1}, "abc" becomes abc without
            // quotes, and null stays null. Numbers and booleans become their JSON text.
            return token.Type == JTokenType.Null ? null : token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
        }

        /// <summary>
        /// Writes the text as a JSON string value, so an object that was read in comes back out
        /// quoted rather than as an object.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => writer.WriteValue((string)value);
    }
}
