/*
 * Receives one folder from the CMS folder endpoints; JsonProperty maps the snake_case keys onto
 * public fields, and absent keys leave field defaults.
 */
using Newtonsoft.Json;
using System;

namespace Garletor.Connectors.BrightcoveContentService.Models
{
    public class Folder
    {
        [JsonProperty("id")]
        public string Id;

        [JsonProperty("account_id")]
        public string AccountId;

        [JsonProperty("name")]
        public string Name;

        [JsonProperty("created_at")]
        public DateTime CreatedAt;

        [JsonProperty("updated_at")]
        public DateTime UpdatedAt;

        [JsonProperty("video_count")]
        public int VideoCount;
    }
}
