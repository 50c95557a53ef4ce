using Newtonsoft.Json;

namespace Garletor.Connectors.BrightcoveContentService.Models
{
    /// <summary>
    /// Id is bound as a string, so the value is kept as text whether it arrives as a number or a
    /// string.
    /// </summary>
    public class ModifyBy
    {
        /// <summary>
        /// The type of modification Ex: user or api
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// The underlying id of the entity responsible for the latest update
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// The email address of a user responsible for the latest update
        /// </summary>
        [JsonProperty("email")]
        public string Email { get; set; }
    }
}
