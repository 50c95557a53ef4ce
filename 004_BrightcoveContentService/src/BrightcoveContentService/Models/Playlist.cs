/*
 * Maps a Brightcove playlist object from JSON onto properties through Json.NET. Each property is
 * bound to the snake_case field named in its JsonProperty attribute.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Garletor.Connectors.BrightcoveContentService.Models
{
    public class Playlist
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("account_id")]
        public string AccountId { get; set; }

        /// <summary>
        /// Json.NET reads the date text into DateTime. A missing field leaves the default
        /// DateTime.MinValue.
        /// </summary>
        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }

        [JsonProperty("updated_at")]
        public DateTime UpdatedAt { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("favorite")]
        public bool Favorite { get; set; }

        [JsonProperty("reference_id")]
        public string ReferenceId { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// Stays null when the field is absent from the JSON.
        /// </summary>
        [JsonProperty("video_ids")]
        public List<string> VideoIds { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }
    }
}
