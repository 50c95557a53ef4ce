/*
 * Wraps the player list reply: items holds the players and item_count the count the service
 * reports.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Garletor.Connectors.BrightcoveContentService.Models
{
    public class Players
    {
        [JsonProperty("items")]
        public IEnumerable<Player> Items { get; set; }

        [JsonProperty("item_count")]
        public int ItemCount { get; set; }
    }
}
