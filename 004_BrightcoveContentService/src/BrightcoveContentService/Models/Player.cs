/*
 * Holds one player from the Players API, returned alone by a single-player request or as an
 * element of Players.Items; absent JSON keys leave property defaults.
 */
using Newtonsoft.Json;
using System;

namespace Garletor.Connectors.BrightcoveContentService.Models
{
    public class Player
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("embed_count")]
        public int EmbedCount { get; set; }
    }
}
