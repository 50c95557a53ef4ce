using Newtonsoft.Json;

namespace Garletor.Connectors.BrightcoveContentService.Models
{
    /// <summary>
    /// Both values are kept exactly as received. The attributes also fix the lowercase key names
    /// when the object is serialized.
    /// </summary>
    public class Link
    {
        /// <summary>
        /// text -- the link text to display (if any) or an empty string
        /// </summary>
        [JsonProperty("text")]
        public string Text { get; set; }

        /// <summary>
        /// url -- the link url or an empty string
        /// </summary>
        [JsonProperty("url")]
        public string URL { get; set; }
    }
}
